/*
 * Turns a dictionary of policy property values into configuration-item settings and stores them in
 * ciPropertiesDictionary. Each setting pairs a PowerShell discovery script and a remediation
 * script with an equality compliance rule. Both constructors register the single WMI provider
 * through FillProviderInfo; the full constructor also sets the feature type, names and embedded
 * script template resource names. InitializeCISettingsDictionary then lazily creates the
 * PSGenerator. For every non-ignored key it builds a get request and a put request nested inside a
 * managed-mode exec call, and passes them to the generator. DeviceGuardSettings only holds a
 * string-to-string map.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Rules;
using IXVEVO.Server.MIK.Common;
using System.Security.Cryptography;
using System.Resources;
using System.Management;
using Newtonsoft.Json;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    class DeviceAccessManagerPlugin : MIKPlugin
    {


        /// <summary>
        /// Registers the provider only; featureType, the plugin name and the template resource
        /// names keep whatever the base class gives them.
        /// </summary>
        public DeviceAccessManagerPlugin() {
            FillProviderInfo();
        }

        public DeviceAccessManagerPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
                                    
            featureType = FeatureType.DEVICE_ACCESS_MANAGER_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK Device Access Manager Policy";
            sProgressMessageSubString = "Device Access Manager Policy";
            // Built from MIKPlugin's namespace, so the templates must be embedded resources under
            // that namespace's Scripts.Templates folder.
            sTemplateResourceNameDiscoveryScript = String.Format("{0}.Scripts.Templates.DeviceAccessManager-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = String.Format("{0}.Scripts.Templates.DeviceAccessManager-Remediation.ps1", typeof(MIKPlugin).Namespace);
            FillProviderInfo();            
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }
           
        /// <summary>
        /// Adds one provider entry keyed "HP_DeviceAccessManager". Dictionary.Add throws on a
        /// duplicate key, so a second call on the same instance ends in the catch, which logs the
        /// error and returns.
        /// </summary>
        public override void FillProviderInfo()
        {
            try {
            providerInfoDictionary.Add("HP_DeviceAccessManager", new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "HP_DeviceAccessManager", "exec"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex, "FillProviderInfo");
            }
        }

        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID="", string policyVersion="")
        {
           
            // The generator is created once per instance. An InitializePSGenerator result above
            // zero counts as failure, but the field stays assigned, so a later call skips this
            // block.
            if (null == psGenerator)
            {
                psGenerator = new PSGenerator(this);
                if (psGenerator.InitializePSGenerator() > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.ERROR;
                }
            }
            // Makes sure FeatureType is always turned into a setting, with the plugin name as its
            // value.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", MIKPlugin.GetPluginName(featureType));
            }
            // The unmanaged flag chooses which exec method wraps every put request, and sends
            // every key down the plain-script branch below.
            bool unManageDeviceSetting = IsPluginUnmanaged(pluginPropertiesDictionary);
            string pluginEnableToggle;
            if (unManageDeviceSetting)
            {
                pluginEnableToggle = "@exit-managed-mode";
            }
            else
            {
                pluginEnableToggle = "@enter-managed-mode";
            }
            Dictionary<string, MIKSiamXml> providerClassSiamXmlDictionary = new Dictionary<string, MIKSiamXml>();
            
            
         
            foreach (KeyValuePair<string, object> pluginPropertiesDictionaryKeyValue in pluginPropertiesDictionary)
            {
                string strPolicyKeyName = pluginPropertiesDictionaryKeyValue.Key;
                dynamic policyValue = pluginPropertiesDictionaryKeyValue.Value;

                
               
                
                if (pluginPropertiesIgnoreList.ContainsKey(strPolicyKeyName))
                {
                    continue;
                }
                ProviderInfo provideInfo = null;
                
                // Only the first provider entry is used, because the loop breaks after one pass.
                // If the provider dictionary is empty, provideInfo stays null and the method
                // returns ERROR.
                foreach (KeyValuePair<string, ProviderInfo> providerInfoKeyValue in providerInfoDictionary)
                {
                    provideInfo = providerInfoKeyValue.Value;
                    if (!providerClassSiamXmlDictionary.ContainsKey(provideInfo.sProviderClassName))
                    {
                        providerClassSiamXmlDictionary.Add(provideInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }
                if (null == provideInfo)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.ERROR;
                }
                // The set request nests the put as an "@put" parameter of the toggle exec. For
                // example, when managed it is an "@enter-managed-mode" exec carrying a put of this
                // key with type "int".
                MIKSiamXml enabledToggleSiamXml = new MIKSiamXml();
                enabledToggleSiamXml.CreateSiamExecXml(pluginEnableToggle);
                MIKSiamXml getSiamXml = new MIKSiamXml();
                getSiamXml.CreateSiamGetXml(strPolicyKeyName);
                string strGetSiamXml = FormatXMLString(getSiamXml.GetXMLString(), false);
                MIKSiamXml policySiamXml = new MIKSiamXml();
                policySiamXml.CreateSiamPutXml(strPolicyKeyName, policyValue, "int");
                enabledToggleSiamXml.CreateSiamExecXmlMethodParameter("@put", FormatXMLString(policySiamXml.GetXMLString(), false));
                string strSetSiamXml = FormatXMLString(enabledToggleSiamXml.GetXMLString(), false);
                
                string scriptDiscoveryContent;
                string scriptRemediationContent;
                // Special script when  (1)Changing the feature value "FeatureType" (2)Policy moves to unmanage mode
                 
                if((strPolicyKeyName.Equals("FeatureType") || strPolicyKeyName.Equals("Unmanage")) | unManageDeviceSetting ){
                  
                    scriptDiscoveryContent = string.Format("Write-Host \"{0}\"", policyValue);
                    scriptRemediationContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else{                  
                scriptDiscoveryContent = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, provideInfo, strPolicyKeyName, policyValue, strGetSiamXml);
                scriptRemediationContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, provideInfo, strGetSiamXml, strSetSiamXml, strPolicyKeyName, policyValue);
                }
                // A null script aborts the whole method. Settings already added for earlier keys
                // stay in ciPropertiesDictionary.
                if (null == scriptDiscoveryContent || null == scriptRemediationContent)
                {
                    return ReturnType.ERROR;
                }
                ScriptCISetting discoveryScriptCISetting = new ScriptCISetting(strPolicyKeyName, CISettingType.SCRIPT, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, scriptDiscoveryContent, scriptRemediationContent);
                // Compliance compares the discovery output, typed as String, against policyValue
                // with IsEquals.
                CIComplianceRule ciComplianceRule = new CIComplianceRule(typeof(CIComplianceRule), strPolicyKeyName, ExpressionOperator.IsEquals, policyValue);
                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(discoveryScriptCISetting, ciComplianceRule);
                ciPropertiesDictionary.Add(strPolicyKeyName, ciProperty);
            }

            return ReturnType.SUCCESS;
        }

      
        
    }

               
    /// <summary>
    /// Holds a single ProviderNameValue map, which starts empty for each instance.
    /// </summary>
    class DeviceGuardSettings
    {
        
        /*This dictionary should contain the value property and provider name property */
        public Dictionary<string, string>  ProviderNameValue   = new Dictionary<string, string>();

        public DeviceGuardSettings()
        {
        }
    }
}
