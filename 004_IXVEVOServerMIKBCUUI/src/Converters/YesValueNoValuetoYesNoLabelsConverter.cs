/*
 * Turns a stored "YesValue" or "NoValue" string, in any casing, into the "Yes" or "No" display
 * label for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.BCU.UI.Converters
{
    public class YesValueNoValuetoYesNoLabelsConverter : IValueConverter
    {
        // using const constructs seems the best of both worlds was to capture common properties of an enum-like construct 
        // See https://stackoverflow.com/questions/424366/c-sharp-string-equality-and-instance-equality for more detail
        private const string YES_VALUE_ALLCAPS = "YESVALUE";
        private const string NO_VALUE_ALLCAPS = "NOVALUE";
        /// <summary>
        /// Display labels returned by Convert, not the stored values themselves.
        /// </summary>
        private const string YES_CAMELCASE = "Yes";
        private const string NO_CAMELCASE = "No";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string data = (value as string);
            string result = string.Empty;

            if (string.IsNullOrWhiteSpace(data) == false)
            {
                // Case-insensitive match, e.g. "novalue" gives "No"; null, blank or unrecognized
                // input leaves the label as an empty string.
                switch (data.ToUpper())
                {
                    case YES_VALUE_ALLCAPS:
                        {
                            result = YES_CAMELCASE;
                            break;
                        }
                    case NO_VALUE_ALLCAPS:
                        {
                            result = NO_CAMELCASE;
                            break;
                        }
                }

            }

            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Labels are display-only, so there is no conversion back to the stored values.
            throw new NotImplementedException();
        }
    }
}
