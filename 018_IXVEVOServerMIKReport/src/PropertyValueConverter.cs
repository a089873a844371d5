/*
 * Cell converter for dynamic grid columns: it returns the value at a given position among a
 * device's AdditionalProperties values, or an empty string when that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.Report
{
    public class PropertyValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Dictionary<string, HardwareInventoryPropertyValue> props = value as Dictionary<string, HardwareInventoryPropertyValue>;
                if (props != null)
                {
                    int index = -1;
                    // The position comes from the parameter as an int or a numeric string; "2"
                    // gives the third value, and a string that does not parse yields 0. A
                    // parameter of another type keeps -1 and a null parameter throws at GetType;
                    // both failures are logged and return an empty string.
                    if (parameter.GetType() == typeof(int))
                    {
                        index = (int)parameter;
                    }
                    else if (parameter.GetType() == typeof(string))
                    {
                        Int32.TryParse((string)parameter, out index);
                    }

                    return props.Values.ElementAt<HardwareInventoryPropertyValue>(index).Value;
                }
            }
            catch (Exception ex)
            {
                Logger.LogService.GetInstance().Error(ex);
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
