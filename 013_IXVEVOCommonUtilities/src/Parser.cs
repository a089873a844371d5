/*
 * Converts values, returning a caller-supplied default whenever parsing or conversion fails, and
 * rounds dates up to an interval.
 */
using System;

namespace IXVEVO.Common.Utilities
{
    public static class Parser
    {
		public static bool ToBoolean(string value, bool defaultValue)
		{
			bool result;
			if (!bool.TryParse(value, out result))
			{
				return defaultValue;
			}
			else
			{
				return result;
			}
		}

		public static int ToInt(string value, int defaultValue)
		{
			int result;
            if (!int.TryParse(value, out result))
            {
                return defaultValue;
            }
            else
            {
                return result;
            }
		}

        public static int ToInt(double value, int defaultValue)
        {
            try
            {
                // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. NaN or
                // out-of-range values throw OverflowException, and the catch returns defaultValue.
                return checked((int)value);
            }
            catch
            {
                return defaultValue;
            }
        }

        public static long ToLongInt(string value, long defaultValue)
        {
            long result;
            if (!long.TryParse(value, out result))
            {
                return defaultValue;
            }
            else
            {
                return result;
            }
        }

        public static string ToString(object value, string defaultValue)
		{
			return value == null ? defaultValue : value.ToString();
		}

        public static DateTime ToDateTime(object value, DateTime defaultValue)
        {
	        DateTime result;
	        // A null value becomes an empty string, which fails to parse and yields defaultValue.
	        // Parsing uses the current culture.
	        return !DateTime.TryParse(ToString(value, ""), out result) ? defaultValue : result;
        }

		public static DateTime RoundUp(DateTime value, TimeSpan roundTo)
		{
			// Ceiling division on ticks: with 25 ticks and a 10-tick interval, (25+9)/10 = 3,
			// giving 30, while an exact multiple is unchanged. A zero interval throws
			// DivideByZeroException, and the result's Kind is Unspecified.
			return new DateTime(((value.Ticks + roundTo.Ticks - 1) / roundTo.Ticks) * roundTo.Ticks);
		}
	}
}
