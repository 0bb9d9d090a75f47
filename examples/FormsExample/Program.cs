/*
 * Shows the NDolls.Forms helpers on a small form. It binds a combo box to a list, writes an Item
 * into controls whose names carry the "var" prefix, reads them back with an empty prefix, resets
 * them and prints each step. It then fills an Item from a query string through WebUtil.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using NDolls.Forms;

namespace FormsExample
{
    public class Item
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public decimal Price { get; set; }
        public DateTime Date { get; set; }
        public string Kind { get; set; }

        public override string ToString()
        {
            // {3:d} prints Date as a short date in the current culture.
            return string.Format("Name={0} Count={1} Price={2} Date={3:d} Kind={4}", Name, Count, Price, Date, Kind);
        }
    }

    public class Kind
    {
        public string Code { get; set; }
        public string Title { get; set; }
    }

    public class Program
    {
        /// <summary>
        /// Fills a form from a model, reads it back, resets it, then reads a model from the query
        /// string given as the first argument.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Form form = new Form();
            ComboBox kind = new ComboBox { Name = "varKind", Top = 100 };
            form.Controls.AddRange(new Control[] { new TextBox { Name = "varName" }, new TextBox { Name = "varCount", Top = 25 },
                new TextBox { Name = "varPrice", Top = 50 }, new DateTimePicker { Name = "varDate", Top = 75, Format = DateTimePickerFormat.Short }, kind });
            // The form is shown before any values are set, because Mono's DateTimePicker shows no
            // text until its form is shown.
            form.Show();
            // Title is the displayed text and Code is the value, so showing "Coffee" makes
            // SelectedValue "C".
            WinUtil.InitComboBox(kind, "Title", "Code", new List<Kind> { new Kind { Code = "T", Title = "Tea" }, new Kind { Code = "C", Title = "Coffee" } });

            // Kind is given a display title, not a code; the program prints the combo's
            // SelectedValue beside the read-back model so the two can be compared.
            WinUtil.SetObject(form, new Item { Name = "Green tea", Count = 3, Price = 4.5m, Date = new DateTime(2026, 1, 31), Kind = "Coffee" }, "var");
            Item item = new Item();
            // FormsTests expects an empty prefix to read the "var"-named controls.
            WinUtil.GetModel(form, item, "");
            Console.WriteLine("read from the form: " + item + " (selected value " + kind.SelectedValue + ")");

            WinUtil.Reset(form);
            foreach (Control c in form.Controls)
                Console.WriteLine("after Reset: " + c.Name + " = " + c.Text);
            form.Close();

            // An HttpRequest built from a filename, a URL and a query string needs no web server.
            // With no argument the request carries only Name and Count.
            HttpRequest request = new HttpRequest("", "http://localhost/", args.Length > 0 ? args[0] : "Name=Tea&Count=2");
            Item posted = new Item();
            WebUtil.GetModel(request, posted);
            Console.WriteLine("read from the request: " + posted);
        }
    }
}
