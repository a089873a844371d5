/*
 * Maps a ReportType to a bool that is false for NONE and true otherwise; ConvertBack throws, so
 * only one-way bindings are supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.Report
{
    public class ValidReportConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a ReportType makes this cast throw.
            if ((ReportType)value == ReportType.NONE)
                return false;
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
