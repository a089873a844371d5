using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.BiosAlias
{
    public static class AliasUtils
    {
        /// <summary>
        /// The actual BIOS value strings that one value of an alias stands for, from the embedded alias file.
        /// The value may be given by its name, its label or one of its actual values. A setting that lists no
        /// values (text, number, password, profile) or is an ordered list takes the value itself. Empty when the alias is unknown or
        /// the value is not one of the alias' values.
        /// </summary>
        public static List<string> GetActualSettingValueList(string aliasName, string aliasValue)
        {
            var result = new List<string>();
            CollectionOf<AliasSetting> aliases = new Builder(string.Empty).FromEmbeddedAliasFile(true);
            AliasSetting alias = aliases?.FirstOrDefault(a => string.Equals(a.Name, aliasName, StringComparison.OrdinalIgnoreCase));
            if (alias == null || aliasValue == null)
            {
                return result;
            }

            List<SettingValue> values = alias.Settings[0].Values;
            if (values.Count == 0 || alias.Settings[0].Type == DatatypeEnumeration.ORDERED_LIST)
            {
                result.Add(aliasValue);
                return result;
            }

            SettingValue match = values.FirstOrDefault(v => Same(v.Name, aliasValue) || Same(v.Label, aliasValue)
                                                           || v.Values.Any(actual => Same(actual, aliasValue)));
            if (match != null)
            {
                result.AddRange(match.Values.Count > 0 ? match.Values : new List<string> { match.Name });
            }
            return result;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
