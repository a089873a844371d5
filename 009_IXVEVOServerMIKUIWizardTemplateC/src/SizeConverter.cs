/*
 * Divides a numeric binding value by an integer given as the converter parameter.
 */
using System;
using System.Windows.Data;
using System.Globalization;


namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public class SizeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dval = 0.0;
            // Text that cannot be parsed leaves dval at 0, which is then returned without
            // dividing.
            double.TryParse(value.ToString(), out dval);
            if (Math.Abs(dval) > 0.0)
            {
                // A value of 300 with the parameter "2" gives 150. A parameter that is not a
                // string divides by 1.
                int iPara = parameter is string ? int.Parse((string)parameter) : 1;
                return dval / iPara;
            }
            return dval;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
