/*
 * Turns a firmware protection policy chosen in a UI into Configuration Manager script settings.
 * The two-argument constructor sets the feature type, plugin name, script template resource names
 * and password key, and registers one WMI provider class. InitializeCISettingsDictionary relies on
 * those values. For each UI setting it maps the key to BIOS setting names, builds SIAM get and put
 * XML, and, when keys are available, builds signed rollback XML. It then generates discovery and
 * remediation PowerShell and stores a script setting with an equality rule in
 * ciPropertiesDictionary. Put XML for each provider class accumulates across settings and is
 * passed to GenerateCompleteXMLString once the loop ends.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement.Serialization;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Operations;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ValidationRules;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    /// <summary>
    /// This class represents a MIK Sure Start
    /// Policy Plugin.
    /// Following are the available Settings
    /// for SureStart Policy Plugin
    /// 1. Verify Boot Block on every boot
    /// 2. Dynamic Runtime Scanning of Boot Block
    /// 3. Lock BIOS Version
    /// 4. Sure Start BIOS Settings Protection
    /// 5.Enhanced IXVEVO Firmware Runtime Intrusion Prevention and Detection
    /// 6. Sure Start Security Event Policy
    /// 7. BIOS Data Recovery Policy 
    /// </summary>
    internal class SureStartPlugin : MIKPlugin
    {
        /// <summary>
        /// Set only by the two-argument constructor, so a default-constructed instance holds null
        /// here. It is passed to BEAMKeyManager.Instance when rollback signatures are generated.
        /// </summary>
        private MIKSCCM miksccm;

        #region [Constructor]
        /// <summary>
        /// Default Constructor for the Plugin
        /// </summary>
        public SureStartPlugin()
        {
            // Only registers provider info, so the feature type, plugin name, script templates and
            // password key stay unset.
            FillProviderInfo();
        }

        /// <summary>
        /// Constructor for Sure Start Policy Plugin.
        /// </summary>
        /// <param name="mikSCCM">object of SCCM </param>
        /// <param name="sBaselineName">name of the baseline</param>
        public SureStartPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            miksccm = mikSCCM;
            featureType = FeatureType.SURE_START_POLICY;
            SetPluginName(featureType, sBaselineName);
            this.sPluginDescription = "MIK Sure Start Policy";
            this.sProgressMessageSubString = "Sure Start Policy";
            // Resource names are built from MIKPlugin's namespace, giving
            // "<namespace>.Scripts.Templates.SureStart-Discovery.ps1", and likewise for
            // remediation.
            this.sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.SureStart-Discovery.ps1", typeof(MIKPlugin).Namespace);
            this.sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.SureStart-Remediation.ps1", typeof(MIKPlugin).Namespace);
            this.FillProviderInfo();
            // Key looked up in the properties dictionary for the BIOS password; when it is absent,
            // the baseline's stored password is used instead.
            sPasswordAttributeName = "withPassword";
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// Method used to Fill the WMI information
        /// as DICTIONARY (EACH KEY will conatin the HP_BIOS Seetting)
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                // Registers the single provider: WMI namespace, class HP_SureStartPolicy and
                // method "put". A second call on the same instance makes Dictionary.Add throw on
                // the duplicate key; that is caught and logged, so the first entry stays.
                this.providerInfoDictionary.Add("HP_SureStartPolicy", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1",
                "HP_SureStartPolicy", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// Function used to Initialize the Compliance Rules using the properties dictionary supplied as an input
        /// The propertied dictionary contains of the SECItem and the corresponding properties for the SECItem
        /// Also it adds the Dependency Relationship for the plugin based on the dependency flag.
        /// </summary>
        /// <param name="pluginPropertiesDictionary">Property Dictionary (KEY=>SECItem, VALUE=>Corresponding SECItem Properties</param>
        /// <param name="policyGUID">BIOS Policy GUID</param>
        /// <param name="policyVersion">BIOS Policy Version</param>
        /// <returns>ReturnType (SUCCESS AND FAILURE)</returns>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, string
            policyGUID = "", string policyVersion = "")
        {
            // The script generator is created on the first call and reused on later ones; a
            // positive status from its initialization returns FAILURE before any setting is
            // processed.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int status = psGenerator.InitializePSGenerator();
                if (status > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }


            // Add Feature Type as a property (Since all Plugins need Feature Types!)
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                // Added before the loop so FeatureType also becomes a setting; the loop treats it
                // as a pass-through value that is only echoed back.
                pluginPropertiesDictionary.Add("FeatureType", MIKPlugin.GetPluginName(featureType));
            }

            // Check weather the baseline is UNMANAGE BASELINE OR NOT
            bool isUnmanage = this.IsPluginUnmanaged(pluginPropertiesDictionary);
            string password = string.Empty;

            // The password is taken from the properties if the caller supplied it, otherwise from
            // the currently selected baseline configuration item.
            if (pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName))
            {
                password = pluginPropertiesDictionary[sPasswordAttributeName];
            }
            else
            {
                password = BaselineHelper.GetBaselinePassword(BaselineHelper.SelectedBaselineConfigurationItem, FeatureType.SURE_START_POLICY);
            }

            // Iterate through the Property Dictionary, Generate the CI Settings and Corresponding
            // Compliance Rules and add them to the CI Properties Dictionary.
            Dictionary<string, MIKSiamXml> providerClassSiamDictionary = new Dictionary<string, MIKSiamXml>();
            // Each entry becomes one script setting unless its key is in the ignore list; the
            // mapping to BIOS names below runs before that check.
            foreach (KeyValuePair<string, dynamic> kvp in pluginPropertiesDictionary)
            {
                SureStartSettingsProperties SureStartSettings = new SureStartSettingsProperties();
                string UISettingName = kvp.Key;
                dynamic UISettingValue = kvp.Value;
                // Maps the UI key to the BIOS setting name used when signing rollback values. Two
                // keys map to the same GPT name, and unknown keys leave biosName empty, so they
                // get no auth strings.
                switch (UISettingName)
                {
                    case "BootImagePreBootVerification":
                        SureStartSettings.biosName.Add("Verify Boot Block on every boot");
                        break;
                    case "BootImageRuntimeVerification":
                        SureStartSettings.biosName.Add("Dynamic Runtime Scanning of Boot Block");
                        break;
                    case "LockBIOSVersion":
                        SureStartSettings.biosName.Add("Lock BIOS Version");
                        break;
                    case "SureStartBIOSSettingsProtection":
                        SureStartSettings.biosName.Add("Sure Start BIOS Settings Protection");
                        break;
                    case "RuntimeFWIntrusionPreventionAndOrDetection":
                        SureStartSettings.biosName.Add("Enhanced IXVEVO Firmware Runtime Intrusion Prevention and Detection");
                        break;
                    case "SureStartSecurityEventPolicy":
                        SureStartSettings.biosName.Add("Sure Start Security Event Policy");
                        break;
                    case "SureStartRecoveryPolicy":
                        SureStartSettings.biosName.Add("BIOS Data Recovery Policy");
                        break;
                    case "PromptOnNetworkControllerConfigChange":
                        SureStartSettings.biosName.Add("Prompt on Network Controller Configuration Change");
                        break;
                    case "SaveRestoreSystemHardDrivePartitionTable":
                        SureStartSettings.biosName.Add("Save/Restore GPT of System Hard Drive");
                        break;
                    case "AuditLog":
                        SureStartSettings.biosName.Add("Gather event logs");
                        break;
                    case "SaveRestoreSystemHardDriveGPT":
                        SureStartSettings.biosName.Add("Save/Restore GPT of System Hard Drive");
                        break;
                    default:
                        break;
                }

                if (this.pluginPropertiesIgnoreList.ContainsKey(UISettingName))
                    continue;


                // Find corresponding provider.
                ProviderInfo currentProvider = null;

                // Takes the first provider and breaks at once, so with the one registered entry
                // every setting uses HP_SureStartPolicy. It also makes sure that class has a put
                // XML accumulator. An empty provider dictionary leaves currentProvider null, which
                // returns FAILURE.
                foreach (KeyValuePair<string, ProviderInfo> KVP in providerInfoDictionary)
                {
                    currentProvider = KVP.Value;

                    if (!providerClassSiamDictionary.ContainsKey(currentProvider.sProviderClassName))
                    {
                        providerClassSiamDictionary.Add(currentProvider.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }
                // Check if provider was found.
                if (currentProvider == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }
                MIKSiamXml currentClassSiamXml;
                // Always finds an entry, because the loop above added one for this class if it was
                // missing.
                providerClassSiamDictionary.TryGetValue(currentProvider.sProviderClassName, out currentClassSiamXml);

                MIKSiamXml xmlGet = new MIKSiamXml();
                // Get XML for this setting alone; it is embedded in both the discovery and the
                // remediation scripts.
                xmlGet.CreateSiamGetXml(UISettingName);
                string sGet = FormatXMLString(xmlGet.GetXMLString());


                string sPut = String.Empty;
                string rollbackXML = String.Empty;
                // "binary" is passed as the rollback data type. The empty selector is only the
                // initial dictionary value, which signature generation replaces.
                string dataType = "binary";
                string defaultInstanceSelector = "";

                string discoveryContent;
                string remediationContent;


                // For AuditLog, FeatureType, Unmanage, or when the whole plugin is unmanaged, no
                // put XML is built. Discovery echoes the requested value, so it always equals the
                // compliance rule's value. Remediation prints 0 and exits with code 0.
                if (UISettingName.Equals("AuditLog") || UISettingName.Equals("FeatureType") || UISettingName.Equals("Unmanage") || isUnmanage)
                {
                    discoveryContent = string.Format("Write-Host \"{0}\"", UISettingValue);
                    remediationContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                }
                else
                {
                    MIKSiamXml xmlPut = new MIKSiamXml();
                    MIKSiamXml rollbackPut = new MIKSiamXml();
                    // The same put is added twice: once to the class-wide accumulator used for the
                    // combined XML, and once on its own to give this setting's sPut.
                    currentClassSiamXml.CreateSiamPutXmlWithPassword(UISettingName, UISettingValue, password);
                    xmlPut.CreateSiamPutXmlWithPassword(UISettingName, UISettingValue, password);
                    sPut = FormatXMLString(xmlPut.GetXMLString());
                    // Signed rollback XML is built only when the key check succeeds; otherwise
                    // rollbackXML stays empty for the remediation script.
                    if (MIKCore.GetInstance(null).CheckForP21Keys() == MIKResult.SUCCESS)
                    {
                        BEAMKeyManager beamKeyManager = BEAMKeyManager.Instance(miksccm);
                        List<authStringProperties> authStringList = new List<authStringProperties>();
                        Dictionary<string, List<authStringProperties>> rollbackValueAndAuthStringDict = new Dictionary<string, List<authStringProperties>>();
                        foreach (string actualBIOSName in SureStartSettings.biosName)
                        {
                            authStringProperties authStringProperty = new authStringProperties();
                            
                            authStringProperty.actualBIOSName = actualBIOSName;
                            authStringProperty.actualBIOSValue = UISettingValue;
                            // The same BCUSetting object is both the key written into the
                            // dictionary and the key read back after signing, so the lookup finds
                            // the signature stored for it.
                            BCUSetting newBcuSetting = new BCUSetting(actualBIOSName, UISettingValue);
                            Dictionary<BCUSetting, string> setting = new Dictionary<BCUSetting, string>();
                            setting.Add(newBcuSetting, defaultInstanceSelector);
                            beamKeyManager.GenerateBEAMSignature(setting);
                            // GenerateBEAMSignature fills the dictionary value for the setting,
                            // and that value becomes the auth string.
                            authStringProperty.authString = setting[newBcuSetting];
                            authStringList.Add(authStringProperty);
                        }
                        // The rollback dictionary holds one entry, keyed by the UI setting name,
                        // with one auth string for each mapped BIOS name.
                        rollbackValueAndAuthStringDict.Add(UISettingName, authStringList);
                        rollbackPut.CreateSiamPutXMLWithRollBack(rollbackValueAndAuthStringDict, UISettingName, UISettingValue, dataType);
                        rollbackXML = FormatXMLString(rollbackPut.GetXMLString());
                    }

                    discoveryContent = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, currentProvider, UISettingName, UISettingValue, sGet);
                    remediationContent = this.psGenerator.GenerateBEAMPSRemediationContent(featureType, sPluginName, currentProvider, sGet, sPut, rollbackXML, UISettingName, UISettingValue);
                }
                // A null script stops the whole initialization with FAILURE; settings already
                // added to ciPropertiesDictionary in earlier iterations remain.
                if (discoveryContent == null || remediationContent == null)
                {
                    return ReturnType.FAILURE;
                }
                //Create a Script CI Setting based on the script generated. (CI Name : SECItem)
                ScriptCISetting settingBios = new ScriptCISetting(UISettingName, CISettingType.SCRIPT, DataType.String, discoveryContent, remediationContent);
                // Compliance means the discovery script's output string equals the requested UI
                // value, e.g. "Enable" must come back as "Enable".
                CIComplianceRule complianceRuleBios = new CIComplianceRule(typeof(string), UISettingName, ExpressionOperator.IsEquals, UISettingValue);
                CIProperty<ScriptCISetting> bios = new CIProperty<ScriptCISetting>(settingBios, complianceRuleBios);
                ciPropertiesDictionary.Add(UISettingName, bios);
            }
            // Builds the combined XML once, after every setting has added its put to the per-class
            // accumulators.
            GenerateCompleteXMLString(providerClassSiamDictionary);
            AddUnmanageProperties(pluginPropertiesDictionary, this);
            return ReturnType.SUCCESS;
        }
        #endregion
    }
}
