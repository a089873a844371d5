using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Joins TimespanSelector's StartTime/StopTime (DateTime) to the 0-24 hour values of its RangeSlider:
    /// the hour is counted from DateTime.MinValue, so 24 stays 24 (end of the day).
    /// </summary>
    public class HourToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime time ? (time - DateTime.MinValue).TotalHours : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double hours ? DateTime.MinValue.AddHours(Math.Round(hours)) : DependencyProperty.UnsetValue;
        }
    }
}
