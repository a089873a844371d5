/*
 * Builds Sure Click policy settings as script configuration items. The parameterized constructor
 * sets the feature type, plugin name, description and the embedded PowerShell template names, and
 * registers one provider class under a WMI-style namespace. InitializeCISettingsDictionary then
 * turns each plugin property into a discovery/remediation script pair with an equality compliance
 * rule, and stores each pair in ciPropertiesDictionary. Put XML for all properties is also
 * gathered per provider class and handed to GenerateCompleteXMLString at the end. The provider
 * must be registered before initialization, because a property with no provider fails the whole
 * call.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Common;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    class SureClickPlugin : MIKPlugin
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SureClickPlugin():base()
        {
            this.FillProviderInfo();
        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="mikSCCM"></param>
        /// <param name="sBaselineName"></param>
        public SureClickPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            this.featureType = FeatureType.SURE_CLICK_POLICY;
            this.SetPluginName(this.featureType, sBaselineName);
            this.sPluginDescription = "MIK Sure Click Policy";
            this.sProgressMessageSubString = "Sure Click Policy";
            // Resource names are built from the MIKPlugin namespace, giving
            // "<namespace>.Scripts.Templates.SureClick-Discovery.ps1" and the matching remediation
            // name.
            this.sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.SureClick-Discovery.ps1", typeof(MIKPlugin).Namespace);
            this.sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.SureClick-Remediation.ps1", typeof(MIKPlugin).Namespace);
            this.FillProviderInfo();
            sPasswordAttributeName = "withPassword";

            this.addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        /// <summary>
        /// Registers the provider information for the Sure Click service.
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                // The catch below logs the error and does not rethrow, so a failed registration
                // leaves the provider missing and construction still succeeds.
                providerInfoDictionary.Add("SW_ManagedSureClickService", new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "SW_ManagedSureClickService", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

		/// <summary>
        /// Initializes the CI settings dictionary for SureClick plugin.
        /// </summary>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <param name="policyGUID"></param>
        /// <param name="policyVersion"></param>
        /// <returns></returns>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary,
                                                                  string policyGUID = "", string policyVersion = "")
        {
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);

                // A result above zero means failure. Resetting psGenerator to null lets the next
                // call try to build it again instead of using a half-initialized generator.
                if (psGenerator.InitializePSGenerator() > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    psGenerator = null;
                    return ReturnType.FAILURE;
                }
            }
            // This adds to the caller's dictionary before the loop starts, so FeatureType becomes
            // a CI setting of its own. Adding it before enumeration avoids changing the collection
            // during the foreach.
            if (pluginPropertiesDictionary.ContainsKey("FeatureType") == false)
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(this.featureType));
            }

            // This is computed once, so an unmanaged plugin sends every property down the
            // report-only branch below.
            bool isUnmanagePluginPropertiesSpecified = IsPluginUnmanaged(pluginPropertiesDictionary);
            // policyInfo stays empty and is passed to every put XML call.
            string policyInfo = "";
            Dictionary<string, MIKSiamXml> siamXmlDictionary = new Dictionary<string, MIKSiamXml>();
            foreach (var entry in pluginPropertiesDictionary)
            {
                string propertyName = entry.Key;
                dynamic propertyValue = entry.Value;

                if (pluginPropertiesIgnoreList.ContainsKey(propertyName)) continue;

                ProviderInfo pInfo = null;

                // Only the first provider entry is used before the break. With the single
                // registered provider, every property maps to SW_ManagedSureClickService and
                // shares one accumulated put document.
                foreach (KeyValuePair<string, ProviderInfo> item in providerInfoDictionary)
                {
                    pInfo = item.Value;
                    if (!siamXmlDictionary.ContainsKey(pInfo.sProviderClassName))
                    {
                        siamXmlDictionary.Add(pInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }

                // An empty provider dictionary leaves pInfo null, which fails the whole
                // initialization.
                if (pInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }

                MIKSiamXml siamPutXml;
                siamXmlDictionary.TryGetValue(pInfo.sProviderClassName, out siamPutXml);

                MIKSiamXml siamGetXml = new MIKSiamXml();
                siamGetXml.CreateSiamGetXml(propertyName);
                string siamGetXmlStr = FormatXMLString(siamGetXml.GetXMLString(), false);

                string psRemediationContent;
                string psDiscoveryContent;

                // Discovery echoes the property value itself, so the IsEquals rule compares the
                // value with itself. Remediation only writes 0 and exits with code 0.
                if (propertyName.Equals("FeatureType") || propertyName.Equals("Unmanage") || isUnmanagePluginPropertiesSpecified)
                {
                    psDiscoveryContent = string.Format("Write-Host \"{0}\"", propertyValue);
                    psRemediationContent = "Write-Output \"0\"" + "\r\n" + "[System.Environment]::Exit(0)";
                }
                else
                {
                    // Two put XMLs are built. The standalone one feeds this property's remediation
                    // script, and the shared one collects every property for the combined XML at
                    // the end.
                    MIKSiamXml createSiamPutXml = new MIKSiamXml();
                    createSiamPutXml.CreateSiamPutXmlWithPassword(propertyName, propertyValue, policyInfo);
                    siamXmlDictionary[pInfo.sProviderClassName]
                        .CreateSiamPutXmlWithPassword(propertyName, propertyValue, policyInfo);
                    string putSiamXml = FormatXMLString(createSiamPutXml.GetXMLString(), false);

                    psDiscoveryContent = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, pInfo,
                        propertyName, propertyValue, siamGetXmlStr);
                    psRemediationContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, pInfo,
                        siamGetXmlStr, putSiamXml, propertyName, propertyValue);
                }

                // A null script aborts the call. Settings added for earlier properties stay in
                // ciPropertiesDictionary.
                if (psDiscoveryContent == null || psRemediationContent == null)
                {
                    return ReturnType.FAILURE;
                }

                ScriptCISetting scriptCISetting = new ScriptCISetting(propertyName, CISettingType.SCRIPT, DataType.String, psDiscoveryContent, psRemediationContent);
                // Compliance means the discovery output equals the configured value.
                var rule = new CIComplianceRule(propertyName, Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators.ExpressionOperator.IsEquals, propertyValue);
                var CIProp = new CIProperty<ScriptCISetting>(scriptCISetting, rule);

                // Entries are keyed by property name, one per non-ignored property.
                ciPropertiesDictionary.Add(propertyName, CIProp);
            }

            // This runs only after the loop, so the combined document holds every managed
            // property's put XML.
            GenerateCompleteXMLString(siamXmlDictionary);
            // Unmanage properties are added after the loop over the dictionary, so this happens
            // after that enumeration has finished.
            AddUnmanageProperties(pluginPropertiesDictionary, this);
            return ReturnType.SUCCESS;
        }
    }
}
