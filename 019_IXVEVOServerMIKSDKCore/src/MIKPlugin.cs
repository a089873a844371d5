/*
 * Abstract base for feature plugins that turn a dictionary of plugin properties into configuration
 * item settings. AddDataToCIPropertiesDictionary turns each property into a script setting with an
 * equality compliance rule and stores it in ciPropertiesDictionary. Static lookups map FeatureType
 * values to display names and back; they are built on first use and feed the plugin and policy
 * names, which get a baseline prefix or a timestamp suffix. Subclasses supply
 * InitializeCISettingsDictionary and FillProviderInfo. The base delegates the "Unmanage" property
 * to MIKPluginUnmanage, strips add-on properties before packaging, filters properties per provider
 * and pretty-prints provider XML.
 */
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Expressions;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows.Controls;
using System.Xml;
using static IXVEVO.Server.MIK.Common.CommonConstants;


namespace IXVEVO.Server.MIK.SDKCore
{
    public abstract class MIKPlugin
    {
        /// <summary>
        /// Static and reassigned by every constructor call, so instance methods can log through it
        /// once any plugin has been constructed.
        /// </summary>
        protected static ILogger log;
        public FeatureType featureType;
        public string sBaselineName;
        public string sPluginPrefixName;
        public string sPluginName;
        public string sPluginDescription;
        public string sProgressMessageSubString;
        public DateTime sCurrentDateTime;
        public string sTemplateResourceNameDiscoveryScript;
        public string sTemplateResourceNameRemediationScript;
        public string sPasswordAttributeName;
        public Dictionary<string, object> ciPropertiesDictionary;
        public Dictionary<string, int> pluginPropertiesIgnoreList; // Properties that don't need validation ex: withpassword
        /// <summary>
        /// Keys listed here are removed from the payload by PackagePluginProperties when
        /// removeNonPluginProperties is true; the int values are not read in this class.
        /// </summary>
        public Dictionary<string, int> addOnPluginPropertiesStoreList;
        public string sDiscoveryXMLTemplate;
        public string sRemediationXMLTemplate;
        public PSGenerator psGenerator = null;
        public MIKSCCM m_MIKSCCM = null;
        /// <summary>
        /// Maps a property name to the provider that owns it; when it is null,
        /// GetProviderSpecificProperties returns the input dictionary unfiltered.
        /// </summary>
        public Dictionary<string, ProviderInfo> propertyProviderMapperDictionary = null;
        public Dictionary<string, string> propertyTypeMapperDictionary = null;
        protected Dictionary<string, ProviderInfo> providerInfoDictionary = null;
        /// <summary>
        /// Keyed by provider class name and filled by GenerateCompleteXMLString with indented XML
        /// text.
        /// </summary>
        public Dictionary<string, string> providerCompleteXMLStringDictionary = null;
        /// <summary>
        /// Both static maps stay null until the first lookup that needs them. They are kept as
        /// mirror images, so a new FeatureType needs an entry in each or lookups in one direction
        /// fail.
        /// </summary>
        public static Dictionary<FeatureType, string> featureTypeNameDictionary;
        public static Dictionary<string, FeatureType> featureNameTypeDictionary;

        /// <summary>
        /// IsPluginUnmanaged compares the Unmanage value against this with a case-sensitive Equals,
        /// so "true" does not count as unmanaged.
        /// </summary>
        public const string isfoundTrue = "True";
        public const string isfoundFalse = "False";

        public MIKPlugin()
        {
            log = LogService.GetInstance();
            // Captured once per instance, so repeated SetPluginName calls on the same plugin
            // produce the same timestamped name.
            sCurrentDateTime = DateTime.Now;
            ciPropertiesDictionary = new Dictionary<string, object>();
            pluginPropertiesIgnoreList = new Dictionary<string, int>();
            pluginPropertiesIgnoreList.Add("withPassword", 1);
            pluginPropertiesIgnoreList.Add("withPasswordPlainText", 1);
            addOnPluginPropertiesStoreList = new Dictionary<string, int>();
            providerInfoDictionary = new Dictionary<string, ProviderInfo>();
            providerCompleteXMLStringDictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the logger and all collections exist
        /// before the SCCM handle and baseline name are stored.
        /// </summary>
        public MIKPlugin(MIKSCCM mikSCCM, string sBaselineName) : this()
        {
            this.m_MIKSCCM = mikSCCM;
            this.sBaselineName = sBaselineName;
        }

        /// <summary>
        /// Subclasses build their CI settings from the property payload here; the policy GUID and
        /// version default to empty strings.
        /// </summary>
        abstract public ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "");
        abstract public void FillProviderInfo();

        private static void InitializeFeatureTypeNameDictionary()
        {
            featureTypeNameDictionary = new Dictionary<FeatureType, string>() {
                { FeatureType.SURE_START_POLICY, "Sure Start" },
                { FeatureType.DEVICE_GUARD_POLICY, "Device Guard" },
                { FeatureType.POWER_MGMT_POLICY, "Power Management" },
                { FeatureType.CLIENT_SECURITY_POLICY, "Client Security" },
                { FeatureType.DEVICE_ACCESS_MANAGER_POLICY, "Device Access Manager" },
                { FeatureType.TPM_FIRMWARE_UPDATE_POLICY, "Trusted Platform Module" },
                { FeatureType.BCU_POLICY, "BIOS Configuration" },
                { FeatureType.BIOS_PASSWORD_POLICY, "BIOS Password" },
                { FeatureType.SURE_VIEW_POLICY, "Sure View" },
                { FeatureType.VELOCITY_POLICY, "Velocity" },
                { FeatureType.CONFERENCING_KEYBOARD_POLICY, "Collaboration Keyboard" },
                { FeatureType.AUDIO_POLICY, "Audio" },
                { FeatureType.P21_PROVISION_POLICY, "Security Provisioning" },
                { FeatureType.HEP_POLICY, "IXVEVO Sure Run" },
                { FeatureType.PLATFORM_RECOVERY_POLICY, "IXVEVO Sure Recover" },
                { FeatureType.SURE_CLICK_POLICY, "Sure Click" },
                { FeatureType.IMAGE_ASSISTANT_POLICY, "Image Assistant" },
                { FeatureType.SURE_SHIELD_POLICY, "Sure Sense" },
                { FeatureType.PROGRAMMABLE_KEY_POLICY, "Programmable Key" },
                { FeatureType.TIME_OF_FLIGHT_POLICY, "Time Of Flight"},
                { FeatureType.Z_LIGHT_STUDIO,  "Z Light Studio"}
             };
        }

        private static void InitializeFeatureNameTypeDictionary()
        {
            featureNameTypeDictionary = new Dictionary<string, FeatureType>() {
                { "Sure Start", FeatureType.SURE_START_POLICY },
                { "Device Guard", FeatureType.DEVICE_GUARD_POLICY },
                { "Power Management", FeatureType.POWER_MGMT_POLICY },
                { "Client Security", FeatureType.CLIENT_SECURITY_POLICY },
                { "Device Access Manager", FeatureType.DEVICE_ACCESS_MANAGER_POLICY },
                { "Trusted Platform Module", FeatureType.TPM_FIRMWARE_UPDATE_POLICY },
                { "BIOS Configuration", FeatureType.BCU_POLICY },
                { "BIOS Password", FeatureType.BIOS_PASSWORD_POLICY },
                { "Sure View", FeatureType.SURE_VIEW_POLICY },
                { "Velocity", FeatureType.VELOCITY_POLICY },
                { "Collaboration Keyboard", FeatureType.CONFERENCING_KEYBOARD_POLICY },
                { "Audio", FeatureType.AUDIO_POLICY },
                { "Security Provisioning", FeatureType.P21_PROVISION_POLICY },
                { "IXVEVO Sure Run", FeatureType.HEP_POLICY },
                { "IXVEVO Sure Recover", FeatureType.PLATFORM_RECOVERY_POLICY },
                { "Sure Click", FeatureType.SURE_CLICK_POLICY },
                { "Image Assistant", FeatureType.IMAGE_ASSISTANT_POLICY },
                { "Sure Sense", FeatureType.SURE_SHIELD_POLICY },
                { "Programmable Key", FeatureType.PROGRAMMABLE_KEY_POLICY },
                { "Time Of Flight",FeatureType.TIME_OF_FLIGHT_POLICY},
                { "Z Light Studio",FeatureType.Z_LIGHT_STUDIO}
             };
        }

        /// <summary>
        /// Returns "" for any type missing from the map, such as INVALID_POLICY, rather than
        /// throwing.
        /// </summary>
        public static string GetPluginName(FeatureType featureType)
        {
            if (featureTypeNameDictionary == null)
            {
                InitializeFeatureTypeNameDictionary();
            }

            string typeName;
            if (!featureTypeNameDictionary.TryGetValue(featureType, out typeName))
            {
                return "";
            }

            return typeName;
        }

        /// <summary>
        /// With an empty baseline the name is the feature name plus a timestamp, e.g.
        /// SURE_VIEW_POLICY gives "Sure View-" followed by the round-trip time. With baseline
        /// "Base" it is "Base - Sure View" and is logged. A null baseline throws from Equals.
        /// </summary>
        public void SetPluginName(FeatureType featureType, string sBaselineName)
        {
            String polName = GetPolicyName(featureType, sBaselineName);

            if (sBaselineName.Equals(""))
            {
                // Append Date Time
                string sDateTime = sCurrentDateTime.ToString("o");
                // The round-trip "o" format puts colons in the time and offset; they are turned
                // into dots in the generated name.
                sDateTime = sDateTime.Replace(':', '.');
                this.sPluginName = polName + "-" + sDateTime;
            }
            else
            {
                this.sPluginName = polName;
                log.Info(string.Format("Configuration Item Name = {0}", this.sPluginName), "SetPluginName");

            }
        }

        /// <summary>
        /// Lookup is exact and case-sensitive, so "sure view" or any unknown name yields
        /// INVALID_POLICY; a null string makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static FeatureType GetPluginType(string featureTypeString)
        {
            if (featureNameTypeDictionary == null)
            {
                InitializeFeatureNameTypeDictionary();
            }

            FeatureType featureType;
            if (!featureNameTypeDictionary.TryGetValue(featureTypeString, out featureType))
            {
                featureType = FeatureType.INVALID_POLICY;
            }

            return featureType;
        }

        /// <summary>
        /// Builds "&lt;baseline&gt; - &lt;feature name&gt;" or just the feature name when the
        /// baseline is empty; an unknown type returns "" even when a baseline is given.
        /// </summary>
        public static string GetPolicyName(FeatureType featureType, string baselineName)
        {
            if (featureTypeNameDictionary == null)
            {
                InitializeFeatureTypeNameDictionary();
            }

            string typeName;
            if (!featureTypeNameDictionary.TryGetValue(featureType, out typeName))
            {
                return "";
            }

            if (baselineName.Equals(""))
            {
                return typeName;
            }
            else
            {
                return baselineName + " - " + typeName;
            }

        }

        /// <summary>
        /// Returns the live protected dictionary, not a copy, so changes made by callers are seen
        /// by the plugin.
        /// </summary>
        public virtual Dictionary<string, ProviderInfo> GetProviderInfo()
        {
            return providerInfoDictionary;
        }

        /// <summary>
        /// Stops at the first entry lacking discovery or remediation script and returns
        /// INTERNAL_ERROR; entries processed before it stay in ciPropertiesDictionary. A property
        /// name already present makes Add throw ArgumentException.
        /// </summary>
        public ReturnType AddDataToCIPropertiesDictionary(Dictionary<string, PluginComplianceData> pluginComplianceDictionary)
        {
            foreach (KeyValuePair<string, PluginComplianceData> pair in pluginComplianceDictionary)
            {
                string propertyName = pair.Key;
                PluginComplianceData pluginComplianceData = pair.Value;

                if (pluginComplianceData.discoveryContent == null || pluginComplianceData.remediationContent == null)
                {
                    return ReturnType.INTERNAL_ERROR;
                }

                // Create Script CI setting
                var scriptCISetting = new ScriptCISetting(propertyName,
                                                          CISettingType.SCRIPT,
                                                          Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String,
                                                          pluginComplianceData.discoveryContent,
                                                          pluginComplianceData.remediationContent);

                // Create CI Compliance Rule
                CIComplianceRule ciComplianceRule = new CIComplianceRule(
                                                            propertyName,
                                                            ExpressionOperator.IsEquals,
                                                            pluginComplianceData.propertyValue);

                // Create CI Property for given CI Setting
                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptCISetting,
                                                                                 ciComplianceRule);

                this.ciPropertiesDictionary.Add(propertyName, ciProperty);
            }

            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Only the "Unmanage" entry is handed to MIKPluginUnmanage, together with the calling
        /// plugin; without that key nothing changes. Its resulting settings are merged in, and a
        /// key that already exists makes Add throw.
        /// </summary>
        public virtual void AddUnmanageProperties(Dictionary<string, object> pluginPropertiesDictionary, MIKPlugin mikPlugin)
        {
            Dictionary<string, object> tempDictionary = new Dictionary<string, object>();

            if (pluginPropertiesDictionary.ContainsKey("Unmanage"))
            {
                tempDictionary.Add("Unmanage", pluginPropertiesDictionary["Unmanage"]);
            }
            else
            {
                return;
            }

            // Uses this plugin's featureType and sPluginName as they stand at the moment of the
            // call.
            MIKPluginUnmanage mikPluginUnmanage = new MIKPluginUnmanage(this.m_MIKSCCM, this.featureType, this.sPluginName);

            mikPluginUnmanage.InitializeCISettingsDictionary(tempDictionary, mikPlugin);

            // Add unmanage CI into collection
            foreach (KeyValuePair<string, object> pair in mikPluginUnmanage.ciPropertiesDictionary)
            {
                this.ciPropertiesDictionary.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The dictionary reference is passed by ref as a local parameter, so only in-place changes
        /// reach the caller's dictionary; a reassignment inside the callee would not.
        /// </summary>
        public void RemoveUnmanageProperties(Dictionary<string, object> pluginPropertiesDictionary)
        {
            MIKPluginUnmanage mikPluginUnmanage = new MIKPluginUnmanage(this.m_MIKSCCM, this.featureType, this.sPluginName);

            // Remove unmanage Properties
            mikPluginUnmanage.RemoveUnmanagePropertiesInPluginDictionary(ref pluginPropertiesDictionary);
        }

        /// <summary>
        /// The Unmanage value may be a BCUData, whose propertyValue is read, or a plain string. Any
        /// other type leaves the default "False", and a missing key also yields false.
        /// </summary>
        protected bool IsPluginUnmanaged(Dictionary<string, object> pluginPropertiesDictionary)
        {
            if (pluginPropertiesDictionary.ContainsKey("Unmanage"))
            {
                dynamic pluginPropertiesDictionaryValue = pluginPropertiesDictionary["Unmanage"];
                String isfound = MIKPlugin.isfoundFalse;

                Type type = pluginPropertiesDictionaryValue.GetType();
                // Matching is by the runtime type's short name, which lets the dynamic value be
                // read without a compile-time reference to its type.
                if (type.Name.Equals("BCUData"))
                {
                    isfound = pluginPropertiesDictionaryValue.propertyValue;
                }
                else if (type.Name.Equals("String"))
                {
                    isfound = pluginPropertiesDictionaryValue;
                }

                if (isfound.Equals(MIKPlugin.isfoundTrue))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the target dictionary if it is null but never clears it. A provider class name
        /// already stored, for example from a second call with the same providers, makes Add throw.
        /// </summary>
        public virtual void GenerateCompleteXMLString(Dictionary<string, MIKSiamXml> providerXMLObjectDictionary)
        {
            if (this.providerCompleteXMLStringDictionary == null)
            {
                this.providerCompleteXMLStringDictionary = new Dictionary<string, string>();
            }

            foreach (KeyValuePair<string, MIKSiamXml> providerObjectPair in providerXMLObjectDictionary)
            {
                string providerClassname = providerObjectPair.Key;
                // Typed as dynamic, so GetXMLString is resolved at run time on whatever object the
                // dictionary holds.
                dynamic mikSiamXmlObject = providerObjectPair.Value;
                string xmlString = FormatXMLString(mikSiamXmlObject.GetXMLString());
                
                providerCompleteXMLStringDictionary.Add(providerClassname, xmlString);
            }
        }

        /// <summary>
        /// On any result other than RESULT_SUCCESS, only the result code is logged and an empty
        /// password is returned, so callers cannot tell a failure from an empty password.
        /// </summary>
        protected string RetrieveBiosPassword()
        {
            string sBiosPassword = "";
            IXVEVO.Server.MIK.SDKCore.MIKBIOSPassword mikBiosPassword = new MIKBIOSPassword(this.m_MIKSCCM);
            MIKResult retValue = mikBiosPassword.RetrieveBiosPassword(ref sBiosPassword);
            if (retValue != MIKResult.RESULT_SUCCESS)
            {
                log.Info(string.Format("RetrieveBiosPassword retValue = {0}", retValue.ToString()), "RetrieveBiosPassword");
                sBiosPassword = "";
            }

            return sBiosPassword;
        }

        /// <summary>
        /// Key names are copied to a list first because removing entries while enumerating the Keys
        /// collection would throw InvalidOperationException.
        /// </summary>
        public virtual ReturnType PackagePluginProperties(Dictionary<string, object> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            // Remove Unmanage properties from playload.
            List<String> pKeys = new List<String>(pluginPropertiesDictionary.Keys);
            foreach (var key in pKeys)
            {
                if (addOnPluginPropertiesStoreList.ContainsKey(key))
                {
                    if (removeNonPluginProperties)
                    {
                        pluginPropertiesDictionary.Remove(key);
                    }
                }
            }

            // Unmanage removal runs whatever value removeNonPluginProperties has; the method
            // returns SUCCESS in every case.
            RemoveUnmanageProperties(pluginPropertiesDictionary);
            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Keeps only input properties that the mapper assigns to a provider with the same class
        /// name. For example, a mapper with A→P1 and B→P2 and input {A, C} gives {A} for P1. When
        /// the mapper is null, the same input instance is returned, not a copy.
        /// </summary>
        public Dictionary<string, object> GetProviderSpecificProperties(ProviderInfo providerInfo, Dictionary<string, object> pluginPropertiesDictionary)
        {
            if (propertyProviderMapperDictionary == null)
            {
                return pluginPropertiesDictionary;
            }

            Dictionary<string, object> providerPropertiesDictionary = new Dictionary<string, object>();

            foreach (KeyValuePair<string, ProviderInfo> pair in propertyProviderMapperDictionary)
            {
                string propertyName = pair.Key;
                ProviderInfo propertyProviderInfo = pair.Value;

                // Providers are matched by class name string, not by ProviderInfo reference.
                if (providerInfo.sProviderClassName.Equals(propertyProviderInfo.sProviderClassName))
                {
                    if (pluginPropertiesDictionary.ContainsKey(propertyName))
                    {
                        object value;
                        // ContainsKey was checked just above, so this lookup finds the value.
                        pluginPropertiesDictionary.TryGetValue(propertyName, out value);
                        providerPropertiesDictionary.Add(propertyName, value);
                    }
                }
            }

            return providerPropertiesDictionary;
        }
        /// <summary>
        /// Parses the XML, then writes it back into a UTF-16 memory stream with indentation and
        /// single-quoted attributes. The stream is then read back into a string.
        /// </summary>
        protected string FormatXMLString(string xmlString, bool isPowerShellString = false)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                using (MemoryStream ms = new MemoryStream())
                {
                    using (XmlTextWriter writer = new XmlTextWriter(ms, Encoding.Unicode))
                    {
                        doc.LoadXml(xmlString);
                        writer.Formatting = System.Xml.Formatting.Indented;
                        writer.QuoteChar = '\'';
                        doc.WriteContentTo(writer);

                        writer.Flush();
                        ms.Flush();
                        // The stream is rewound after flushing the writer, otherwise the reader
                        // would start at the end and return nothing.
                        ms.Position = 0;

                        using (StreamReader sReader = new StreamReader(ms))
                        {
                            string formattedXml = sReader.ReadToEnd();
                            // Double quotes inside the first node's text are swapped for single
                            // quotes throughout the output, e.g. text He said "hi" becomes He said
                            // 'hi'.
                            string innerXml = doc.FirstChild?.InnerText;

                            if (!string.IsNullOrEmpty(innerXml))
                            {
                                formattedXml = formattedXml.Replace(innerXml, innerXml.Replace("\"", "'"));
                            }

                            // When the result is meant for a PowerShell script, it passes through
                            // PSGenerator.EscapeQuotes before being returned.
                            return isPowerShellString ? (string)PSGenerator.EscapeQuotes(formattedXml) : formattedXml;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse or write failure is logged and the original string is returned
                // unchanged, so callers receive unformatted XML instead of an exception.
                IXVEVO.Server.MIK.Logger.LogService.GetInstance().Info("Failed to format XML string: " + ex.Message, "FormatXMLString");
                return xmlString;
            }
        }
    }
}
