/*
 * Turns requested Device Guard properties into script-based configuration-item settings for a
 * single HP_DeviceGuardPolicy WMI provider. The constructor sets the feature type, script template
 * resource names and password attribute name, then registers the provider.
 * InitializeCISettingsDictionary walks each requested property. For ActivateDeviceGuard, Vtx and
 * HyperV it builds SIAM get and put XML and, when signing keys are present, signed rollback XML;
 * PSGenerator turns these into discovery and remediation PowerShell. It then adds a script setting
 * with an equality compliance rule to ciPropertiesDictionary, and finally combines the put XML
 * gathered in dictOfSiamXml and adds unmanage properties.
 */
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Newtonsoft.Json.Linq;
using Mapster;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.SystemsManagementServer.DesiredConfigurationManagement;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    internal class DeviceGuardPlugin : MIKPlugin
    {
        /// <summary>
        /// Kept only so BEAMKeyManager.Instance can be given the same MIKSCCM when rollback
        /// signatures are generated.
        /// </summary>
        MIKSCCM miksccm;
        /// <summary>
        /// Leaves featureType, names and templates at their defaults and only registers the
        /// provider entry.
        /// </summary>
        public DeviceGuardPlugin() : base()
        {
            FillProviderInfo();
        }
        public DeviceGuardPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            this.miksccm = mikSCCM;
            featureType = FeatureType.DEVICE_GUARD_POLICY;           
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK Device Guard Policy";
            sProgressMessageSubString = "Device Guard Policy";
            // Template names are built from MIKPlugin's namespace, so the scripts must be embedded
            // resources under that namespace.
            sTemplateResourceNameDiscoveryScript = String.Format("{0}.Scripts.Templates.DeviceGuard-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = String.Format("{0}.Scripts.Templates.DeviceGuard-Remediation.ps1", typeof(MIKPlugin).Namespace);
            FillProviderInfo();
            sPasswordAttributeName = "withPassword";
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws on a duplicate key, so a second call on the same instance
                // ends in the catch below and is only logged.
                providerInfoDictionary.Add("HP_DeviceGuardPolicy", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "HP_DeviceGuardPolicy", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }

        }

        /// <summary>
        /// Returns ERROR if PSGenerator cannot start, no provider is registered, or script
        /// generation yields null; otherwise every handled property ends up in
        /// ciPropertiesDictionary.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created once per plugin and reused; a positive
            // InitializePSGenerator result counts as failure.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int iReturn = psGenerator.InitializePSGenerator();
                if (iReturn > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.ERROR;
                }
            }
            // Adding FeatureType here makes the loop below emit a bookkeeping setting for it
            // through the Write-Host branch.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", MIKPlugin.GetPluginName(featureType));
            }
            bool unmanage = IsPluginUnmanaged(pluginPropertiesDictionary);
            string password = "";
            // An explicit password property wins; otherwise the password stored on the selected
            // baseline for this feature type is used.
            if (pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName))
            {
                password = pluginPropertiesDictionary[sPasswordAttributeName];
            }
            else
            {
                password = BaselineHelper.GetBaselinePassword(BaselineHelper.SelectedBaselineConfigurationItem, FeatureType.DEVICE_GUARD_POLICY);
            }
  
            // Keyed by provider class name, this collects put XML from every handled property and
            // is handed to GenerateCompleteXMLString at the end.
            Dictionary<string, MIKSiamXml> dictOfSiamXml = new Dictionary<string, MIKSiamXml>();
            foreach (KeyValuePair<string, object> kvp in pluginPropertiesDictionary)
            {
                // Created fresh for each property, and only ActivateDeviceGuard fills it, so for
                // Vtx or HyperV the signing loop below adds nothing here.
                DeviceGuardSettings deviceGuardSettings = new DeviceGuardSettings();
                var name = kvp.Key;
                dynamic requestedSettingValue = kvp.Value;
                switch (name)
                {
                    case "ActivateDeviceGuard":
                        deviceGuardSettings.ProviderNameValue.Add("SVM CPU Virtualization", "Enable");
                        deviceGuardSettings.ProviderNameValue.Add("Virtualization Technology (AMD-V)", "Enable");
                        deviceGuardSettings.ProviderNameValue.Add("Virtualization Technology (VTx)", "Enable");
                        deviceGuardSettings.ProviderNameValue.Add("Virtualization Technology for Directed I/O (VTd)", "Enable");
                        deviceGuardSettings.ProviderNameValue.Add("Virtualization Technology for Directed I/ O(VTd)", "Enable");
                        deviceGuardSettings.ProviderNameValue.Add("TPM Device", "Available");
                        deviceGuardSettings.ProviderNameValue.Add("TPM State", "Enable");
                        deviceGuardSettings.ProviderNameValue.Add("USB Storage Boot", "Disable");
                        deviceGuardSettings.ProviderNameValue.Add("USB device boot", "Disable");
                        deviceGuardSettings.ProviderNameValue.Add("Floppy boot", "Disable");
                        deviceGuardSettings.ProviderNameValue.Add("CD-ROM Boot", "Disable");
                        deviceGuardSettings.ProviderNameValue.Add("Network (PXE) Boot", "Disable");
                        deviceGuardSettings.ProviderNameValue.Add("PXE Internal NIC boot", "Disable");
                        deviceGuardSettings.ProviderNameValue.Add("Legacy Boot Options", "Disable");
                        deviceGuardSettings.ProviderNameValue.Add("UEFI Boot Options", "Enable");
                        deviceGuardSettings.ProviderNameValue.Add("Configure Legacy Support and Secure Boot", "Legacy Support Disable and Secure Boot Enable");
                        break;
                }

                string sChecker, sSetter, sPluginRemediationActionName, sRemediationCorrectiveAction;
                ProviderInfo providerInfo = null;
                MIKSiamXml mikSiamXmlforFR;

                // Only the first provider is used because of the break; with the single registered
                // provider this is HP_DeviceGuardPolicy.
                foreach (KeyValuePair<string, ProviderInfo> kvpProvider in providerInfoDictionary)
                {
                    providerInfo = kvpProvider.Value;
                    if (!dictOfSiamXml.ContainsKey(providerInfo.sProviderClassName))
                    {
                        dictOfSiamXml.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }
                // Stays null only when providerInfoDictionary is empty.
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.ERROR;
                }
                // mikSiamXmlforFR is the shared per-provider accumulator, not a per-property
                // object.
                dictOfSiamXml.TryGetValue(providerInfo.sProviderClassName, out mikSiamXmlforFR);

                if (name.Equals("ActivateDeviceGuard") || name.Equals("Vtx") || name.Equals("HyperV"))
                {
                    // ActivateDeviceGuard is discovered under DeviceGuardStatus but remediated as
                    // ActivateDeviceGuard; Vtx and HyperV use their own name for both.
                    if(name.Equals("ActivateDeviceGuard"))
                    {
                        sPluginRemediationActionName = "DeviceGuardStatus";
                        sRemediationCorrectiveAction = "ActivateDeviceGuard";
                    }
                    else
                    {
                        sPluginRemediationActionName = name;
                        sRemediationCorrectiveAction = name;
                    }
                    MIKSiamXml mikSiamXmlforDiscovery = new MIKSiamXml();                    
                    mikSiamXmlforDiscovery.CreateSiamGetXml(sPluginRemediationActionName);
                    string sDiscoverydataItem = FormatXMLString(mikSiamXmlforDiscovery.GetXMLString());
                    string sRemediationSrc, sRollbackSrc = string.Empty ,siamauthMode ="binary";

                    MIKSiamXml mikSiamXmlforTR = new MIKSiamXml();
                    string authStringData = "";
                    MIKSiamXml authStringMikSiamXml = new MIKSiamXml();

                    // The same put request is built twice: once standalone for this setting's
                    // remediation script, and once appended into the shared accumulator for the
                    // combined XML.
                    mikSiamXmlforTR.CreateSiamPutXmlWithPassword(sRemediationCorrectiveAction, requestedSettingValue, password);
                    mikSiamXmlforFR.CreateSiamPutXmlWithPassword(sRemediationCorrectiveAction, requestedSettingValue, password);
                    sRemediationSrc = FormatXMLString(mikSiamXmlforTR.GetXMLString());

                    // Rollback XML is only produced when the key check succeeds; otherwise
                    // sRollbackSrc stays empty and is passed on as such.
                    if (MIKCore.GetInstance(null).CheckForP21Keys() == MIKResult.SUCCESS)
                    {
                        Dictionary<string, List<authStringProperties>> authStringPropreties = new Dictionary<string, List<authStringProperties>>();
                        List<authStringProperties> AuthStrPropList = new List<authStringProperties>();

                        BEAMKeyManager miKeymgr = BEAMKeyManager.Instance(miksccm);


                        // Each BIOS name/value pair is signed separately: a one-entry dictionary
                        // starts with the empty authStringData as its value, and whatever that
                        // entry holds after GenerateBEAMSignature becomes the pair's authString.
                        foreach (KeyValuePair<string, string> kvp1 in deviceGuardSettings.ProviderNameValue)
                        {
                            var authStrPropertyObj = new authStringProperties();
                            authStrPropertyObj.actualBIOSName = kvp1.Key;
                            authStrPropertyObj.actualBIOSValue = kvp1.Value;

                            var BCUSetting = new BCUSetting(kvp1.Key, kvp1.Value);
                            Dictionary<BCUSetting, string> bCUSettings = new Dictionary<BCUSetting, string>();
                            bCUSettings.Add(BCUSetting, authStringData);
                            miKeymgr.GenerateBEAMSignature(bCUSettings);
                            authStrPropertyObj.authString = bCUSettings[BCUSetting];

                            AuthStrPropList.Add(authStrPropertyObj);
                        }

                        // For ActivateDeviceGuard this holds the 16 BIOS pairs listed above; for
                        // Vtx or HyperV the list is empty.
                        authStringPropreties.Add(name, AuthStrPropList);

                        authStringMikSiamXml.CreateSiamPutXMLWithRollBack(authStringPropreties, name, requestedSettingValue, siamauthMode);
                        sRollbackSrc = FormatXMLString(authStringMikSiamXml.GetXMLString());
                    }

                    // Discovery compares the value read through sDiscoverydataItem with
                    // requestedSettingValue; remediation receives the put XML, the rollback XML
                    // and both action names.
                    sChecker = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, sPluginRemediationActionName, requestedSettingValue, sDiscoverydataItem);
                    sSetter = psGenerator.GenerateBEAMPSRemediationContent(featureType, sPluginName, providerInfo, sDiscoverydataItem, sRemediationSrc, sRollbackSrc, sRemediationCorrectiveAction, requestedSettingValue, sPluginRemediationActionName);
                }
                else if (name.Equals("FeatureType") || name.Equals("Unmanage") || unmanage)
                {
                    sPluginRemediationActionName = sRemediationCorrectiveAction = name;
                    // The checker prints the requested value itself, so the IsEquals rule below
                    // always matches it, and the setter just reports 0 and exits.
                    sChecker = string.Format("Write-Host \"{0}\"", requestedSettingValue);
                    sSetter = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else
                {
                    // Names the plugin does not recognise in managed mode produce no setting at
                    // all.
                    continue;
                }
                if (sChecker == null || sSetter == null)
                {
                    return ReturnType.ERROR;
                }

                // The setting and its compliance rule are both keyed by the corrective action
                // name, for example ActivateDeviceGuard rather than DeviceGuardStatus.
                ScriptCISetting ciSettingToAdd = new ScriptCISetting(sRemediationCorrectiveAction, CISettingType.SCRIPT, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, sChecker, sSetter);
                CIComplianceRule complianceRule = new CIComplianceRule(typeof(CIComplianceRule), sRemediationCorrectiveAction, ExpressionOperator.IsEquals, requestedSettingValue);
                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(ciSettingToAdd, complianceRule);
                // Dictionary.Add throws if the same corrective action name is already present in
                // ciPropertiesDictionary.
                ciPropertiesDictionary.Add(sRemediationCorrectiveAction, ciProperty);
            }
            // Runs after the loop so the combined XML holds every put request appended to the
            // accumulator.
            GenerateCompleteXMLString(dictOfSiamXml);
            AddUnmanageProperties(pluginPropertiesDictionary, this);
            return ReturnType.SUCCESS;
        }           

    }        

}
