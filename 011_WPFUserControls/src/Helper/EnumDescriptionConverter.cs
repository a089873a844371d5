/*
 * Converts an enum value to its display text (EnumUtils.GetDescriptionString); used by the
 * EnumDescriptionTemplate of ResourceDictionaryAssets/ControlStyles.xaml.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WPFUserControls.Helper
{
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum enumValue = value as Enum;
            return enumValue != null ? EnumUtils.GetDescriptionString(enumValue) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
