/*
 * Display text of enum values: the text of the value's [Description] attribute, or the value's
 * own name when it has none.
 */
using System;
using System.ComponentModel;

namespace WPFUserControls.Helper
{
    public static class EnumUtils
    {
        public static string GetDescriptionString(Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            string name = value.ToString();
            var field = value.GetType().GetField(name);
            if (field == null)
            {
                return name;
            }
            var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : name;
        }
    }
}
