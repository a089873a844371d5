/*
 * Builds one configuration-item setting per audio policy property. Each setting holds a PowerShell
 * discovery script, a remediation script and an equality compliance rule, and is stored in
 * ciPropertiesDictionary. The constructor sets the feature type, plugin name, script template
 * resource names and the single SW_ManagedAudio provider. InitializeCISettingsDictionary creates
 * the script generator on first use and then walks the supplied properties. It also gathers put
 * XML for every ordinary property into one document per provider class, which is combined after
 * the loop before the unmanage properties are appended.
 */
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    internal class AudioPlugin : MIKPlugin
    {
        #region Constructor
        /// <summary>
        /// Only the provider is registered here; no feature type, name or script templates are set.
        /// </summary>
        public AudioPlugin() : base()
        {
            FillProviderInfo();
        }

        public AudioPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.AUDIO_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK Audio Policy";
            sProgressMessageSubString = "Audio Policy";
            sTemplateResourceNameDiscoveryScript = String.Format("{0}.Scripts.Templates.Audio-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = String.Format("{0}.Scripts.Templates.Audio-Remediation.ps1", typeof(MIKPlugin).Namespace);
            FillProviderInfo();

            sPasswordAttributeName = "withPassword";

            //Specific to this Plugin
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }
        #endregion

        #region Helper Methods
        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws if the key already exists, so a second call logs the
                // exception and keeps the first entry.
                providerInfoDictionary.Add("SW_ManagedAudio", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_ManagedAudio", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }
        #endregion

        #region Initialize DCM CI Setting Dictionary

        //Audio does not use password
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is built once per plugin instance. A return value above zero aborts
            // the method before any property is turned into a setting.
            if (null == psGenerator)
            {
                psGenerator = new PSGenerator(this);
                int retValue = psGenerator.InitializePSGenerator();
                if (retValue > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.MIK_ERROR;
                }
            }

            // Adding the entry to the caller's dictionary makes FeatureType produce its own
            // setting in the loop below.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }

            //if Unmanaged == 1, Remove All Features
            bool IsUnmanagedPolicy = IsPluginUnmanaged(pluginPropertiesDictionary);

            //Initialize the XML elements
            Dictionary<string, MIKSiamXml> providerXMLDict = new Dictionary<string, MIKSiamXml>(); //supports more than one featuretype

            foreach (KeyValuePair<string, object> featureKeyValue in pluginPropertiesDictionary)
            {
                string attributeName = featureKeyValue.Key;
                dynamic attributeValue = featureKeyValue.Value;

                if (pluginPropertiesIgnoreList.ContainsKey(attributeName)) //ignore feature types
                    continue;

                ProviderInfo pInfo = null;

                // The loop stops after the first provider entry, so every attribute is tied to the
                // same provider class. With this plugin that is always SW_ManagedAudio. If no
                // provider was registered, pInfo stays null and the method fails.
                foreach (KeyValuePair<string, ProviderInfo> pInfoKeyValue in providerInfoDictionary)
                {
                    pInfo = pInfoKeyValue.Value;
                    if (!providerXMLDict.ContainsKey(pInfo.sProviderClassName))
                        providerXMLDict.Add(pInfo.sProviderClassName, new MIKSiamXml());
                    break;
                }

                if (pInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.MIK_ERROR;
                }

                MIKSiamXml siamXml;
                // The key was ensured just above, so siamXml is always found.
                providerXMLDict.TryGetValue(pInfo.sProviderClassName, out siamXml);

                //GetXML Data
                MIKSiamXml siamXMLGet = new MIKSiamXml();
                siamXMLGet.CreateSiamGetXml(attributeName);
                string getXMLString = FormatXMLString(siamXMLGet.GetXMLString(), false);

                string remediationString;
                string newDiscoveryString;

                // For these attributes, and for every attribute of an unmanaged policy, discovery
                // prints the expected value itself and remediation exits with 0. No put XML is
                // added to the provider document for them.
                if (attributeName.Equals("FeatureType") || attributeName.Equals("Unmanage") || IsUnmanagedPolicy)
                {
                    newDiscoveryString = string.Format("Write-Host \"{0}\"", attributeValue);
                    remediationString = $"Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else if (attributeName.Equals("RestoreDefaults"))
                {
                    newDiscoveryString = string.Format("Write-Host \"{0}\"", attributeValue);
                    remediationString = $"Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else
                {
                    //Put XML Data
                    MIKSiamXml siamXMLPutForRemediation = new MIKSiamXml();
                    // Two put documents are made: this one holds just this attribute for the
                    // remediation script. The shared siamXml accumulates every such attribute for
                    // the combined XML built after the loop.
                    siamXMLPutForRemediation.CreateSiamPutXml(attributeName, attributeValue);

                    //Add Data to the existing XML
                    siamXml.CreateSiamPutXml(attributeName, attributeValue);

                    string setXMLString = FormatXMLString(siamXMLPutForRemediation.GetXMLString(), false);

                    //New Script
                    newDiscoveryString = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, pInfo, attributeName, attributeValue, getXMLString);
                    remediationString = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, pInfo, getXMLString, setXMLString, attributeName, attributeValue);
                }

                // A null script ends the whole method with an error, and settings added for
                // earlier attributes stay in ciPropertiesDictionary.
                if (null == newDiscoveryString || null == remediationString)
                {
                    return ReturnType.MIK_ERROR;
                }

                //Create a new CI Setting
                ScriptCISetting ciSetting = new ScriptCISetting(attributeName, CISettingType.SCRIPT, DataType.String, newDiscoveryString, remediationString);
                // The rule expects the discovery output to equal the requested value. For example,
                // with attributeValue 1 the setting complies only when discovery reports 1.
                CIComplianceRule ciRule = new CIComplianceRule(attributeName, ExpressionOperator.IsEquals, attributeValue);
                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(ciSetting, ciRule);

                // Dictionary.Add throws on a repeated attribute name, for example when this method
                // runs twice on the same instance.
                ciPropertiesDictionary.Add(attributeName, ciProperty);
            }

            // Runs once, after every attribute has added its put XML.
            GenerateCompleteXMLString(providerXMLDict);

            //Add the Others Properties like the generic settings
            AddUnmanageProperties(pluginPropertiesDictionary, this);

            return ReturnType.SUCCESS;
        }
        #endregion
    }
}
