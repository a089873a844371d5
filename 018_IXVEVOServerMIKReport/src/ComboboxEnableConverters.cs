using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Enables the field box of a criterion row once its class offers fields (named in HWIDataTemplateHelper's templates).
    /// </summary>
    public class FieldsComboboxEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IEnumerable items && items.GetEnumerator().MoveNext();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Enables the operator box of a criterion row once its field offers operators (the same rule as the field box).
    /// </summary>
    public class OperatorComboboxEnableConverter : FieldsComboboxEnableConverter
    {
    }

    /// <summary>
    /// Enables the value box of a criterion row once a field is chosen.
    /// </summary>
    public class ValueTextboxEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
