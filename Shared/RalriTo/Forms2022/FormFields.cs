using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using FireFormInterfaces;

namespace RalriTo.Forms2022
{
    /// <summary>
    /// Turns a form's data class into the fields its templates name: one per property but Id, named
    /// after the property with a trailing "#" so that each slot of a page gets its own copy.
    /// </summary>
    public static class FormFields
    {
        public static List<FieldData> ToFieldData(object form, Func<string, string> fieldName = null)
        {
            List<FieldData> fields = new List<FieldData>();
            foreach (PropertyInfo property in form.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.Name == "Id") continue;
                string name = fieldName == null ? property.Name : fieldName(property.Name);
                fields.Add(new FieldData { Name = name + "#", Value = Show(property.GetValue(form)) });
            }
            return fields;
        }

        /// <summary>The value as the form shows it: amounts with two decimals, dates MM/dd/yyyy, a ticked box as X.</summary>
        private static string Show(object value)
        {
            if (value is decimal amount) return amount.ToString("0.00", CultureInfo.InvariantCulture);
            if (value is DateTime date) return date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            if (value is bool ticked) return ticked ? "X" : "";
            return value == null ? "" : value.ToString();
        }
    }
}
