/*
 * Turns a category name into its display label for one-way bindings. On the first call with a
 * non-blank name, the categories are loaded from aliases.xml in the application base directory. If
 * that returns null, they come from the embedded alias file instead, and the list is then kept in
 * a static field. The neutral language of the current thread culture is cached statically the same
 * way. Each call then finds the category by name and returns its title in that language, else its
 * English title, else an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.BCU.UI.Converters
{
    public class CategoryNameToLabelConverter : IValueConverter
    {
        private static List<CategorySetting> _lstCategories = null;
        private static string _currentLanguage = null;
        /// <summary>
        /// Name of Xml file containing Aliases
        /// </summary>
        private const string ALIAS_FILE_NAME = "aliases.xml";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            try
            {
                string categoryName = value as string;

                if (string.IsNullOrWhiteSpace(categoryName) == false)
                {
                    // Loading happens once per process; if it throws, nothing is cached and the
                    // next call tries again.
                    if (_lstCategories == null)
                    {
                        Builder tBuilder = new Builder(string.Empty);
                        CollectionOf<AliasSetting> tSettings;
                        //the alias file next to the application takes precedence
                        tSettings = tBuilder.FromAliasFile(AppDomain.CurrentDomain.BaseDirectory +
                            ALIAS_FILE_NAME);
                        //otherwise fall back to the embedded alias file
                        if (tSettings == null)
                        {
                            tSettings = tBuilder.FromEmbeddedAliasFile();
                        }

                        _lstCategories = tSettings.Categories;
                    }

                    if (string.IsNullOrWhiteSpace(_currentLanguage))
                    {
                        string language = Thread.CurrentThread.CurrentCulture.Name;
                        int dashIndex = language.IndexOf('-');
                        // Keeps only the part before the first dash, e.g. "fr-CA" gives "fr" and
                        // "de" stays "de". The culture argument of Convert is not used, and a
                        // later culture change is not seen once this is set.
                        _currentLanguage = dashIndex < 0 ? language : language.Substring(0, dashIndex);
                    }

                    // Exact, case-sensitive name match; the first matching category wins.
                    CategorySetting category = _lstCategories.Where(item =>
                        item.Name == categoryName).FirstOrDefault();

                    if (category != null)
                    {
                        if (category.Titles.ContainsKey(_currentLanguage))
                        {
                            result = category.Titles[_currentLanguage];
                        }
                        else
                        {
                            result = category.Titles["en"];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading or lookup is logged and the label comes back empty.
                LogService.GetInstance().Error("Exception caught while converting Category name to corresponding label.", ex);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
