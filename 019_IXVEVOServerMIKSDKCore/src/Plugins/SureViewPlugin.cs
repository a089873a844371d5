/*
 * Turns a dictionary of requested Sure View properties into script-based configuration item
 * settings, each paired with an equality compliance rule. The constructor sets the feature type,
 * the discovery and remediation template resource names and the password key, then registers one
 * provider entry. InitializeCISettingsDictionary needs that entry: it creates the PSGenerator if
 * none exists, reads the password and then loops over the properties. For each property that is
 * not ignored, it writes either trivial echo scripts or generated PowerShell prefixed with event
 * logging. The generated scripts use get XML, password put XML and rollback XML that carries a
 * signed auth string from AuthKeyGeneration.
 */
using System;
using System.Collections.Generic;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using System.Diagnostics;
using IXVEVO.Server.MIK.Common;


namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    internal class SureViewPlugin : MIKPlugin
    {
        /// <summary>
        /// Read only by AuthKeyGeneration to get the BEAMKeyManager instance; it stays unset when
        /// the parameterless constructor is used.
        /// </summary>
        private MIKSCCM _mikSccm;
        /// <summary>
        /// Only registers the provider entry; feature type, script names, password key and _mikSccm
        /// are left unset.
        /// </summary>
        public SureViewPlugin()
        {
            FillProviderInfo();
        }

        public SureViewPlugin(MIKSCCM mikSCCM, String sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            _mikSccm = mikSCCM;       
            featureType = FeatureType.SURE_VIEW_POLICY;

            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "MIK Sure View Policy";
            sProgressMessageSubString = "Sure View Policy";
            
             sTemplateResourceNameDiscoveryScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates.SureView-Discovery.ps1";
            sTemplateResourceNameRemediationScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates.SureView-Remediation.ps1";

            FillProviderInfo();

            sPasswordAttributeName = "withPassword";

            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }
    
        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws on a key that is already present, so a second call on the
                // same instance is caught and logged, and the first entry is kept.
                providerInfoDictionary.Add("HP_SureView", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "HP_SureView", "put"));
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
            }
        }


        /// <summary>
        /// Returns fail when the generator cannot be initialized, the password is missing, no
        /// provider is registered or a script comes back null; any properties already added to
        /// ciPropertiesDictionary stay there.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {

            string authKey;
            // Create the PSGenerator if not already created.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);

                // Initialize the instance. Required before using the generate methods
                Int32 iRet = psGenerator.InitializePSGenerator();
                // Only a positive result counts as failure; zero or a negative value lets
                // generation go on.
                if (iRet > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.fail;
                }
            }

            // Check if the feature is available
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                // Adding the plugin name here gives FeatureType its own CI setting, and its
                // discovery script simply echoes that name.
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }

            // When true, every property, including managed ones, gets the trivial echo and exit-0
            // scripts.
            bool bUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);

            // The password is required up front because each managed property's put XML embeds it;
            // the cast throws if the stored value is not a string.
            if (pluginPropertiesDictionary.ContainsKey(this.sPasswordAttributeName))
            {
                authKey = (string)pluginPropertiesDictionary[this.sPasswordAttributeName];
            }
            else
            {
                log.Error("BIOS Password missing from plugin dictionary");
                return ReturnType.fail;
            }

            Dictionary<string, MIKSiamXml> MIKSiamXmlDictionary = new Dictionary<string, MIKSiamXml>();
            foreach (KeyValuePair<string, object> singlePluginProperty in pluginPropertiesDictionary)
            {
                string propertyName = singlePluginProperty.Key;
                dynamic propertyValue = singlePluginProperty.Value;

                if (pluginPropertiesIgnoreList.ContainsKey(propertyName))
                {
                    continue;
                }                

                ProviderInfo providerInfo = null;

                // Takes the first provider entry enumerated and breaks, so each property uses the
                // same provider and the same per-class XML accumulator.
                foreach (KeyValuePair<string, ProviderInfo> pairs in providerInfoDictionary)
                {
                    providerInfo = pairs.Value;

                    if (!MIKSiamXmlDictionary.ContainsKey(providerInfo.sProviderClassName))
                    {
                        MIKSiamXmlDictionary.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }

                    break;
                }

                // Only reached when providerInfoDictionary is empty.
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.fail;
                }

                // This shared per-class object collects a put-with-password entry for every
                // managed property and is handed to GenerateCompleteXMLString after the loop.
                MIKSiamXmlDictionary.TryGetValue(providerInfo.sProviderClassName, out MIKSiamXml mikSiamXmlGet);

                MIKSiamXml mikSiamXmlPut = new MIKSiamXml();
                // Builds a get request for the single property; discovery reads with it and
                // remediation reuses it.
                mikSiamXmlPut.CreateSiamGetXml(propertyName);

                string sGetMIKSiamXml = FormatXMLString(mikSiamXmlPut.GetXMLString(), false);
                string sDiscoveryScript,sRemediationScript;

                // The trivial discovery script prints the requested value, so the IsEquals rule is
                // met at once, and remediation just reports 0 and exits.
                if (propertyName.Equals("FeatureType") || propertyName.Equals("Unmanage") || bUnmanaged)
                {
                    sDiscoveryScript = String.Format("Write-Host \"{0}\"", propertyValue);
                    sRemediationScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else
                {
                    MIKSiamXml mikSiamXmlPutWithPassword = new MIKSiamXml();
                    MIKSiamXml mikSiamXmlRollBack = new MIKSiamXml();

                    mikSiamXmlPutWithPassword.CreateSiamPutXmlWithPassword(propertyName, propertyValue, authKey);
                    mikSiamXmlGet.CreateSiamPutXmlWithPassword(propertyName, propertyValue, authKey);
                    string sPutMIKSiamXml = FormatXMLString(mikSiamXmlPutWithPassword.GetXMLString(), false);

                    Dictionary<string, List<authStringProperties>> propertyAuthString = new Dictionary<string, List<authStringProperties>>();
                    // For example, a value of "on" becomes the BIOS value "Enable" inside the
                    // rollback auth string.
                    AuthKeyGeneration(propertyName,propertyValue.ToString(),propertyAuthString);

                    mikSiamXmlRollBack.CreateSiamPutXMLWithRollBack(propertyAuthString, propertyName, propertyValue, "string");
                    string sPutMIKSiamXmlR = FormatXMLString(mikSiamXmlRollBack.GetXMLString(), true);

                    // ------- Event Logging for Sure View -----------------------

                    string sEventLoggingContent = Resource.GetEmbeddedResourceStreamData("IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1");
                    // Debug.Assert fires only in debug builds; in release an empty resource just
                    // adds nothing in front of the generated scripts.
                    Debug.Assert(!String.IsNullOrEmpty(sEventLoggingContent), "Unable to retrieve embedded resource discovery script IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1");
                    sDiscoveryScript = sEventLoggingContent +
                    psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, propertyName, propertyValue, sGetMIKSiamXml);

                    sRemediationScript = sEventLoggingContent +
                    psGenerator.GenerateBEAMPSRemediationContent(featureType, sPluginName, providerInfo, sGetMIKSiamXml, sPutMIKSiamXml, sPutMIKSiamXmlR, propertyName, propertyValue);
                    // ------ Event Logging for Sure View -------------------------
                }

                // The generator can return null, which aborts the whole initialization.
                if ((sDiscoveryScript == null) || (sRemediationScript == null))
                {
                    return ReturnType.fail;
                }

                // Create Compliance Rule
                ScriptCISetting scriptCISetting = new ScriptCISetting(propertyName, CISettingType.SCRIPT, DataType.String, sDiscoveryScript, sRemediationScript);
                // The setting is compliant when the discovery output equals the requested value.
                CIComplianceRule ciCompRule = new CIComplianceRule(propertyName, ExpressionOperator.IsEquals, propertyValue);

                // Set the compliance rule
                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptCISetting, ciCompRule);
                // Add throws if the same property name is already in ciPropertiesDictionary, for
                // example when this method runs twice on one instance.
                ciPropertiesDictionary.Add(propertyName, ciProperty);
            }            

            // Runs once after the loop so the accumulated per-class XML covers all managed
            // properties.
            GenerateCompleteXMLString(MIKSiamXmlDictionary);
            AddUnmanageProperties(pluginPropertiesDictionary, this);

            return ReturnType.success;

        }

        /// <summary>
        /// Produces one signed entry for a fixed BIOS setting name and stores it under propertyName
        /// in the caller's dictionary.
        /// </summary>
        private void AuthKeyGeneration(string propertyName, string propertyValue, Dictionary<string, List<authStringProperties>> propertyAuthString)
        {
            BEAMKeyManager beamKeyManager = BEAMKeyManager.Instance(_mikSccm);
            List<authStringProperties> authString = new List<authStringProperties>();
            authStringProperties stringProperites = new authStringProperties();
            string actualBIOSName = "Force enable IXVEVO Sure View";
            // The comparison ignores case: "on" or "On" gives "Enable", and any other value,
            // including "OFF" or an empty string, gives "Disable".
            string actualBIOSValue = propertyValue.ToUpper()== "ON" ? "Enable" : "Disable";
            stringProperites.actualBIOSName = actualBIOSName;
            stringProperites.actualBIOSValue = actualBIOSValue;

            BCUSetting bcuSetting = new BCUSetting(actualBIOSName, actualBIOSValue);
            // The value starts as the entry's current authString, and the signing call below is
            // expected to replace it under the same key.
            Dictionary<BCUSetting, string> keyValuePairs = new Dictionary<BCUSetting, string>
                    {
                            {bcuSetting,stringProperites.authString}
                    };

            beamKeyManager.GenerateBEAMSignature(keyValuePairs);
            // Reads back whatever GenerateBEAMSignature left under bcuSetting; this works because
            // the same key object is used for the lookup.
            stringProperites.authString = keyValuePairs[bcuSetting];
            authString.Add(stringProperites);
            // The caller passes a fresh dictionary for each property, so this Add always inserts a
            // single entry.
            propertyAuthString.Add(propertyName, authString);
        }
    }
}
