/*
 * Builds configuration-item settings for a velocity policy plugin. Each plugin property becomes a
 * script setting with generated PowerShell discovery and remediation scripts. Each setting is
 * paired with a compliance rule requiring the discovered value to equal the requested one. The
 * full constructor sets the feature type, names and embedded script template paths, then registers
 * the provider. InitializeCISettingsDictionary then fills the inherited ciPropertiesDictionary and
 * builds a combined put document per provider class for GenerateCompleteXMLString.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Resources;

using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Rules;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Settings;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.SDKCore.Plugins;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    class VelocityPlugin: MIKPlugin
    {
        /// <summary>
        /// Only registers the provider; feature type, plugin name and template paths keep their
        /// base values.
        /// </summary>
        public VelocityPlugin() : base()
        {
            FillProviderInfo();
        }

        public VelocityPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.VELOCITY_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK Velocity Policy";
            sProgressMessageSubString = "Velocity Policy";
            // Both templates are embedded resource names built from the MIKPlugin namespace.
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.Velocity-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.Velocity-Remediation.ps1", typeof(MIKPlugin).Namespace);
            FillProviderInfo();
            this.sPasswordAttributeName = "withPassword";
            this.addOnPluginPropertiesStoreList.Add("FeatureType", 1); 
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws on a duplicate key, so a repeated call is caught and
                // logged and the first entry stays.
                providerInfoDictionary.Add("VelocityManagedConfiguration", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "VelocityManagedConfiguration", "put"));
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
            }
        }

        /// <summary>
        /// Initializes the CI settings dictionary.
        /// </summary>
        /// <param name="pluginPropertiesDictionary">The plugin properties dictionary.</param>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // Initializing PSGenerator
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                // A positive return value means initialization failed, and the method stops before
                // touching any setting.
                int retVal = psGenerator.InitializePSGenerator();
                if (retVal > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE; ;
                }
            }
            // Adding the FeatureType Plugin Property
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                // FeatureType is added before the loop, so it becomes a setting of its own.
                pluginPropertiesDictionary.Add("FeatureType", MIKPlugin.GetPluginName(featureType));
            }
            // Check for unmanage flag
            bool isUnmanaged = this.IsPluginUnmanaged(pluginPropertiesDictionary);
            Dictionary<string, MIKSiamXml> providerMIKSiamXmlDictionary = new Dictionary<string, MIKSiamXml>();
            // The ignore list is checked first, so ignored keys never reach the provider lookup or
            // the accumulated put document.
            foreach (KeyValuePair<string, dynamic> kvp in pluginPropertiesDictionary)
            {
                string sKey = kvp.Key;
                dynamic oValue = kvp.Value;
                if (pluginPropertiesIgnoreList.ContainsKey(sKey))
                {
                    continue;
                }
                ProviderInfo providerInfo = null;
                // Getting ProviderInfo
                foreach (KeyValuePair<string, ProviderInfo> entry in providerInfoDictionary)
                {
                    providerInfo = entry.Value;
                    if (!providerMIKSiamXmlDictionary.ContainsKey(providerInfo.sProviderClassName))
                    {
                        providerMIKSiamXmlDictionary.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }
                providerMIKSiamXmlDictionary.TryGetValue(providerInfo.sProviderClassName, out MIKSiamXml localMIKSiamXml);
                MIKSiamXml mikSiamGetXmlObject = new MIKSiamXml();
                // The get request for this key is shared by both generated scripts.
                mikSiamGetXmlObject.CreateSiamGetXml(sKey);
                string sGetContext = FormatXMLString(mikSiamGetXmlObject.GetXMLString());
                string sDiscoveryScript, sRemediationScript;
                // For these keys, and for every key when the plugin is unmanaged, discovery just
                // prints the value and remediation outputs 0 and exits 0. The rule below compares
                // against that same value, so a FeatureType of "X" prints "X" and is compliant
                // without querying the provider.
                if ((sKey.Equals("FeatureType") || sKey.Equals("Unmanage")) || isUnmanaged)
                {
                    sDiscoveryScript = string.Format("Write-Host \"{0}\"", oValue);
                    sRemediationScript = "Write-Output \"0\"" + Environment.NewLine + "[System.Environment]::Exit(0)";
                }
                else
                {
                    // A separate put object gives this setting its own context, while
                    // localMIKSiamXml collects every managed key for the provider's combined
                    // document.
                    MIKSiamXml mikSiamPutXmlObject = new MIKSiamXml();
                    mikSiamPutXmlObject.CreateSiamPutXml(sKey, oValue);
                    localMIKSiamXml.CreateSiamPutXml(sKey, oValue);
                    string sPutContext = FormatXMLString(mikSiamPutXmlObject.GetXMLString());
                    sDiscoveryScript = psGenerator.GeneratePSDiscoveryContent(featureType, this.sPluginName, providerInfo, sKey, oValue, sGetContext);
                    sRemediationScript = psGenerator.GeneratePSRemediationContent(featureType, this.sPluginName, providerInfo, sGetContext, sPutContext, sKey, oValue);
                }
                // Returning here leaves the settings already added to ciPropertiesDictionary in
                // place.
                if (sDiscoveryScript == null || sRemediationScript == null)
                {
                    return ReturnType.FAILURE;
                }
                ScriptCISetting scriptCISetting = new ScriptCISetting(sKey, CISettingType.SCRIPT, DataType.String, sDiscoveryScript, sRemediationScript);
                CIComplianceRule ciComplianceRule = new CIComplianceRule(typeof(CIComplianceRule), sKey, ExpressionOperator.IsEquals, oValue);
                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptCISetting, ciComplianceRule);
                // Add throws if sKey is already present, so each key may appear only once across
                // calls.
                ciPropertiesDictionary.Add(sKey, ciProperty);


            }
            // Keys that took the echo branch contribute nothing to these per-provider documents.
            GenerateCompleteXMLString(providerMIKSiamXmlDictionary);
            // Runs after the loop, so the unmanage properties are added on top of the settings
            // built above.
            this.AddUnmanageProperties(pluginPropertiesDictionary, this);
            return ReturnType.SUCCESS;
        }

    }
}
