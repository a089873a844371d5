using System.Globalization;

namespace IXVEVO.Client.Common
{
    public static class ConversionHelper
    {
        /// <summary>
        /// A size in bytes (text) as megabytes; the default value when the text is not a number.
        /// </summary>
        public static double ByteToMegaByte(string bytes, int defaultValue)
        {
            if (!double.TryParse(bytes, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                return defaultValue;
            }
            return value / (1024 * 1024);
        }
    }
}
