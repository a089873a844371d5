/*
 * Picks the text for the current thread culture's language from a dictionary keyed by neutral
 * language codes, for one-way bindings.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.BCU.UI.Converters
{
    public class SettingTextLocaleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            try
            {
                Dictionary<string, string> texts = (Dictionary<string, string>)value;

                String language = Thread.CurrentThread.CurrentCulture.Name;
                // Keeps the language before the dash and reads the culture on every call, e.g.
                // "de-DE" gives "de"; if neither that key nor "en" exists the result stays empty.
                language = language.Split('-')[0];

                if (texts.ContainsKey(language))
                {
                    result = texts[language];
                }
                else if (texts.ContainsKey("en"))
                {
                    result = texts["en"];
                }
            }
            catch (Exception ex)
            {
                // A null or non-dictionary value ends here and returns an empty string.
                LogService.GetInstance().Error("Exception caught while deriving the locale specific text for a particular label", ex);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
