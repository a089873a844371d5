/*
 * Turns a dictionary of policy properties into Configuration Manager script compliance settings,
 * one for each property that is not on the ignore list. Each setting gets a PowerShell discovery
 * script, a remediation script and an equality rule against the property's value.
 * InitializeCISettingsDictionary walks the properties in order and takes the first registered
 * provider class. Based on the property name, it then chooses echo-only scripts,
 * template-generated get/put scripts from a PSGenerator created on first use, or list-driven
 * exclusion scripts. Entries ending in _invoker carry the remediation for a paired base property
 * and read that property's value from the same dictionary. For exclusion lists they also write the
 * value back as XML, which the base entry, when reached afterwards, turns into Base64.
 */
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    class SureShieldPlugin : MIKPlugin
    {
        /// <summary>
        /// Only registers the provider entry; featureType, the plugin name and the other fields
        /// that InitializeCISettingsDictionary passes to the script generator are left as the base
        /// class sets them.
        /// </summary>
        public SureShieldPlugin()
        {
            FillProviderInfo();
        }

        /// <summary>
        /// featureType is assigned before SetPluginName because that call takes it as an argument
        /// together with sBaselineName, which defaults to empty and also goes to the base
        /// constructor.
        /// </summary>
        public SureShieldPlugin(MIKSCCM mikSCCM, string sBaselineName = "")
            : base(mikSCCM, sBaselineName)
        {
            this.featureType = FeatureType.SURE_SHIELD_POLICY;
            SetPluginName(this.featureType, sBaselineName);

            this.sPluginDescription = "MIK Sure Sense Policy";
            this.sProgressMessageSubString = "Sure Sense Policy";

            FillProviderInfo();

            this.sPasswordAttributeName = "withPassword";
            // Stores FeatureType with the value 1 in the base class's add-on store list;
            // InitializeCISettingsDictionary separately inserts a FeatureType property when the
            // caller's dictionary lacks one.
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Registers one provider, keyed by its class name, with a WMI-style namespace, the
                // class name and the method name "put"; InitializeCISettingsDictionary uses only
                // the first entry it finds in this dictionary.
                this.providerInfoDictionary.Add("SW_SureSenseCore", new ProviderInfo(@"root\IXVEVO\InstrumentedServices\v1", "SW_SureSenseCore", "put"));
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so construction still finishes; if the
                // provider dictionary ends up empty, InitializeCISettingsDictionary later returns
                // FAILURE.
                log.Error("Exception occurred", e);
            }
        }

        /// <summary>
        /// Builds one CIProperty for each non-ignored entry and returns FAILURE on the first entry
        /// it cannot script. Entries handled before that failure stay in ciPropertiesDictionary.
        /// The caller's dictionary is changed: FeatureType may be added and exclusion values are
        /// rewritten.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created once per plugin instance and reused on later calls; any
            // positive return from its initialisation aborts before any property is read.
            if (this.psGenerator == null)
            {
                this.psGenerator = new PSGenerator(this);
                int ret = this.psGenerator.InitializePSGenerator();
                if (ret > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // FeatureType is inserted before the count below is taken, so it is scripted like any
            // other entry unless it appears in the ignore list.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(this.featureType));
            }

            // Computed once for the whole dictionary; when true, every non-ignored entry gets the
            // echo-only scripts instead of its feature-specific ones.
            bool IsUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);

            string emptyString = "";

            // Maps a provider class name to the put XML gathered for it; GenerateCompleteXMLString
            // consumes it after the loop.
            Dictionary<string, MIKSiamXml> classXMLDictionary = new Dictionary<string, MIKSiamXml>();
            // The count is read once and entries are fetched by position with ElementAt rather
            // than through a foreach enumerator, because several cases below assign values back
            // into this dictionary while the loop runs.
            int pluginPropertiesDictionaryCount = pluginPropertiesDictionary.Count;

            for (int i = 0; i < pluginPropertiesDictionaryCount; i++)
            {
                KeyValuePair<string, object> property = pluginPropertiesDictionary.ElementAt(i);
                string sPluginPropName = property.Key;
                dynamic sPluginPropValue = property.Value;

                // Ignore for Plugin Property List
                if (pluginPropertiesIgnoreList.ContainsKey(sPluginPropName))
                {
                    continue;
                }

                ProviderInfo providerInfo = null;
                // Fill the provider class name XML map
                foreach (KeyValuePair<string, ProviderInfo> infoPair in providerInfoDictionary)
                {
                    providerInfo = infoPair.Value;
                    if (!classXMLDictionary.ContainsKey(providerInfo.sProviderClassName))
                    {
                        classXMLDictionary.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }

                // Reached when the provider dictionary is empty; the method stops before any XML
                // is generated.
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }

                MIKSiamXml siamXML;
                // TryGetValue cannot miss here because the loop above has just ensured the key
                // exists.
                classXMLDictionary.TryGetValue(providerInfo.sProviderClassName, out siamXML);

                MIKSiamXml siamGetXML = new MIKSiamXml();
                siamGetXML.CreateSiamGetXml(sPluginPropName);

                string powerShellDiscoveryContent = null;
                string powerShellRemediationContent = null;

                // The discovery script only echoes the value, which is the same value the IsEquals
                // rule below compares with, so the rule is matched by the echoed text and
                // remediation does nothing.
                if ((sPluginPropName.Equals("FeatureType")
                || sPluginPropName.Equals("Unmanage")) || IsUnmanaged)
                {
                    powerShellDiscoveryContent = "Write-Host \"" + sPluginPropValue + "\"";
                    powerShellRemediationContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"; // Nothing to do here. But script is mandatory.
                }
                else
                {
                    MIKSiamXml siamPutXML = new MIKSiamXml();
                    siamPutXML.CreateSiamPutXmlWithPassword(sPluginPropName, sPluginPropValue, emptyString);
                    // Appends this property's put call, with an empty password argument, to the
                    // provider class's XML that GenerateCompleteXMLString assembles after the
                    // loop.
                    siamXML.CreateSiamPutXmlWithPassword(sPluginPropName, sPluginPropValue, emptyString);
                    string localcontextPropertyValue = "";
                    string globalcontextPropertyValue = "";

                    // Any property name without a case here leaves both scripts null and makes the
                    // method return FAILURE below.
                    switch (sPluginPropName)
                    {
                        case "protection":
                            // Template names are built from MIKPlugin's namespace, not this
                            // class's, so the templates must sit under that namespace's
                            // Scripts.Templates path.
                            var protectionDiscoveryContentFile = string.Format("{0}.Scripts.Templates.SureShield-Discovery.ps1", typeof(MIKPlugin).Namespace);
                            var protectionRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-Remediation.ps1", typeof(MIKPlugin).Namespace);

                            // The local context names the status query and the global context the
                            // state it should report. Only the exact string "enable" maps to
                            // "enabled", so "disable", any other text or a different casing gives
                            // "disabled".
                            localcontextPropertyValue = "get_protection_status";

                            if (sPluginPropValue == "enable")
                                globalcontextPropertyValue = "enabled";
                            else
                                globalcontextPropertyValue = "disabled";

                            powerShellDiscoveryContent = this.psGenerator.GeneratePSDiscoveryContentSansPayload(this.featureType,
                                                                sPluginName, providerInfo, localcontextPropertyValue, globalcontextPropertyValue, protectionDiscoveryContentFile);

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentSansPayload(this.featureType,
                                                                sPluginName, providerInfo, sPluginPropName, sPluginPropValue, localcontextPropertyValue, globalcontextPropertyValue, protectionRemediationContentFile);
                            break;

                        // These base entries only publish their value; the matching _invoker
                        // entries carry the remediation that applies it, reading the value back
                        // from the dictionary by name.
                        case "cloud":
                        case "auto_updates":
                        case "debug_logs":
                        case "notifications":
                        case "opt_in":
                            powerShellDiscoveryContent = "Write-Host \"" + sPluginPropValue + "\"";
                            powerShellRemediationContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"; // Nothing to do here. But script is mandatory.
                            break;

                        case "cloud_invoker":
                            // strPropertyName and propValue are declared in this section, but the
                            // whole switch block shares one scope, so the later invoker sections
                            // assign to them; removing this section would leave those sections
                            // without a declaration.
                            var strPropertyName = "cloud";
                            // The Dictionary indexer throws KeyNotFoundException when the paired
                            // base entry is absent, so each invoker needs its base property in the
                            // same dictionary.
                            dynamic propValue = pluginPropertiesDictionary[strPropertyName];
                            var cloudRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-Remediation.ps1", typeof(MIKPlugin).Namespace);
                            // Discovery always prints Non-Compliant, so the IsEquals rule fails
                            // unless the invoker's own value is that text. Remediation then runs
                            // on each evaluation and applies the base property's name and value
                            // with empty context strings.
                            powerShellDiscoveryContent = powerShellDiscoveryContent = "Write-Host \"Non-Compliant\"";

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentSansPayload(this.featureType,
                                                            sPluginName, providerInfo, strPropertyName, propValue, localcontextPropertyValue, globalcontextPropertyValue, cloudRemediationContentFile);
                            break;

                        case "auto_updates_invoker":
                            strPropertyName = "auto_updates";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            var autoupdatesRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-Remediation.ps1", typeof(MIKPlugin).Namespace);
                            powerShellDiscoveryContent = powerShellDiscoveryContent = "Write-Host \"Non-Compliant\"";

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentSansPayload(this.featureType,
                                                            sPluginName, providerInfo, strPropertyName, propValue, localcontextPropertyValue, globalcontextPropertyValue, autoupdatesRemediationContentFile);
                            break;

                        case "debug_logs_invoker":
                            strPropertyName = "debug_logs";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            var debuglogsRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-Remediation.ps1", typeof(MIKPlugin).Namespace);
                            powerShellDiscoveryContent = powerShellDiscoveryContent = "Write-Host \"Non-Compliant\"";

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentSansPayload(this.featureType,
                                                            sPluginName, providerInfo, strPropertyName, propValue, localcontextPropertyValue, globalcontextPropertyValue, debuglogsRemediationContentFile);
                            break;

                        case "notifications_invoker":
                            strPropertyName = "notifications";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            var notificationsRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-Remediation.ps1", typeof(MIKPlugin).Namespace);
                            powerShellDiscoveryContent = powerShellDiscoveryContent = "Write-Host \"Non-Compliant\"";

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentSansPayload(this.featureType,
                                                            sPluginName, providerInfo, strPropertyName, propValue, localcontextPropertyValue, globalcontextPropertyValue, notificationsRemediationContentFile);
                            break;

                        case "opt_in_invoker":
                            strPropertyName = "opt_in";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            var optinRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-Remediation.ps1", typeof(MIKPlugin).Namespace);
                            powerShellDiscoveryContent = powerShellDiscoveryContent = "Write-Host \"Non-Compliant\"";

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentSansPayload(this.featureType,
                                                            sPluginName, providerInfo, strPropertyName, propValue, localcontextPropertyValue, globalcontextPropertyValue, optinRemediationContentFile);
                            break;

                        case "ransom_service":
                            var ransomDiscoveryContentFile = string.Format("{0}.Scripts.Templates.SureShield-Discovery.ps1", typeof(MIKPlugin).Namespace);
                            var ransomRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-Remediation.ps1", typeof(MIKPlugin).Namespace);

                            // Same scheme as protection, but with the ransom service status query;
                            // again only "enable" yields "enabled".
                            localcontextPropertyValue = "get_ransom_service_status";

                            if (sPluginPropValue == "enable")
                                globalcontextPropertyValue = "enabled";
                            else
                                globalcontextPropertyValue = "disabled";

                            powerShellDiscoveryContent = this.psGenerator.GeneratePSDiscoveryContentSansPayload(this.featureType,
                                                                sPluginName, providerInfo, localcontextPropertyValue, globalcontextPropertyValue, ransomDiscoveryContentFile);

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentSansPayload(this.featureType,
                                                                sPluginName, providerInfo, sPluginPropName, sPluginPropValue, localcontextPropertyValue, globalcontextPropertyValue, ransomRemediationContentFile);
                            break;

                        case "brain_protection":
                            // Uses a put-only template and generator call, so no context strings
                            // are involved and no status is read back; discovery still forces
                            // remediation.
                            var brainProtectionRemediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-PutOnly-Remediation.ps1", typeof(MIKPlugin).Namespace);
                            powerShellDiscoveryContent = powerShellDiscoveryContent = "Write-Host \"Non-Compliant\"";

                            powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentOnlyPut(this.featureType,
                                                            sPluginName, providerInfo, sPluginPropName, sPluginPropValue, brainProtectionRemediationContentFile);
                            break;

                        case "add_path_exclusion_invoker":
                            strPropertyName = "add_path_exclusion";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            // ProcessPropertyValue sets both scripts and, when the value is a
                            // List<string>, replaces it with the list's XML. Writing it back means
                            // the base add_path_exclusion entry, if it comes later in the
                            // dictionary, sees XML text instead of the list.
                            ProcessPropertyValue(providerInfo, strPropertyName, ref propValue, out powerShellDiscoveryContent, out powerShellRemediationContent);
                            pluginPropertiesDictionary[strPropertyName] = propValue;
                            break;

                        case "delete_static_path_exclusion_invoker":
                            strPropertyName = "delete_static_path_exclusion";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            ProcessPropertyValue(providerInfo, strPropertyName, ref propValue, out powerShellDiscoveryContent, out powerShellRemediationContent);
                            pluginPropertiesDictionary[strPropertyName] = propValue;
                            break;
                        case "add_process_exclusion_invoker":
                            strPropertyName = "add_process_exclusion";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            ProcessPropertyValue(providerInfo, strPropertyName, ref propValue, out powerShellDiscoveryContent, out powerShellRemediationContent);
                            pluginPropertiesDictionary[strPropertyName] = propValue;
                            break;

                        case "delete_static_process_exclusion_invoker":
                            strPropertyName = "delete_static_process_exclusion";
                            propValue = pluginPropertiesDictionary[strPropertyName];
                            ProcessPropertyValue(providerInfo, strPropertyName, ref propValue, out powerShellDiscoveryContent, out powerShellRemediationContent);
                            pluginPropertiesDictionary[strPropertyName] = propValue;
                            break;

                        case "add_path_exclusion":
                        case "delete_static_path_exclusion":
                        case "add_process_exclusion":
                        case "delete_static_process_exclusion":
                            // GetBytes binds at run time on the dynamic value, so the value must
                            // be a string here, which is what the invoker case leaves when it ran
                            // earlier. For example, "abc" becomes "YWJj".
                            string strBase64Content = Convert.ToBase64String(Encoding.UTF8.GetBytes(sPluginPropValue));
                            pluginPropertiesDictionary[sPluginPropName] = strBase64Content;
                            // Reassigning sPluginPropValue makes both the echoed discovery output
                            // and the rule value below use the Base64 text, matching what is
                            // stored back in the dictionary.
                            sPluginPropValue = pluginPropertiesDictionary[sPluginPropName];
                            powerShellDiscoveryContent = "Write-Host \"" + sPluginPropValue + "\"";
                            powerShellRemediationContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"; // Nothing to do here. But script is mandatory.
                            break;
                    }
                }

                // Reached for a property name with no case, or when a generator call returns null;
                // settings already added for earlier entries remain.
                if (powerShellDiscoveryContent == null || powerShellRemediationContent == null)
                {
                    return ReturnType.FAILURE;
                }

                // The setting is named after the property and typed as a string, so discovery
                // output is compared as text.
                ScriptCISetting sureSenseCISetting = new ScriptCISetting(
                        sPluginPropName, CISettingType.SCRIPT,
                        DataType.String,
                        powerShellDiscoveryContent,
                        powerShellRemediationContent);


                // The rule compares that text with the property's value; for the exclusion base
                // entries this is the Base64 form assigned above.
                CIComplianceRule ruleSureSense = new CIComplianceRule(
                                    sPluginPropName,
                                    Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators.ExpressionOperator.IsEquals,
                                    sPluginPropValue);

                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(sureSenseCISetting, ruleSureSense);
                // Keyed by property name, giving one entry per processed property.
                this.ciPropertiesDictionary.Add(sPluginPropName, ciProperty);
            }

            // The XML is assembled only after every property has been handled, because each put
            // call was appended to the per-class holder during the loop.
            GenerateCompleteXMLString(classXMLDictionary);
            // Unmanage properties are added from the rewritten dictionary, so they see the XML and
            // Base64 forms of the exclusion values.
            this.AddUnmanageProperties(pluginPropertiesDictionary, this);
            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Discovery is fixed to Non-Compliant for every exclusion invoker, so remediation always
        /// runs; its content depends on whether the value is a non-empty List&lt;string&gt;.
        /// </summary>
        private void ProcessPropertyValue(ProviderInfo providerInfo, string propertyName, ref dynamic propertyValue, out string powerShellDiscoveryContent, out string powerShellRemediationContent)
        {
            powerShellDiscoveryContent = "Write-Host \"Non-Compliant\"";            

            // Any value that is not a List<string>, such as one already turned into a string,
            // gives null here and is left unchanged by the rewrite below.
            List<string> exclusionPaths = propertyValue as List<string>;

            if (exclusionPaths == null || exclusionPaths.Count == 0)
            {
                powerShellRemediationContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"; // Nothing to do here, No Paths available. But script is mandatory.
            }
            else
            {
                // The files-list template receives the original list object, before it is replaced
                // by its XML.
                var remediationContentFile = string.Format("{0}.Scripts.Templates.SureShield-FilesList-Remediation.ps1", typeof(MIKPlugin).Namespace);
                powerShellRemediationContent = this.psGenerator.GeneratePSRemediationContentForFilesList(this.featureType,
                                    sPluginName, providerInfo, propertyName, propertyValue, remediationContentFile);
            }

            // An empty list is still serialised, so the base entry later publishes the XML of an
            // empty list rather than the list object.
            if (exclusionPaths != null)
                propertyValue = SerializePathsList(exclusionPaths);           
        }

        /// <summary>
        /// A List&lt;string&gt; becomes an ArrayOfString root with one string element per path.
        /// Because StringWriter reports UTF-16, the XML declaration states utf-16 even though the
        /// base entry later encodes the text as UTF-8.
        /// </summary>
        private string SerializePathsList(List<string> paths)
        {
            StringWriter stringWriter = new StringWriter();
            XmlSerializer xmlSerializer = new XmlSerializer(paths.GetType());
            xmlSerializer.Serialize(stringWriter, paths);
            return stringWriter.ToString();
        }

        }
}
