/*
 * Turns a DataGridRow into its one-based row number for display. As a markup extension, it gives
 * XAML one shared instance.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public class RowToIndexConvertor : MarkupExtension, IValueConverter
    {
        private static RowToIndexConvertor convertor;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataGridRow dataGridRow = value as DataGridRow;
            if (null != dataGridRow)
            {
                // GetIndex counts from zero, so the first row shows 1.
                return dataGridRow.GetIndex() + 1;
            }
            // Anything that is not a DataGridRow, including null, yields -1.
            return -1;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The instance is created lazily and then reused by every XAML use of the extension.
            if (convertor == null)
                convertor = new RowToIndexConvertor();

            return convertor;
        }
    }
}
