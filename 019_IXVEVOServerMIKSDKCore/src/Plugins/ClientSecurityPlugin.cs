/*
 * Turns a client security policy's property values into script-based configuration settings, each
 * with a discovery script, a remediation script and an equals compliance rule. The constructor
 * fills three lookup tables: provider classes, property-to-provider mappings and property value
 * types. InitializeCISettingsDictionary then walks the supplied properties and uses these tables
 * to build SIAM get, put and exec XML. Depending on IsPluginUnmanaged, it either embeds that XML
 * in generated PowerShell or gathers the put XML per provider for GenerateCompleteXMLString and
 * AddUnmanageProperties. Results go into the inherited ciPropertiesDictionary.
 */
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    // Client Security Policy
    public class IAData
    {
        public string iaBlob;
        public string iaPublicKey;
        public string iaThumbPrint;
        public string iaRawPolicyXML;
    }

    /// <summary>
    /// Configuration plugin for the client security feature, with every property routed to one of
    /// two instrumentation classes in the same WMI-style namespace.
    /// </summary>
    class ClientSecurityPlugin : MIKPlugin
    {
        #region "Constructor"

        /// <summary>
        /// Parameterless form registers only the provider entries; the name, description, script
        /// templates and mapping tables stay unset.
        /// </summary>
        public ClientSecurityPlugin()
        {
            FillProviderInfo();
        }

        public ClientSecurityPlugin(MIKSCCM mikSCCM, string sBaselineName = "")
            : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.CLIENT_SECURITY_POLICY;

            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "MIK Client Security Policy";

            sProgressMessageSubString = "Client Security Policy";

            // The resource names are built from MIKPlugin's namespace rather than this class's, so
            // the template scripts must be embedded under that namespace.
            sTemplateResourceNameDiscoveryScript = String.Format("{0}.Scripts.Templates.ClientSecurity-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = String.Format("{0}.Scripts.Templates.ClientSecurity-Remediation.ps1", typeof(MIKPlugin).Namespace);

            // Providers are registered before the mapper runs, although the mapper adds any
            // provider that is still missing.
            FillProviderInfo();
            propertyProviderMapperDictionary = new Dictionary<string, ProviderInfo>();
            FillPropertyProviderMapperDictionary();

            propertyTypeMapperDictionary = new Dictionary<string, string>();
            FillPropertyTypeMapperDictionary();

            // Stores FeatureType as a string add-on property, the same key
            // InitializeCISettingsDictionary inserts when the caller omits it.
            addOnPluginPropertiesStoreList.Add("FeatureType", PropertyValueType.STRING);
        }
        #endregion

        #region "Fill Class Specific Structures"

        /// <summary>
        /// Registers both provider classes under their class names, each with the method name
        /// "exec". If an Add throws, for example on a key already present, the exception is only
        /// logged and the remaining entry is skipped.
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                providerInfoDictionary.Add("CM_AuthenticationPolicies", new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "CM_AuthenticationPolicies", "exec"));
                providerInfoDictionary.Add("CM_Policies", new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "CM_Policies", "exec")); // to set and get MFA Policy
            }
            catch (System.Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// Maps each supported property name to its provider: eight go to CM_AuthenticationPolicies
        /// and thirteen to CM_Policies. A property missing from this map is silently skipped when
        /// settings are built.
        /// </summary>
        private void FillPropertyProviderMapperDictionary()
        {
            ProviderInfo providerInfo;

            // Provider - CM_AuthenticationPolicies
            if (!providerInfoDictionary.TryGetValue("CM_AuthenticationPolicies", out providerInfo))
            {
                providerInfo = new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "CM_AuthenticationPolicies", "exec");
                providerInfoDictionary.Add("CM_AuthenticationPolicies", providerInfo);
            }

            propertyProviderMapperDictionary.Add("FeatureType", providerInfo);
            propertyProviderMapperDictionary.Add("Unmanage", providerInfo);
            propertyProviderMapperDictionary.Add("UseLogonPolicy", providerInfo);
            propertyProviderMapperDictionary.Add("ForceFingerPrintEnrolled", providerInfo);

            propertyProviderMapperDictionary.Add("LogonPolicyAdmin", providerInfo);
            propertyProviderMapperDictionary.Add("LogonPolicyUser", providerInfo);
            propertyProviderMapperDictionary.Add("RuntimePolicyAdmin", providerInfo);
            propertyProviderMapperDictionary.Add("RuntimePolicyUser", providerInfo);

            // Provider 2 - CM_Policies
            if (!providerInfoDictionary.TryGetValue("CM_Policies", out providerInfo))
            {
                providerInfo = new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "CM_Policies", "exec");
                providerInfoDictionary.Add("CM_Policies", providerInfo);
            }

            propertyProviderMapperDictionary.Add("PasswordBypassGroups", providerInfo);
            propertyProviderMapperDictionary.Add("PasswordBypassMaxAttempts", providerInfo);
            propertyProviderMapperDictionary.Add("MFAWindowsLogonEnabled", providerInfo);
            propertyProviderMapperDictionary.Add("MFAOneStepLogonEnabled", providerInfo);
            propertyProviderMapperDictionary.Add("MFAPreBootLogonEnabled", providerInfo);
            propertyProviderMapperDictionary.Add("PasswordManagerDisabled", providerInfo);
            propertyProviderMapperDictionary.Add("SpareKeyOnWindowsLogonEnabled", providerInfo);
            propertyProviderMapperDictionary.Add("FingerprintsMinFingers", providerInfo);
            propertyProviderMapperDictionary.Add("FingerprintsMaxFingers", providerInfo);
            propertyProviderMapperDictionary.Add("FingerprintsFalseAcceptRate", providerInfo);
            propertyProviderMapperDictionary.Add("SmartcardLockUponRemoval", providerInfo);
            propertyProviderMapperDictionary.Add("PinMinLength", providerInfo);
            propertyProviderMapperDictionary.Add("PinMaxLength", providerInfo);
        }

        /// <summary>
        /// Gives the value type passed to CreateSiamPutXml for each property; any mapped property
        /// not listed here is treated as UInt32. The four properties handled by fixed scripts need
        /// no entry because they never reach the put XML.
        /// </summary>
        private void FillPropertyTypeMapperDictionary()
        {
            propertyTypeMapperDictionary.Add("LogonPolicyAdmin", "UInt64[]");
            propertyTypeMapperDictionary.Add("LogonPolicyUser", "UInt64[]");
            propertyTypeMapperDictionary.Add("RuntimePolicyAdmin", "UInt64[]");
            propertyTypeMapperDictionary.Add("RuntimePolicyUser", "UInt64[]");

            propertyTypeMapperDictionary.Add("MFAWindowsLogonEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("MFAOneStepLogonEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("MFAPreBootLogonEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("PasswordManagerDisabled", "Boolean");
            propertyTypeMapperDictionary.Add("SpareKeyOnWindowsLogonEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("FingerprintsMinFingers", "UInt32");
            propertyTypeMapperDictionary.Add("FingerprintsMaxFingers", "UInt32");
            propertyTypeMapperDictionary.Add("FingerprintsFalseAcceptRate", "UInt32");
            propertyTypeMapperDictionary.Add("SmartcardLockUponRemoval", "Boolean");

            propertyTypeMapperDictionary.Add("PinMinLength", "UInt32");
            propertyTypeMapperDictionary.Add("PinMaxLength", "UInt32");
            propertyTypeMapperDictionary.Add("PasswordBypassMaxAttempts", "UInt32");
            propertyTypeMapperDictionary.Add("PasswordBypassGroups", "String");
        }
        #endregion

        #region "Class Specific Functions"
        /// <summary>
        /// Builds one CI property per mapped, non-ignored property. It returns UNDEFINED_ERROR if
        /// the PowerShell generator fails to initialize or if either script for a property comes
        /// out empty. On such an early return, entries already added to ciPropertiesDictionary stay
        /// in place.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, Object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created once and reused on later calls; an initialize result above
            // zero counts as failure.
            if (null == psGenerator)
            {
                psGenerator = new PSGenerator(this);
                int retValue = psGenerator.InitializePSGenerator();
                if (retValue > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.UNDEFINED_ERROR;
                }
            }

            // Changes the caller's dictionary so that the feature name always yields a setting of
            // its own.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }

            // When IsPluginUnmanaged returns true, the exec XML carries "@exit-managed-mode";
            // otherwise it carries "@enter-managed-mode".
            bool isManagedMode = IsPluginUnmanaged(pluginPropertiesDictionary);

            string managedModeSetValue = "";
            if (isManagedMode)
            {
                managedModeSetValue = "@exit-managed-mode";
            }
            else
            {
                managedModeSetValue = "@enter-managed-mode";
            }

            // One MIKSiamXml per provider class name, created on first use. Only in the true
            // branch does it gather put entries, for the combined XML built after the loop.
            Dictionary<string, MIKSiamXml> siamDictionary = new Dictionary<string, MIKSiamXml>();

            foreach (KeyValuePair<string, Object> pluginPropertiesEntry in pluginPropertiesDictionary)
            {
                string sPropertyName = pluginPropertiesEntry.Key;
                dynamic propertyValueObj = pluginPropertiesEntry.Value;

                if (pluginPropertiesIgnoreList.ContainsKey(sPropertyName))
                {
                    continue;
                }

                ProviderInfo providerInfo;
                if (propertyProviderMapperDictionary.TryGetValue(sPropertyName, out providerInfo))
                {
                    if (!siamDictionary.ContainsKey(providerInfo.sProviderClassName))
                    {
                        siamDictionary.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                }
                else
                {
                    continue;
                }

                MIKSiamXml siamXml;
                siamDictionary.TryGetValue(providerInfo.sProviderClassName, out siamXml);

                // A fresh exec document is built for each property, so put parameters never carry
                // over from one property to the next.
                MIKSiamXml execXml = new MIKSiamXml();
                execXml.CreateSiamExecXml(managedModeSetValue);

                MIKSiamXml getXml = new MIKSiamXml();
                getXml.CreateSiamGetXml(sPropertyName);
                string getXMLString = FormatXMLString(getXml.GetXMLString(), false);

                #region "Compliance Rules - Script"

                string remediationScriptXml = "";
                string discoveryScriptContent = "";
                string remediationScriptContent = "";


                // These four properties get fixed scripts: discovery prints the configured value
                // and remediation reports 0 and exits 0. Because the rule compares against that
                // same value, they always evaluate as compliant; for example, true prints "True".
                if (sPropertyName.Equals("FeatureType") || sPropertyName.Equals("UseLogonPolicy") || sPropertyName.Equals("ForceFingerPrintEnrolled") || sPropertyName.Equals("Unmanage"))
                {
                    discoveryScriptContent = string.Format("Write-Host \"{0}\"", propertyValueObj);
                    remediationScriptContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else
                {

                    string actReturnDataType;
                    // Example: for PinMinLength with value 6, the lookup returns "UInt32" and the
                    // put XML carries 6 as UInt32.
                    if (!propertyTypeMapperDictionary.TryGetValue(sPropertyName, out actReturnDataType))
                    {
                        actReturnDataType = "UInt32";
                    }

                    MIKSiamXml putXml = new MIKSiamXml();
                    putXml.CreateSiamPutXml(sPropertyName, propertyValueObj, actReturnDataType);

                    // The put entry is added to the provider's shared document rather than being
                    // run per setting; it is sent later through GenerateCompleteXMLString.
                    if (isManagedMode)
                    {
                        siamXml.CreateSiamPutXml(sPropertyName, propertyValueObj, actReturnDataType);  // Getting the key xml  
                    }

                    // In this mode the real change comes from the combined XML, so each setting
                    // gets the same fixed scripts that report the configured value.
                    if (isManagedMode)
                    {
                        discoveryScriptContent = string.Format("Write-Host \"{0}\"", propertyValueObj);
                        remediationScriptContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    }
                    else
                    {
                        // The put XML becomes the "@put" parameter of the exec call, and the whole
                        // exec document is what the remediation script sends.
                        execXml.CreateSiamExecXmlMethodParameter("@put", FormatXMLString(putXml.GetXMLString(), false));
                        remediationScriptXml = FormatXMLString(execXml.GetXMLString(), false);
                    }

                    if (!isManagedMode)
                    {
                        // The generated discovery script reads the value through the get XML, and
                        // the remediation script runs the exec XML built above.
                        discoveryScriptContent = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, sPropertyName, propertyValueObj, getXMLString);
                        remediationScriptContent = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, getXMLString, remediationScriptXml, sPropertyName, propertyValueObj);
                    }
                }

                // An empty script aborts the whole run rather than skipping just this property.
                if (discoveryScriptContent == "" || remediationScriptContent == "")
                {
                    return ReturnType.UNDEFINED_ERROR;
                }

                // Every setting is script based with a string data type, whatever the property's
                // real value type.
                ScriptCISetting scriptCISetting = new ScriptCISetting(sPropertyName, CISettingType.SCRIPT, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, discoveryScriptContent, remediationScriptContent);

                // Compliance means the discovered output equals the configured value.
                CIComplianceRule ciComplianceRule = new CIComplianceRule(sPropertyName, Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators.ExpressionOperator.IsEquals, propertyValueObj);

                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptCISetting, ciComplianceRule);
                ciPropertiesDictionary.Add(sPropertyName, ciProperty);

                #endregion
            }

            // Only now, after the loop has filled siamDictionary, can the per-provider put
            // documents be combined and the unmanage properties added.
            if (isManagedMode)
            {
                GenerateCompleteXMLString(siamDictionary);

                AddUnmanageProperties(pluginPropertiesDictionary, this);
            }

            return ReturnType.SUCCESS;
        }
        #endregion

    }

}
