/*
 * Builds the desired-configuration settings for the collaboration keyboard policy by turning each
 * plugin property into a PowerShell-scripted setting with an equality compliance rule. The
 * constructor sets the feature type, the script template resources and the provider record. It
 * also fills the provider table that InitializeCISettingsDictionary then reads. That method lazily
 * creates a PSGenerator and produces discovery and remediation script text per property, storing
 * each setting in ciPropertiesDictionary. Meanwhile it collects put XML per provider class and, at
 * the end, passes it to GenerateCompleteXMLString before adding the unmanage properties.
 */
using System;

using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    class ConferencingKeyboardPlugin : MIKPlugin
    {
        /// <summary>
        /// Only registers the provider, leaving feature type, names and script templates unset.
        /// </summary>
        public ConferencingKeyboardPlugin()
        {
            FillProviderInfo();
        }
        public ConferencingKeyboardPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.CONFERENCING_KEYBOARD_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK Collaboration Keyboard Policy";

            sProgressMessageSubString = "Collaboration Keyboard Policy";

            // Both template names are resolved under the namespace of MIKPlugin, not of this
            // class.
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.ConferencingKeyboard-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.ConferencingKeyboard-Remediation.ps1", typeof(MIKPlugin).Namespace);

            FillProviderInfo();

            // Names the attribute that carries a password for this feature.
            sPasswordAttributeName = "withPassword";

            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws on an existing key, so a second call for the same instance
                // is caught and logged rather than replacing the entry.
                providerInfoDictionary.Add("SW_HPCKProvider", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_HPCKProvider", "put"));
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
            }
        }

        /// <summary>
        /// Returns FAILURE if the generator cannot start, the provider table is empty or a script
        /// comes back null; in that last case, settings for earlier keys stay in
        /// ciPropertiesDictionary.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(System.Collections.Generic.Dictionary<string, dynamic> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                // A positive return code means initialization failed.
                int ret = psGenerator.InitializePSGenerator();
                if (ret > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // Added before the loop starts, because changing the dictionary while enumerating it
            // would throw.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }

            bool isPluginUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);

            System.Collections.Generic.Dictionary<string, MIKSiamXml> providerXmlDictionary = new System.Collections.Generic.Dictionary<string, MIKSiamXml>();

            foreach (System.Collections.Generic.KeyValuePair<string, dynamic> pair in pluginPropertiesDictionary)
            {
                string key = pair.Key;
                dynamic value = pair.Value;

                //Skip this property since this is handled separately by script
                if (pluginPropertiesIgnoreList.ContainsKey(key))
                {
                    continue;
                }

                ProviderInfo providerInfo = null;
                // Only the first provider is used, because the loop breaks after one pass; with
                // the single provider from FillProviderInfo, every key maps to SW_HPCKProvider.
                foreach (System.Collections.Generic.KeyValuePair<string, ProviderInfo> providerInfoPair in providerInfoDictionary)
                {
                    providerInfo = providerInfoPair.Value;

                    //Create the SIAM Providers
                    if (!providerXmlDictionary.ContainsKey(providerInfo.sProviderClassName))
                    {
                        providerXmlDictionary.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }

                // Stays null only when providerInfoDictionary has no entries.
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }

                MIKSiamXml siamXml;
                providerXmlDictionary.TryGetValue(providerInfo.sProviderClassName, out siamXml);

                MIKSiamXml psGetSiamXml = new MIKSiamXml();

                psGetSiamXml.CreateSiamGetXml(key);
                string psGetXmlInput = FormatXMLString(psGetSiamXml.GetXMLString(), false);

                string remediationScriptContent, settingData;
                // For these keys, or when the whole plugin is unmanaged, discovery just prints the
                // desired value and remediation does nothing. For example, FeatureType with value
                // "X" gives discovery output X, which the equality rule below accepts.
                if (key.Equals("FeatureType") || key.Equals("Unmanage") || isPluginUnmanaged)
                {
                    settingData = System.String.Format("Write-Host \"{0}\"", value);
                    remediationScriptContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else
                { 
                    MIKSiamXml psPutSiamXml = new MIKSiamXml();
                    psPutSiamXml.CreateSiamPutXml(key, value);

                    // Also accumulates the put into the provider-level XML that feeds
                    // GenerateCompleteXMLString.
                    siamXml.CreateSiamPutXml(key, value);
                    string psPutXmlInput = FormatXMLString(psPutSiamXml.GetXMLString(), false);

                    settingData = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, key, value, psGetXmlInput);
                    remediationScriptContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, psGetXmlInput, psPutXmlInput, key, value);
                }

                if ((settingData == null) || (remediationScriptContent == null))
                {
                    return ReturnType.FAILURE;
                }

                ScriptCISetting ciSetting = new ScriptCISetting(key, CISettingType.SCRIPT, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, settingData, remediationScriptContent);
                // A device is compliant when the discovery output equals the configured value,
                // compared as a string.
                CIComplianceRule complianceRule = new CIComplianceRule(typeof(string), key, ExpressionOperator.IsEquals, value);
                CIProperty<ScriptCISetting> ciProp = new CIProperty<ScriptCISetting>(ciSetting, complianceRule);
                ciPropertiesDictionary.Add(key, ciProp);
            }

            // Runs only after every property succeeded, so no provider XML is produced on early
            // failure.
            GenerateCompleteXMLString(providerXmlDictionary);
            AddUnmanageProperties(pluginPropertiesDictionary, this);
            return ReturnType.SUCCESS;
        }
    }
}
