/*
 * Converts an integer accuracy to a slider step (log10 minus four) and back, so each step is a
 * tenfold change.
 */
using System;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public class FingerPrintAccuracyToSliderValue : IValueConverter
    {
        private const int basePower = 4;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var inputvalue = (int)value;
            var dblLog = Math.Log10(inputvalue);
            // 1,000,000 gives step 2, and values under 10,000, including zero, clamp to 0.
            dblLog -= basePower;
            if (dblLog < 0)
                dblLog = 0;
            // Truncates, so 50,000 maps to step 0.
            return (int)dblLog;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var inputValue = (double)value;
            // Returns a double, so step 2 gives 1,000,000.
            var dblPower = Math.Pow(10, inputValue + basePower);
            return dblPower;
        }
    }
}
