using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.MIK.Logger;
using System.Text.RegularExpressions;
using System.Threading;
using AliasApi = IXVEVO.Manageability.BiosAlias;

namespace IXVEVO.Server.MIK.BCU.UI
{
    // Helper class for Cascade
    public static class CascadeHelper
    {
        // Aliases.Xml file name
        const string ALIAS_FILE_NAME = "aliases.xml";

        // Get a collection of all aliases by first reading the alias file and then the embedded one if there is a problem
        private static AliasApi.CollectionOf<AliasApi.AliasSetting> GetAliasSettings()
        {
            dynamic aliasSettings = null;

            try
            {
                // Create an instance of builder and call the FromAliasFile method within AliasApi
                AliasApi.Builder builder = new AliasApi.Builder(string.Empty);
                aliasSettings = builder.FromAliasFile(AppDomain.CurrentDomain.BaseDirectory + ALIAS_FILE_NAME, caseInsensitive: true);

                if (aliasSettings == null)
                {
                    // Loading the XML file from the base directory didnt work, try getting the embedded Aliases.xml file
                    aliasSettings = builder.FromEmbeddedAliasFile(caseInsensitive: true);
                    
                }
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while getting collection of AliasSettings from Aliases.xml file", error);
            }
            return aliasSettings;
        }

        // Get the label in the given culture(locale) for any alias setting
        public static string GetValueLabelString(AliasApi.SettingDefinition settingDef, string valueName)
        {
            try
            {
                foreach (AliasApi.SettingValue setValue in settingDef.Values)
                {
                    if (setValue.Name == valueName)
                    {
                        return setValue.Label;
                    }
                }
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while label string for a particular value", error);
            }
            return string.Empty;
        }

        // Compute the value using a regular expression if the source value does not exits in the cascade
        public static string ComputeValueFromRegex(string completeValue, string regEx)
        {
            try
            {
                Regex rx = new Regex(regEx);
                return rx.Match(completeValue).Value;
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while calculating a string value using a regular expression", error);
                return string.Empty;
            }
        }

        // Returns the label of a setting defined in the Aliases.Xml file based on the locale
        public static string GetSettingLabelString(string settingName)
        {
            string aliasSettingLabel = string.Empty;
            try
            {
                // Extract a list of alias settings in the aliases.Xml file
                List<AliasApi.AliasSetting> aliasList = GetAliasSettings();

                foreach (AliasApi.AliasSetting alias in aliasList)
                {
                    if (alias.Name == settingName)
                    {
                        // Get the dictionary of values corresponding to the culture and language definitions in aliases.xml
                        Dictionary<string, string> labels = alias.Labels;

                        // Get just the language name irrespective of the region. Eg: fr-CA results in fr
                        String locale = Thread.CurrentThread.CurrentCulture.Name;
                        int dashIndex = locale.IndexOf('-');
                        String language = dashIndex >= 0 ? locale.Substring(0, dashIndex) : locale;

                        // Check dictionary in the aliases.xml if the locale key exists
                        if (labels.ContainsKey(language))
                        {
                            aliasSettingLabel = labels[language];
                        }

                        // Fallback to English if the language corresponding the locale does not exist in the aliases.xml
                        else if (labels.ContainsKey("en") == true)
                        {
                            aliasSettingLabel = labels["en"];
                        }
                    }
                }
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while retrieving locale specific label for a settingName", error);
            }
            return aliasSettingLabel;
        }


        // Check if setting is visible
        public static bool IsSettingVisible(string settingName)
        {
            try
            {
                // Extract a list of alias settings in the aliases.Xml file
                List<AliasApi.AliasSetting> aliasList = GetAliasSettings();

                foreach (AliasApi.AliasSetting alias in aliasList)
                {
                    if (alias.Name == settingName && alias.Visible == true )
                    {
                        return true;
                    }
                }
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while checking if a particular setting is visible or not.", error);
            }
            return false;
        }

        //Get the list of labels for a cascade
        public static List<string> GetCascadeSettingList(AliasApi.SettingDefinition settingDef)
        {
            List<string> cascadeSettingList = new List<string>();

            try
            {
                if (settingDef != null)
                {
                    // Iterate through the values of the SettingDefinition 
                    foreach (AliasApi.SettingValue sourceValue in settingDef.Values)
                    {
                        if (sourceValue.Cascade.Count > 0)
                        {
                            // Compute for cascade if (and only if) the value has cascade defined
                            foreach (Tuple<string, string, string> cascadePath in sourceValue.Cascade)
                            {
                                string target = cascadePath.Item1;
                                if (!cascadeSettingList.Contains(target))
                                {
                                    cascadeSettingList.Add(target);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while retrieving list of labels for target for a cascade SettingDefinition", error);
            }
            return cascadeSettingList;
        }

        //Get the target value of a cascade(with possible regular expression) for a value from a source(SettingValue) using label.
        public static string GetCascadeTargetValueForSourceValue(AliasApi.SettingDefinition settingDef, string targetSetting, AliasApi.SettingValue sourceValue)
        {
            try
            {
                foreach (Tuple<string, string, string> cascadePath in sourceValue.Cascade)
                {
                    if(cascadePath.Item1 == targetSetting)
                    {
                        // Return the 2nd item in the cascade path if it isn't null else return the 3rd item
                        if(cascadePath.Item2 != null)
                        {
                            return cascadePath.Item2;
                        }
                        return cascadePath.Item3;
                    }
                }
            }
            catch (Exception error)
            {
                LogService.GetInstance().Error("Exception caught while retrieving TargetValue for a specific SourceValue.", error);
            }
            return string.Empty;
        }
    }
}
