/*
 * Helpers for WinForms data-entry screens: they clear input controls, bind combo boxes, and move
 * values between a model object and controls by reflection. GetModel and SetObject pair each
 * public property with the control named by a prefix plus the property name. A form built with
 * that naming can be filled from a model with SetObject and read back with GetModel. Lookup and
 * conversion failures are swallowed one property at a time, so that property or control is left
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Reflection;

namespace NDolls.Forms
{
    public class WinUtil
    {
        /// <summary>
        /// Only the direct children of ctr are reset, not controls nested in panels or group boxes.
        /// Types are compared exactly, so a subclass of TextBox or ComboBox is left as it is.
        /// </summary>
        public static void Reset(Control ctr)
        {
            foreach (Control c in ctr.Controls)
            {
                if (c.GetType() == typeof(TextBox))
                {
                    TextBox tx = c as TextBox;
                    tx.Clear();
                }
                else if (c.GetType() == typeof(RichTextBox))
                {
                    RichTextBox tx = c as RichTextBox;
                    tx.Clear();
                }
                else if (c.GetType() == typeof(ComboBox))
                {
                    ComboBox cb = c as ComboBox;
                    // An empty combo box is skipped, because setting SelectedIndex to 0 with no
                    // items would throw.
                    if (cb.Items.Count > 0)
                        cb.SelectedIndex = 0;
                }
                else if (c.GetType() == typeof(DateTimePicker))
                {
                    DateTimePicker dt = c as DateTimePicker;
                    dt.Text = DateTime.Now.ToShortDateString();
                }
                else if (c.GetType() == typeof(CheckedListBox))
                {
                    CheckedListBox chkList = c as CheckedListBox;
                    for (int i = 0; i < chkList.Items.Count; i++)
                    {
                        chkList.SetItemChecked(i, false);
                    }
                }
                else if (c.GetType() == typeof(CheckBox))
                {
                    CheckBox chk = c as CheckBox;
                    chk.Checked = false;
                }
            }
        }

        /// <summary>
        /// Both overloads bind the same way. displayMember names the property or column shown in
        /// the list, and valueMember names the one SelectedValue returns.
        /// </summary>
        public static void InitComboBox<T>(ComboBox comboBox, string displayMember, string valueMember, List<T> dataSource)
        {
            comboBox.DataSource = dataSource;
            comboBox.DisplayMember = displayMember;
            comboBox.ValueMember = valueMember;
        }

        public static void InitComboBox(ComboBox comboBox, string displayMember, string valueMember, DataTable dataSource)
        {
            comboBox.DataSource = dataSource;
            comboBox.DisplayMember = displayMember;
            comboBox.ValueMember = valueMember;
        }

        public static void GetModel(Control container, object model, string prefix)
        {
            if (model == null) return;

            // Without a prefix, controls are looked up as var plus the property name. For example,
            // property Price with no prefix reads the control varPrice.
            if (string.IsNullOrEmpty(prefix)) prefix = "var";

            Type infoType = model.GetType();
            string value = "";
            DateTime dt;
            foreach (PropertyInfo property in infoType.GetProperties())
            {
                try
                {
                    if (property.PropertyType.ToString().Contains("System.DateTime"))
                    {
                        // Find searches all nested controls, and [0] takes the first match. When
                        // no control matches, the index throws and the catch skips the property.
                        dt = DateTime.Parse(container.Controls.Find(prefix + property.Name, true)[0].Text);

                        if (dt.Year >= 1900)
                            property.SetValue(model, dt.Date, null);
                    }
                    else
                    {
                        // An empty Text makes Convert.ToInt32 throw, so the property keeps its
                        // value rather than becoming 0.
                        if (property.PropertyType.ToString().ToLower().Contains("int"))
                        {
                            value = container.Controls.Find(prefix + property.Name, true)[0].Text;

                            property.SetValue(model, Convert.ToInt32(value), null);
                        }
                        else if (property.PropertyType.ToString().ToLower().Contains("decimal") || property.PropertyType.ToString().ToLower().Contains("single"))
                        {
                            value = container.Controls.Find(prefix + property.Name, true)[0].Text;

                            property.SetValue(model, property.PropertyType.ToString().Contains("Single") ? (object)Convert.ToSingle(value) : Convert.ToDecimal(value), null);
                        }
                        else if (property.PropertyType.ToString().ToLower().Contains("double"))
                        {
                            value = container.Controls.Find(prefix + property.Name, true)[0].Text;

                            property.SetValue(model, Convert.ToDouble(value), null);
                        }
                        else
                        {
                            value = container.Controls.Find(prefix + property.Name, true)[0].Text;
                            // This is the text a control shows for a bound DataRowView item with
                            // no display member. It is stored as an empty string instead.
                            if (value == "System.Data.DataRowView")
                                value = "";

                            property.SetValue(model, value, null);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reverse of GetModel: each property's value is written into the control named prefix plus
        /// property name. Unlike GetModel, the prefix is not defaulted, so a null prefix looks for
        /// a control named just after the property.
        /// </summary>
        public static void SetObject(Control container, object model, string prefix)
        {
            if (model == null) return;

            Type infoType = model.GetType();
            DateTime dt;
            foreach (PropertyInfo property in infoType.GetProperties())
            {
                try
                {
                    if (property.PropertyType.ToString().Contains("System.DateTime"))
                    {
                        // A null date makes ToString throw, which leaves the control unchanged. A
                        // date such as DateTime.MinValue, in year 1, fails the 1900 check and is
                        // not written either. Other values are written through Convert.ToString,
                        // which turns null into an empty string.
                        dt = DateTime.Parse(property.GetValue(model, null).ToString());

                        if (dt.Year >= 1900)
                            container.Controls.Find(prefix + property.Name, true)[0].Text = dt.ToShortDateString();
                    }
                    else
                        container.Controls.Find(prefix + property.Name, true)[0].Text = Convert.ToString(property.GetValue(model, null));
                }
                catch
                {
                }
            }
        }
    }
}
