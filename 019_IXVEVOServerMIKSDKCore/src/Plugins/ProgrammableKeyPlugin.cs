using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using System;
using System.Collections.Generic;
using System.Text;
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using System.Diagnostics;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    /// <summary>
    /// Wrapper class to apply Programmable Key settings to computer.
    /// </summary>
    public sealed class ProgrammableKeyPlugin : MIKPlugin
    {
        private const string ProgrammableKeyPayload = "ProgrammableKeysPayload";
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mikSCCM">Handler to SCCM object</param>
        /// <param name="sBaselineName">SCCM Baseline Name</param>
        public ProgrammableKeyPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.PROGRAMMABLE_KEY_POLICY;
            SetPluginName(this.featureType, sBaselineName);
            sPluginDescription = "MIK Programmable Key Policy";
            sProgressMessageSubString = "Programmable Key Policy";
            sTemplateResourceNameDiscoveryScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates." + "ProgrammableKey-Discovery.ps1";
            sTemplateResourceNameRemediationScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates." + "ProgrammableKey-Remediation.ps1";

            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        /// <summary>
        /// Generate the PowerShell for the Programmable Key plugin
        /// </summary>
        /// <param name="pluginPropertiesDictionary">Programmable Key settings and data</param>
        /// <returns>True if the plugin was generated successfully; False otherwise</returns>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            bool createCIRuleReturn = false;

            // Was the PowerShell generator previously created?
            if (psGenerator == null)
            {
                // No; create it
                psGenerator = new PSGenerator(this);
                int psGeneratorResult = psGenerator.InitializePSGenerator();

                // Did the PowerShell generator fail to initialize?
                if (psGeneratorResult > 0)
                {
                    // Yes; return that the operation failed
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAIL;
                }
            }

            createCIRuleReturn = CreateProgrammableKeyRule(pluginPropertiesDictionary);

            if (!createCIRuleReturn)
            {
                return ReturnType.FAIL;
            }

            //Create the rule for plugin feature type
            CreateFeatureTypeRule();

            // Return that the script generated successfully
            return ReturnType.SUCCESS;
        }

        private void CreateFeatureTypeRule()
        {
            string writeHost = @"Write-Host """ + GetPluginName(this.featureType) + @"""";
            string discoveryScript = writeHost;
            string remediationScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

            // Create the script setting
            ScriptCISetting bitLockerCISetting = new ScriptCISetting("FeatureType", CISettingType.SCRIPT, DataType.String, discoveryScript, remediationScript);

            // Create the compliance rule
            CIComplianceRule featureTypeComplianceRule = new CIComplianceRule("FeatureType", ExpressionOperator.IsEquals, GetPluginName(this.featureType));

            // Combine the setting and rule into a property
            CIProperty<ScriptCISetting> featureTypeCIProperty = new CIProperty<ScriptCISetting>(bitLockerCISetting, featureTypeComplianceRule);
            // Add the CI property to the property dictionary
            ciPropertiesDictionary.Add("FeatureType", featureTypeCIProperty);


        }

        private bool CreateProgrammableKeyRule(Dictionary<string, object> pluginPropertiesDictionary)
        {
            // Has the Programmable Key payload been defined?
            if (pluginPropertiesDictionary.ContainsKey(ProgrammableKeyPayload))
            {
                bool isUnmanagedCI = IsPluginUnmanaged(pluginPropertiesDictionary);


                string eLoggginPS1 = Resource.GetEmbeddedResourceStreamData("IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1");
                Debug.Assert(!string.IsNullOrEmpty(eLoggginPS1), "Unable to retrieve embedded resource discovery script IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1");
                // Create the Programmable Key discovery script
                string discoveryScript = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, (dynamic)pluginPropertiesDictionary[ProgrammableKeyPayload], !isUnmanagedCI);

                // Create the Programmable Key remediation script
                string remediationScript = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, (dynamic)pluginPropertiesDictionary[ProgrammableKeyPayload], !isUnmanagedCI);

                if ("" == discoveryScript || "" == remediationScript)
                {
                    return false;
                }
                discoveryScript = eLoggginPS1 + discoveryScript;
                remediationScript = eLoggginPS1 + remediationScript;
                ScriptCISetting bitLockerCISetting = new ScriptCISetting(ProgrammableKeyPayload, CISettingType.SCRIPT, DataType.String, discoveryScript, remediationScript);


                // Create the Programmable Key compliance rule
                CIComplianceRule airReg = new CIComplianceRule(ProgrammableKeyPayload, ExpressionOperator.IsEquals, Convert.ToBase64String(Encoding.Unicode.GetBytes((dynamic)pluginPropertiesDictionary[ProgrammableKeyPayload])));

                // Combine the setting and rules into a property
                CIProperty<ScriptCISetting> ruleCIProperty = new CIProperty<ScriptCISetting>(bitLockerCISetting, airReg);
                // Add the CI properties to the property dictionary
                ciPropertiesDictionary.Add(ProgrammableKeyPayload, ruleCIProperty);

                if (isUnmanagedCI)
                {
                    AddUnmanageProperties(pluginPropertiesDictionary, this);
                }
            }

            // Return that the operation completed successfully
            return true;
        }

        public override void FillProviderInfo()
        {
            throw new NotImplementedException();
        }
    }
}
