using System;
using System.Windows;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Default Authentication Mechanism setting control
    /// </summary>
    public class VisibilityFromTupleItem : IValueConverter
    {
        /// <summary>
        /// Convert method for the class.
        /// Displays control based on whether the particular credential is available on the systems
        /// </summary>
        /// <param name="value">Object value</param>
        /// <param name="targetType">Target type for the object value</param>
        /// <param name="parameter">Additional parameter, if any</param>
        /// <param name="culture">Culture</param>
        /// <returns>Visibility status of the control</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            if (string.IsNullOrEmpty(str)) return Visibility.Collapsed;
            if (str == "No credential at all") return Visibility.Collapsed;
            return Visibility.Visible;
        }
        /// <summary>
        /// ConvertBack method for the class
        /// </summary>
        /// <param name="value">Object value</param>
        /// <param name="targetType">Target type for the object value</param>
        /// <param name="parameter">Additional parameter, if any</param>
        /// <param name="culture">Culture</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
