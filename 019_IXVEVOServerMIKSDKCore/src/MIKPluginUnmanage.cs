/*
 * Builds configuration-item settings that switch one feature's managed mode on or off. It borrows
 * the provider table from that feature's ordinary plugin. It adds one "__Manage-<property>" entry
 * per provider to the caller's property dictionary, then turns each entry into a script setting
 * paired with an equality compliance rule. Callers use the overload that takes a source plugin,
 * because that plugin's complete provider XML is embedded in the generated exec XML. The
 * "__Manage" keys are tracked in propertyProviderMapperDictionary, which links the adding step to
 * the settings loop.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Common;

namespace IXVEVO.Server.MIK.SDKCore
{
    internal class MIKPluginUnmanage : MIKPlugin
    {
        /// <summary>
        /// Set only by the two-argument InitializeCISettingsDictionary overload. The settings loop
        /// reads it for every "__Manage" key, so it must be assigned before the base override runs.
        /// </summary>
        private MIKPlugin mikPlugin = null;

        /// <summary>
        /// The baseline name doubles as the plugin name. The script templates are resource names
        /// built from the namespace of MIKPlugin.
        /// </summary>
        public MIKPluginUnmanage(MIKSCCM mikSCCM, FeatureType featureType, string sBaselineName) : base(mikSCCM, sBaselineName)
        {
            this.featureType = featureType;
            sPluginName = sBaselineName;
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.PluginMgmt-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.PluginMgmt-Remediation.ps1", typeof(MIKPlugin).Namespace);

            // Runs before propertyProviderMapperDictionary is created. This works because
            // FillProviderInfo only touches providerInfoDictionary.
            FillProviderInfo();
            propertyProviderMapperDictionary = new Dictionary<string, ProviderInfo>();
            sPasswordAttributeName = "withPassword";
        }
        public override void FillProviderInfo()
        {
            // A temporary plugin is created with no policy name, only to copy its provider table.
            // If the factory returns null, providerInfoDictionary is left as it was.
            MIKPlugin tempPlugin = MIKPluginFactory.GetPlugin(m_MIKSCCM, featureType);
            if (tempPlugin != null)
            {
                providerInfoDictionary = tempPlugin.GetProviderInfo();
            }
        }
        /// <summary>
        /// For every provider property X, this writes "__Manage-X" with isfoundFalse when the
        /// plugin is unmanaged and isfoundTrue otherwise. Any existing value is overwritten.
        /// </summary>
        public void AddUnmanagePropertiesInPluginDictionary(ref Dictionary<string, object> pluginPropertiesDictionary)
        {
            bool isUnmanage = IsPluginUnmanaged(pluginPropertiesDictionary);
            foreach (KeyValuePair<string, ProviderInfo> entry in providerInfoDictionary)
            {
                string sPropertyName = entry.Key;
                ProviderInfo providerInfo = entry.Value;
                string managePropertyKey = string.Format("__Manage-{0}", sPropertyName);
                // Dictionary.Add throws ArgumentException on a duplicate key. A second call on the
                // same instance therefore fails at the first provider.
                propertyProviderMapperDictionary.Add(managePropertyKey, providerInfo);
                string result = isUnmanage ? isfoundFalse : isfoundTrue;
                if (pluginPropertiesDictionary.ContainsKey(managePropertyKey))
                {
                    pluginPropertiesDictionary[managePropertyKey] = result;
                }
                else
                {
                    pluginPropertiesDictionary.Add(managePropertyKey, result);
                }
                // Records each added key as an add-on property in addOnPluginPropertiesStoreList.
                addOnPluginPropertiesStoreList.Add(managePropertyKey, 1);
            }

            try
            {
                // The "Unmanage" entry is dropped once the per-provider manage entries have been
                // written.
                pluginPropertiesDictionary.Remove("Unmanage");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Undoes AddUnmanagePropertiesInPluginDictionary by deleting each "__Manage-X" key that is
        /// present. Keys that are absent are skipped.
        /// </summary>
        public void RemoveUnmanagePropertiesInPluginDictionary(ref Dictionary<string, object> pluginPropertiesDictionary)
        {
            bool isUnmanage = IsPluginUnmanaged(pluginPropertiesDictionary);
            foreach (KeyValuePair<string, ProviderInfo> entry in providerInfoDictionary)
            {
                string sPropertyName = entry.Key;
                ProviderInfo providerInfo = entry.Value;
                string managePropertyKey = string.Format("__Manage-{0}", sPropertyName);
                if (pluginPropertiesDictionary.ContainsKey(managePropertyKey))
                {
                    pluginPropertiesDictionary.Remove(managePropertyKey);
                }
            }
        }
        public ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, MIKPlugin mikPlugin)
        {
            this.mikPlugin = mikPlugin;
            return InitializeCISettingsDictionary(pluginPropertiesDictionary);
        }

        /// <summary>
        /// The PowerShell generator is created lazily on first use. If initialization returns a
        /// positive result, no settings are built.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int result = psGenerator.InitializePSGenerator();
                if (result > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }
            // The mode is read before AddUnmanagePropertiesInPluginDictionary runs, because that
            // call removes the "Unmanage" entry from the same dictionary.
            bool isUnmanage = IsPluginUnmanaged(pluginPropertiesDictionary);
            string mode = isUnmanage ? "@exit-managed-mode" : "@enter-managed-mode";

            AddUnmanagePropertiesInPluginDictionary(ref pluginPropertiesDictionary);
            // Only keys present in propertyProviderMapperDictionary produce settings, so every
            // other property is skipped.
            foreach (KeyValuePair<string, object> kvp in pluginPropertiesDictionary)
            {
                string sPropertyName = kvp.Key;
                dynamic sPropertyValue = kvp.Value;

                if (pluginPropertiesIgnoreList.ContainsKey(sPropertyName))
                {//if IGNORE, continue
                    continue;
                }

                ProviderInfo providerInfo;
                if (!propertyProviderMapperDictionary.TryGetValue(sPropertyName, out providerInfo))
                {
                    continue;
                }
                string sDiscScript, sRemScript;
                if (sPropertyName.StartsWith("__Manage"))
                {
                    string plugInXMLString = "";
                    // When the source plugin has no XML for this provider class, TryGetValue
                    // leaves plugInXMLString null.
                    mikPlugin.providerCompleteXMLStringDictionary.TryGetValue(providerInfo.sProviderClassName, out plugInXMLString);
                    string sAttributeName = "Manage";
                    providerInfo.sProviderMethodName = "exec";
                    MIKSiamXml siamXml = new MIKSiamXml();
                    // The exec XML holds the mode and a "@put" parameter carrying the provider's
                    // complete XML. For example, an unmanaged plugin yields "@exit-managed-mode".
                    siamXml.CreateSiamExecXml(mode);
                    siamXml.CreateSiamExecXmlMethodParameter("@put", plugInXMLString);
                    string sSiamXmlText = FormatXMLString(siamXml.GetXMLString(), false);
                    // Discovery always prints the same fixed text. The IsEquals rule below then
                    // compares that output with the isfoundTrue or isfoundFalse value stored for
                    // the key.
                    sDiscScript = $"Write-Output \"Non-Compliant\"";
                    sRemScript = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, "", sSiamXmlText, sAttributeName, sPropertyValue);
                }
                else
                {
                    sDiscScript = string.Format("Write-Output \"{0}\"", sPropertyValue);
                    sRemScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                if (sDiscScript == null || sRemScript == null)
                {
                    continue;
                }
                // Each setting is named after its property key and reports a string value.
                ScriptCISetting sciSetting = new ScriptCISetting(sPropertyName, CISettingType.SCRIPT,
                    Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String,
                    sDiscScript, sRemScript);

                CIComplianceRule complianceRule = new CIComplianceRule(typeof(CIComplianceRule), sPropertyName,
                Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators.ExpressionOperator.IsEquals, sPropertyValue);

                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(sciSetting, complianceRule);
                // Each property key yields one CI property. The key becomes the entry name in
                // ciPropertiesDictionary.
                ciPropertiesDictionary.Add(sPropertyName, ciProperty);
            }

            return ReturnType.SUCCESS;
        }
    }
}
