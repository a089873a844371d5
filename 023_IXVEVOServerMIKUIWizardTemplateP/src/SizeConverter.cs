using System;
using System.Globalization;
using System.Windows.Data;
namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey
{
    /// <summary>
    /// Size computation helper class
    /// </summary>
    public class SizeConverter : IValueConverter
    {
        /// <summary>
        /// Size computation helper method
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"> </param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double.TryParse(value.ToString(), out double config);
            if (Math.Abs(config) <= 0.0d)
            {
                return config;
            }
            int percent = parameter is string ? int.Parse((string)parameter) : 1;
            return (config / percent) - 1.0d;
        }

        /// <summary>
        /// Size computation helper revert method
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"> </param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
