/*
 * Xunit tests for the NDolls.Forms helpers. WinUtil.SetObject and GetModel are tested copying a
 * model's properties into controls named prefix plus property and back. Reset is tested clearing
 * several control types, InitComboBox binding either a DataTable or a list, and WebUtil.GetModel
 * filling a model from request fields. Most tests build a shown form through ItemForm and
 * round-trip the shared Tea item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Windows.Forms;
using NDolls.Forms;
using Xunit;

namespace Tests
{
    public class FormsTests
    {
        /// <summary>
        /// The properties cover string, int, decimal, double, float and DateTime, so one round trip
        /// checks a conversion for each type.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public decimal Price { get; set; }
            public double Weight { get; set; }
            public float Size { get; set; }
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// 4.5, 0.25 and 1.5 are exact in binary, so the exact-equality asserts on double and float
        /// can hold after a trip through text. Date has no time part, so a short-format picker can
        /// carry it unchanged.
        /// </summary>
        private static readonly Item Tea = new Item { Name = "Tea", Count = 3, Price = 4.5m, Weight = 0.25, Size = 1.5f, Date = new DateTime(2026, 1, 31) };

        // Mono's DateTimePicker takes text only in its own format and shows none before its form is
        // shown, so the pickers show short dates on a shown form.
        private static Form ItemForm(string prefix)
        {
            Form form = new Form();
            // Each control is named prefix plus property, e.g. "txt" plus "Count" gives
            // "txtCount", the name the tests look up.
            foreach (string name in new[] { "Name", "Count", "Price", "Weight", "Size" })
                form.Controls.Add(new TextBox { Name = prefix + name });
            form.Controls.Add(new DateTimePicker { Name = prefix + "Date", Format = DateTimePickerFormat.Short });
            form.Show();
            return form;
        }

        [Fact]
        public void SetObjectPutsEachPropertyIntoItsControl()
        {
            Form form = ItemForm("txt");
            WinUtil.SetObject(form, Tea, "txt");
            Assert.Equal("Tea", form.Controls["txtName"].Text);
            Assert.Equal("3", form.Controls["txtCount"].Text);
            // The expected text uses ToShortDateString, the same current-culture short format the
            // picker shows, so the test holds in any locale.
            Assert.Equal(Tea.Date.ToShortDateString(), form.Controls["txtDate"].Text);
        }

        [Fact]
        public void GetModelReadsEachControlIntoItsProperty()
        {
            Form form = ItemForm("txt");
            WinUtil.SetObject(form, Tea, "txt");
            Item item = new Item();
            WinUtil.GetModel(form, item, "txt");
            // Comparing object arrays also checks types: 3 must come back as an int and 4.5m as a
            // decimal, not just as equal-looking values.
            Assert.Equal(new object[] { "Tea", 3, 4.5m, 0.25, 1.5f, Tea.Date }, new object[] { item.Name, item.Count, item.Price, item.Weight, item.Size, item.Date });
        }

        [Fact]
        public void GetModelWithoutPrefixReadsVarControlsAndKeepsWhatDoesNotConvert()
        {
            Form form = ItemForm("var");
            form.Controls["varName"].Text = "Tea";
            // "abc" cannot become an int, and varPrice is left empty. The test expects Count to
            // keep 7 and Price to keep 2m, with no exception.
            form.Controls["varCount"].Text = "abc";
            Item item = new Item { Count = 7, Price = 2m };
            // The controls are named with "var", yet the prefix passed is empty. The asserts
            // expect the empty prefix to find them.
            WinUtil.GetModel(form, item, "");
            Assert.Equal(new object[] { "Tea", 7, 2m }, new object[] { item.Name, item.Count, item.Price });
        }

        [Fact]
        public void ResetClearsEachKindOfControl()
        {
            ComboBox combo = new ComboBox();
            combo.Items.AddRange(new object[] { "first", "second" });
            combo.SelectedIndex = 1;
            CheckedListBox list = new CheckedListBox();
            list.Items.Add("a", true);
            DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Short, Value = new DateTime(2020, 5, 5) };
            CheckBox check = new CheckBox { Checked = true };
            Form form = new Form();
            form.Controls.AddRange(new Control[] { new TextBox { Text = "x" }, new RichTextBox { Text = "y" }, combo, picker, check, list });
            // This form is never shown, unlike the one ItemForm builds.
            WinUtil.Reset(form);
            Assert.Equal("", form.Controls[0].Text + form.Controls[1].Text);
            // The test expects the first item (index 0), not "no selection" (-1).
            Assert.Equal(0, combo.SelectedIndex);
            // Only the date part is compared, so the test passes whatever time of day Reset leaves
            // in the picker.
            Assert.Equal(DateTime.Today, picker.Value.Date);
            Assert.False(check.Checked);
            // The item was added already checked through Add(item, true), so an empty list proves
            // Reset unchecked it.
            Assert.Empty(list.CheckedItems);
        }

        [Fact]
        public void InitComboBoxShowsTheDisplayMemberAndYieldsTheValueMember()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Code");
            table.Columns.Add("Title");
            table.Rows.Add("C", "Coffee");
            ComboBox fromTable = new ComboBox();
            ComboBox fromList = new ComboBox();
            // Putting the combos on a form gives them a binding context, which Windows Forms data
            // binding needs before DataSource items appear.
            new Form().Controls.AddRange(new Control[] { fromTable, fromList });
            WinUtil.InitComboBox(fromTable, "Title", "Code", table);
            // KeyValuePair exposes Key and Value properties, so those names serve as the value and
            // display members. The asserts expect the first item to be selected after binding.
            WinUtil.InitComboBox(fromList, "Value", "Key", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("T", "Tea") });
            Assert.Equal(new object[] { "Coffee", "C", "Tea", "T" }, new object[] { fromTable.Text, fromTable.SelectedValue, fromList.Text, fromList.SelectedValue });
        }

        [Fact]
        public void WebGetModelReadsTheRequestFields()
        {
            Item item = new Item();
            // "%20" decodes to a space. The date-only text parses to midnight of that day, which
            // equals Tea.Date.
            WebUtil.GetModel(new HttpRequest("", "http://localhost/", "Name=Green%20tea&Count=3&Price=4.5&Weight=0.25&Size=1.5&Date=2026-01-31"), item);
            Assert.Equal(new object[] { "Green tea", 3, 4.5m, 0.25, 1.5f, Tea.Date }, new object[] { item.Name, item.Count, item.Price, item.Weight, item.Size, item.Date });
        }
    }
}
