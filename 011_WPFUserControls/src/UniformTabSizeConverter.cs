/*
 * Gives every tab item the same width by dividing the tab control's width by its item count, minus
 * 2.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;

namespace WPFUserControls
{
    /// <summary>
    /// Converter class to resize the width of tab items in a tab control
    /// </summary>
    public class UniformTabSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only values[0] is read, and it must be the TabControl itself.
            TabControl tabControl = values[0] as TabControl;
            Double sizePerItem = tabControl.ActualWidth / tabControl.Items.Count;
            // Example: 600 wide with 4 tabs gives 150, returned as 148; shares of 1 or less return
            // 0.
            return sizePerItem <= 1 ? 0 : sizePerItem - 2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
