/*
 * Builds configuration-item compliance data for power management settings, each tied to PowerShell
 * discovery and remediation scripts. The main constructor sets the feature type, plugin name,
 * script template resource names and the single provider entry. InitializeCISettingsDictionary
 * lazily creates the PS generator and walks the property dictionary. For each property it produces
 * either a fixed echo script pair or generated scripts. Meanwhile it accumulates put XML per
 * provider class, then hands both results to base-class helpers.
 */
namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IXVEVO.Server.MIK.Common;

    internal class PowerMgmtPlugin : MIKPlugin
    {
        public PowerMgmtPlugin()
        {
            // Only the provider entry is registered here; the feature type, plugin name and script
            // template names stay unset.
            FillProviderInfo();
        }

        public PowerMgmtPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.POWER_MGMT_POLICY;
            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "MIK Power Management Policy";
            sProgressMessageSubString = "Power Management Policy";
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.PowerMgmt-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.PowerMgmt-Remediation.ps1", typeof(MIKPlugin).Namespace);
            FillProviderInfo();

            // "PeakPowerSetter" matches the key that InitializeCISettingsDictionary creates for
            // the PeakPower property.
            addOnPluginPropertiesStoreList.Add("FeatureType", (int)PluginListType.PLGLIST_TYPE_ADDONLYMGMT);
            addOnPluginPropertiesStoreList.Add("PeakPowerSetter", (int)PluginListType.PLGLIST_TYPE_ADDONLYMGMT);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws on a duplicate key, so a second call on the same instance
                // lands in the catch and is logged rather than thrown.
                providerInfoDictionary.Add("SW_PeakShift", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_PeakShift", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created once per instance; a status greater than zero aborts before
            // any property is processed.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int status = psGenerator.InitializePSGenerator();
                if (status > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.BASELINE_INITIALIZE_CISETTINGS_DICT_FAILURE;
                }

            }
            // This writes into the caller's dictionary, so FeatureType is also evaluated in the
            // loop below.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }
            // When unmanaged is true, every non-ignored property takes the echo-only branch and no
            // WMI put scripts are generated.
            bool unmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);
            Dictionary<string, MIKSiamXml> siamXmlList = new Dictionary<string, MIKSiamXml>();

            Dictionary<string, PluginComplianceData> ciDataDictionary = new Dictionary<string, PluginComplianceData>();

            foreach (KeyValuePair<string, object> kvp in pluginPropertiesDictionary)
            {
                string propertyName = kvp.Key;
                dynamic propertyValue = kvp.Value;
                if (pluginPropertiesIgnoreList.ContainsKey(propertyName)) //Ignoring PluginProperties Which Are Not To Be Evaluated
                {
                    continue;
                }
                else
                {
                    ProviderInfo provInfo = null;

                    // The loop stops after the first enumerated provider, so only one provider
                    // class is used; here that is SW_PeakShift.
                    foreach (KeyValuePair<string, ProviderInfo> provider in providerInfoDictionary)
                    {
                        provInfo = provider.Value;
                        if (!siamXmlList.ContainsKey(provInfo.sProviderClassName))
                        {
                            siamXmlList.Add(provInfo.sProviderClassName, new MIKSiamXml());
                        }
                        break;
                    }

                    // provInfo stays null only when providerInfoDictionary is empty, for example
                    // if the Add in FillProviderInfo failed.
                    if (provInfo == null)
                    {
                        log.Error("Unable to retrieve the provider information");
                        return ReturnType.BASELINE_INITIALIZE_CISETTINGS_DICT_FAILURE;
                    }

                    //OEMSW_ManageabilitySetting siam xml
                    siamXmlList.TryGetValue(provInfo.sProviderClassName, out MIKSiamXml mikSiamXml); //Getting the MIKSiamXml Object from Providers Dictionary

                    // The GET XML is built separately for each property and embedded in both
                    // generated scripts.
                    MIKSiamXml getSiamXml = new MIKSiamXml();
                    getSiamXml.CreateSiamGetXml(propertyName);
                    string getSiamBytesAsString = FormatXMLString(getSiamXml.GetXMLString(), false);



                    // The discovery script just prints the stored value and remediation reports 0
                    // and exits with 0, so these entries never change the device.
                    if (propertyName.Equals("FeatureType") || propertyName.Equals("Unmanage") || unmanaged)
                    {
                        string discoveryScriptContent = string.Format("Write-Host \"{0}\"", EscapePSString(Convert.ToString((object)propertyValue)));
                        string remediationScriptContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                        ciDataDictionary.Add(propertyName, new PluginComplianceData(propertyName, propertyValue, discoveryScriptContent, remediationScriptContent));
                        continue;
                    }
                    else
                    {
                        // Values reaching this branch must be non-null strings; only double quotes
                        // are backtick-escaped here before the value goes to the generator.
                        string putParamPSCompatibleValue = (string)propertyValue;
                        putParamPSCompatibleValue = putParamPSCompatibleValue.Replace("\"", "`\"");
                        // PeakPower ends up with two entries: this echo entry under its own name
                        // and the generated scripts under "PeakPowerSetter".
                        if (propertyName.Equals("PeakPower"))
                        {
                            string discoveryParamScriptContent = string.Format("Write-Host \"{0}\"", EscapePSString((string)propertyValue));
                            string remediationParamScriptContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                            ciDataDictionary.Add(propertyName, new PluginComplianceData(propertyName, propertyValue, discoveryParamScriptContent, remediationParamScriptContent));
                        }

                        //Creating SIAM PUT Object
                        MIKSiamXml putSiamXml = new MIKSiamXml();
                        // putSiamXml holds only this property for the scripts, while mikSiamXml
                        // accumulates every put for the provider class.
                        putSiamXml.CreateSiamPutXml(propertyName, propertyValue);

                        mikSiamXml.CreateSiamPutXml(propertyName, propertyValue);

                        string putSiamBytesAsString = FormatXMLString(putSiamXml.GetXMLString(), false);

                        // Single quotes in the formatted XML become double quotes before being
                        // embedded in the remediation script.
                        putSiamBytesAsString = putSiamBytesAsString.Replace('\'', '"');

                        //PS Generation Logic

                        string discoveryScriptContent = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, provInfo, propertyName, putParamPSCompatibleValue, getSiamBytesAsString);
                        string remediationScriptContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, provInfo, getSiamBytesAsString, putSiamBytesAsString, propertyName, putParamPSCompatibleValue);

                        if (propertyName.Equals("PeakPower"))
                        {
                            // An input property literally named "PeakPowerSetter" would make this
                            // Add throw on the duplicate key.
                            ciDataDictionary.Add("PeakPowerSetter", new PluginComplianceData("PeakPowerSetter", "PeakPowerSetterValue", discoveryScriptContent, remediationScriptContent));
                        }
                        else
                        {
                            ciDataDictionary.Add(propertyName, new PluginComplianceData(propertyName, propertyValue, discoveryScriptContent, remediationScriptContent));
                        }
                        //PS Generation Logic Ends
                    }
                }
            }

            // Combines the put XML accumulated per provider class during the loop.
            GenerateCompleteXMLString(siamXmlList);
            AddUnmanageProperties(pluginPropertiesDictionary, this);

            return AddDataToCIPropertiesDictionary(ciDataDictionary);

        }//InitializeCISettingsDictionary ends

        // Escapes a value for use inside a double-quoted PowerShell string
        private static string EscapePSString(string value)
        {
            // Null is returned unchanged rather than converted to an empty string.
            if (value == null)
            {
                return value;
            }

            // Backticks are doubled first so the backticks added for $ and " are not doubled
            // again; for example, a`b"$c becomes a``b`"`$c.
            return value.Replace("`", "``").Replace("$", "`$").Replace("\"", "`\"");
        }
    }//PowerMgmtPlugin ends
}
