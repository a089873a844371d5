/*
 * Fills the manager's per-feature dictionaries from a baseline configuration item. For each
 * supported feature it asks MIKCore for that plugin's property dictionary, logs every pair, drops
 * the FeatureType entry and decodes the four exclusion entries. A feature whose retrieval fails is
 * recorded by plugin name and makes the result false, while the remaining features are still
 * processed.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureShield
{
    public class SureShieldInformationManager : CommonInformationManager
    {
        public SureShieldInformationManager(FeatureType featureType, Dictionary<string, object> defaultDictionary) : base(featureType, defaultDictionary) {}

        /// <summary>
        /// failedPolicies is always a new, non-null list. The method returns true only when every
        /// feature succeeded, and features that did succeed are stored even if another one fails.
        /// </summary>
        public override bool RetrievePolicy(MIKCore mikCore, object baselineConfigurationItem, out List<string> failedPolicies)
        {
            bool status = true;
            failedPolicies = new List<string>();
            Dictionary<string, dynamic> temp;

            foreach (var feature in SupportedFeatureList)
            {
                // The dynamic cast defers overload choice to run time, based on the actual type of
                // baselineConfigurationItem.
                MIKResult result = mikCore.RetrievePluginProperties(feature, (dynamic)baselineConfigurationItem, out temp); //get specific feature's dict
                if (result != MIKResult.Success)
                {
                    string name = MIKPlugin.GetPluginName(feature);
                    failedPolicies.Add(name);
                    status = false;
                }
                else
                {
                   LogService.GetInstance().Info("Retrived Plugin dictonary for Plugin {0} =", MIKPlugin.GetPluginName(feature));
                    foreach (var pair in temp)
                    {
                        LogService.GetInstance().Info(string.Format("\t{0} => {1}", pair.Key, pair.Value));
                    }
                    // FeatureType is removed before the dictionary is stored under its feature
                    // through the indexer below.
                    temp.Remove("FeatureType");
                    // Each call replaces its key's value with a List<string>, so all four keys
                    // exist as lists after a successful retrieval.
                    ReadPathsFromDictionary(temp, "add_path_exclusion");
                    ReadPathsFromDictionary(temp, "delete_static_path_exclusion");
                    ReadPathsFromDictionary(temp, "add_process_exclusion");
                    ReadPathsFromDictionary(temp, "delete_static_process_exclusion");
                    this[feature] = temp;
                }
            }
            return status;
        }
        /// <summary>
        /// Accepts temp even though it is declared with dynamic, because Dictionary&lt;string,
        /// dynamic&gt; is the same runtime type as Dictionary&lt;string, object&gt;.
        /// </summary>
        private void ReadPathsFromDictionary(Dictionary<string, object> dict, string key)
        {
            dict.TryGetValue(key, out object value);
            List<string> paths = new List<string>();

            // A missing key or a non-string value gives null here, which makes FromBase64String
            // throw. The catch then leaves the list empty.
            string input = value as string;
            try
            {
                // Example: Base64 of "<ArrayOfString><string>C:\a</string></ArrayOfString>"
                // decodes to that XML and deserializes to a one-item list ["C:\a"].
                byte[] bytes = System.Convert.FromBase64String(input);
                string xmlString = Encoding.UTF8.GetString(bytes);

                paths = DeserializePaths(xmlString);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex, nameof(ReadPathsFromDictionary));
            }
            // This runs after the try/catch, so the key always ends up holding a list, empty on
            // any decode or XML error.
            dict[key] = paths;
        }
        private List<string> DeserializePaths(string xmlString)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
            // Malformed XML makes Deserialize throw, and the caller's catch handles it.
            return (List<string>)serializer.Deserialize(new StringReader(xmlString));
        }

    }
}
