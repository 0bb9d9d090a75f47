/*
 * Copies values from an HTTP request into a model object by reflection, matching each public
 * property to the request entry that has the same name. The property's type name picks the
 * converter. Any property whose entry is missing or fails to convert is skipped and keeps its
 * earlier value.
 */
using System;
using System.Linq;
using System.Web;
using System.Reflection;

namespace NDolls.Forms
{
    public class WebUtil
    {
        public static void GetModel(HttpRequest container, object model)
        {
            if (model == null) return;

            Type infoType = model.GetType();
            string value ="";
            DateTime dt;
            foreach (PropertyInfo property in infoType.GetProperties())
            {
                try
                {
                    // Matching by type name also catches nullable DateTime, whose name is
                    // System.Nullable`1[System.DateTime]. A missing entry makes Parse throw, so
                    // the property is skipped. Dates before 1900 are ignored, and the time part is
                    // dropped.
                    if (property.PropertyType.ToString().Contains("System.DateTime"))
                    {
                        dt = DateTime.Parse(container[property.Name]);

                        if (dt.Year >= 1900)
                            property.SetValue(model, dt.Date, null);
                    }
                    else
                    {
                        // Any type whose lowercased name contains int goes through
                        // Convert.ToInt32, so nullable and other integer types land here too. A
                        // missing entry gives a null string, which converts to 0.
                        if (property.PropertyType.ToString().ToLower().Contains("int"))
                        {
                            value = container[property.Name];

                            property.SetValue(model, Convert.ToInt32(value), null);
                        }
                        else if (property.PropertyType.ToString().ToLower().Contains("decimal") || property.PropertyType.ToString().ToLower().Contains("single"))
                        {
                            value = container[property.Name];

                            // The object cast lets both branches share one type, since float and
                            // decimal have no implicit conversion to each other. The Single test
                            // is case-sensitive on the type name.
                            property.SetValue(model, property.PropertyType.ToString().Contains("Single") ? (object)Convert.ToSingle(value) : Convert.ToDecimal(value), null);
                        }
                        else if (property.PropertyType.ToString().ToLower().Contains("double"))
                        {
                            value = container[property.Name];

                            property.SetValue(model, Convert.ToDouble(value), null);
                        }
                        else
                        {
                            value = container[property.Name];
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
    }
}
