/*
 * Group converter that turns a device's AdditionalProperties dictionary into the value stored at a
 * fixed position, so rows can be grouped by one dynamic column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.Report
{
    public class PropertyGroupConverter : IValueConverter
    {
        /// <summary>
        /// Position among the dictionary's values, fixed when panelDropTarget_Drop creates the
        /// converter from the column's converter parameter.
        /// </summary>
        int propertyIndex;
        public PropertyGroupConverter(int index)
        {
            propertyIndex = index;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Any other input, or a position past the end of the values, gives an empty
                // string; the out-of-range exception is logged.
                Dictionary<string, HardwareInventoryPropertyValue> props = value as Dictionary<string, HardwareInventoryPropertyValue>;
                if (props != null)
                {
                    return props.Values.ElementAt<HardwareInventoryPropertyValue>(propertyIndex).Value;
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
