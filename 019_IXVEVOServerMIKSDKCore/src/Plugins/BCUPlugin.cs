/*
 * Turns BIOS setting properties into configuration item settings, each made of a PowerShell
 * discovery script, a remediation script and an equality compliance rule. PackagePluginProperties
 * parses three stored comma-separated name=value strings into per-property enforcement, access
 * mode and BIOS-authentication flags, wraps every plain value in a BCUData, and decodes base64
 * values of Wi-Fi profile template aliases. InitializeCISettingsDictionary reads BCUData entries,
 * writes those three strings, the policy GUID and the version back into the same dictionary, and
 * chooses a script pair per property from its access mode. Writable properties get remediation
 * with password-bearing SIAM put XML and, when P21 keys exist, BEAM-signed rollback XML from
 * AuthKeyGeneration.
 */
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Mapster;
using System;
using System.Linq;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Common;
using System.Text;
using System.Diagnostics;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using IXVEVO.Manageability.BiosAlias;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    /// <summary>
    /// A BIOS policy plugin whose per-property CI settings land in the inherited
    /// ciPropertiesDictionary, while the six keys registered in addOnPluginPropertiesStoreList
    /// travel alongside the real BIOS properties in the same dictionary.
    /// </summary>
    internal class BCUPlugin : MIKPlugin
    {
        /// <summary>
        /// Kept only to obtain the BEAMKeyManager instance in AuthKeyGeneration; stays null when
        /// the parameterless constructor is used.
        /// </summary>
        private readonly MIKSCCM miksccm;

        /// <summary>
        /// Static cache behind Base64SettingNames, shared by every instance; null means not yet
        /// built, while an empty array means built with no matches.
        /// </summary>
        private static string[] _base64SettingNames;

        /// <summary>
        /// Only registers the provider; featureType, plugin name, script templates and the password
        /// attribute name keep their defaults here.
        /// </summary>
        public BCUPlugin()
        {

            FillProviderInfo();
        }

        public BCUPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            miksccm = mikSCCM;
            featureType = FeatureType.BCU_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK BCU Policy";
            sProgressMessageSubString = "BCU Policy";
            // The discovery and remediation templates are embedded resources looked up under the
            // namespace of MIKPlugin, not of this class.
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.BCU-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.BCU-Remediation.ps1", typeof(MIKPlugin).Namespace);

            FillProviderInfo();
            // InitializeCISettingsDictionary reads the base64 password from the property stored
            // under this key and falls back to the baseline password when the key is absent.
            sPasswordAttributeName = "withPassword";
            // properties that need to be persisted but not in the plugin properties

            addOnPluginPropertiesStoreList.Add("FeatureType", 1); addOnPluginPropertiesStoreList.Add("PolicyGUID", 1); addOnPluginPropertiesStoreList.Add("PolicyVersion", 1);
            // PackagePluginProperties removes or skips these keys instead of wrapping them in
            // BCUData, and InitializeCISettingsDictionary gives them pass-through scripts whose
            // discovery just echoes the stored value.
            addOnPluginPropertiesStoreList.Add("EnforcementKeyValueString", 1); addOnPluginPropertiesStoreList.Add("AccessModeKeyValueString", 1); addOnPluginPropertiesStoreList.Add("BiosAuthenticationValueString", 1);
        }

        /// <summary>
        /// Registers the single provider this plugin uses in providerInfoDictionary; a second call
        /// on the same instance makes Dictionary.Add throw on the duplicate key, which is logged
        /// and leaves the first entry in place.
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                // Without password for newer provider
                providerInfoDictionary.Add("HP_BIOSConfig", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "HP_BIOSConfig", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// First it initializes the necessary SIAM structures and then creates the XML strings for CI rules
        /// </summary>
        /// <param name="PluginPropertiesDictionary"></param>
        /// <see cref="MIKSiamXml"/>
        /// <see cref="CIRule"/>
        /// <see cref="MIKCI"/>

        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {

            // Retrieving Dictionary.BCUData value for key BCUData

            if (psGenerator == null)
            {
                // The generator is created lazily and reused on later calls; a positive return
                // code aborts with FAILURE before the properties dictionary is touched.
                psGenerator = new PSGenerator(this);
                int rc = psGenerator.InitializePSGenerator();

                if (rc > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }

            bool isUnmanagedPlugin = IsPluginUnmanaged(pluginPropertiesDictionary);

            // An empty GUID gets a fresh one; an empty version starts at "1", otherwise it is
            // incremented, so "3" becomes "4", and int.Parse throws FormatException on non-numeric
            // text.
            if (policyGUID == "")
            {
                policyGUID = Guid.NewGuid().ToString();
            }

            if (policyVersion == "")
            {
                policyVersion = "1";
            }
            else
            {
                int pv = int.Parse(policyVersion);
                pv++;
                policyVersion = pv.ToString();
            }

            // An existing PolicyGUID entry is kept, but the scripts below use the local
            // policyGUID, which is the argument or a new GUID; the version entry, by contrast, is
            // always overwritten.
            if (!pluginPropertiesDictionary.ContainsKey("PolicyGUID"))
            {
                pluginPropertiesDictionary.Add("PolicyGUID", policyGUID);
            }

            if (!pluginPropertiesDictionary.ContainsKey("PolicyVersion"))
            {
                pluginPropertiesDictionary.Add("PolicyVersion", policyVersion);
            }
            else
            {
                pluginPropertiesDictionary["PolicyVersion"] = policyVersion;
            }

            // Only remediation for writable properties uses this password, through the SIAM put
            // XML.
            string base64Password = "";
            if (pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName))
            {
                base64Password = pluginPropertiesDictionary[sPasswordAttributeName];
            }
            else
            {
                base64Password = BaselineHelper.GetBaselinePassword(BaselineHelper.SelectedBaselineConfigurationItem, FeatureType.BCU_POLICY);
            }

            string enforcementKeyValueString = "";
            string accessModeKeyValueString = "";
            string biosAuthenticationKeyValueString = "";
            Dictionary<string, MIKSiamXml> mikCompleteSiamXMLPutProperty = new Dictionary<string, MIKSiamXml>();

            // Building the enforcement, access mode and BIOS authentication key/value strings
            foreach (KeyValuePair<string, dynamic> entry in pluginPropertiesDictionary)
            {
                // First pass: for each BCUData entry, appends name=flag to three strings; two
                // properties A (enforced) and B (not) give "A=True,B=False". RetrieveBCUData later
                // splits these on ',' and '=', so property names must not contain either
                // character.
                string propertyName = entry.Key;
                dynamic propertyValueObject = entry.Value;

                string propertyEnforcement = true.ToString();

                PropertyAccessMode propertyAccessMode = PropertyAccessMode.RD_WR;

                string biosAuthentication = false.ToString();

                Type propertyValueType = propertyValueObject.GetType();
                // The type test is by simple name, so any value whose runtime type is called
                // BCUData is read through dynamic member access.
                if (propertyValueType.Name.Equals("BCUData"))
                {
                    propertyEnforcement = propertyValueObject.propertyEnforcement.ToString();

                    propertyAccessMode = propertyValueObject.propertyAccessMode;

                    biosAuthentication = propertyValueObject.BiosAuthentication.ToString();

                    if (enforcementKeyValueString.Equals(""))
                    {
                        enforcementKeyValueString = string.Format("{0}={1}", propertyName, propertyEnforcement);
                    }
                    else
                    {
                        enforcementKeyValueString = enforcementKeyValueString + "," + string.Format("{0}={1}", propertyName, propertyEnforcement);
                    }

                    if (accessModeKeyValueString.Equals(""))
                    {
                        accessModeKeyValueString = string.Format("{0}={1}", propertyName, propertyAccessMode);
                    }
                    else
                    {
                        accessModeKeyValueString = accessModeKeyValueString + "," + string.Format("{0}={1}", propertyName, propertyAccessMode);
                    }

                    if (biosAuthenticationKeyValueString.Equals(""))
                    {
                        biosAuthenticationKeyValueString = string.Format("{0}={1}", propertyName, biosAuthentication);
                    }
                    else
                    {
                        biosAuthenticationKeyValueString = biosAuthenticationKeyValueString + "," + string.Format("{0}={1}", propertyName, biosAuthentication);
                    }
                }
            }

            // The three strings are replaced on every call so they always match the BCUData
            // entries present now, and they are written before the second pass, which enumerates
            // the same dictionary.
            if (pluginPropertiesDictionary.ContainsKey("EnforcementKeyValueString"))
            {
                pluginPropertiesDictionary["EnforcementKeyValueString"] = enforcementKeyValueString;
            }
            else
            {
                pluginPropertiesDictionary.Add("EnforcementKeyValueString", enforcementKeyValueString);
            }

            if (pluginPropertiesDictionary.ContainsKey("AccessModeKeyValueString"))
            {
                pluginPropertiesDictionary["AccessModeKeyValueString"] = accessModeKeyValueString;
            }
            else
            {
                pluginPropertiesDictionary.Add("AccessModeKeyValueString", accessModeKeyValueString);
            }

            if (pluginPropertiesDictionary.ContainsKey("BiosAuthenticationValueString"))
            {
                pluginPropertiesDictionary["BiosAuthenticationValueString"] = biosAuthenticationKeyValueString;
            }
            else
            {
                pluginPropertiesDictionary.Add("BiosAuthenticationValueString", biosAuthenticationKeyValueString);
            }

            // Second pass: builds one CI property per BCUData or string entry. String entries keep
            // the defaults (enforced, RD_WR, no authentication) and no BIOS names, and they
            // include the stored strings written above, which then take the pass-through branch
            // below.
            foreach (KeyValuePair<string, dynamic> entry in pluginPropertiesDictionary)
            {
                string propertyName = entry.Key;
                dynamic propertyValueObject = entry.Value;

                dynamic propertyValue;

                List<IXVEVO.Manageability.BiosAlias.SettingDefinition> propertyBIOSName = null;

                string propertyEnforcement = true.ToString();

                string biosAuthentication = false.ToString();

                PropertyAccessMode propertyAccessMode = PropertyAccessMode.RD_WR;

                Type propertyValueType = propertyValueObject.GetType();
                if (propertyValueType.Name.Equals("BCUData"))
                {
                    propertyEnforcement = propertyValueObject.propertyEnforcement.ToString();

                    propertyAccessMode = propertyValueObject.propertyAccessMode;

                    propertyValue = propertyValueObject.propertyValue;

                    propertyBIOSName = propertyValueObject.propertyBIOSName;

                    biosAuthentication = propertyValueObject.BiosAuthentication.ToString();

                    // When BCUData carries no BIOS names, the embedded alias file is read again
                    // for this property and the first alias whose Name equals the property name
                    // supplies them; with no match the list stays null.
                    if (propertyBIOSName == null)
                    {
                        Builder theBiosAliasBuilder = new Builder(string.Empty);

                        var aaa = theBiosAliasBuilder.FromEmbeddedAliasFile(true);

                        foreach (var item in aaa)
                        {
                            if (item.Name == propertyName)
                            {
                                propertyBIOSName = item.Settings;
                                break;
                            }

                        }
                    }
                }
                else if (propertyValueType.Name.Equals("String"))
                {
                    // Irregular caller, most likely best effort test
                    propertyValue = propertyValueObject;

                }
                else
                {
                    // continue foreach loop, this is the password e.g.
                    continue;
                }

                // The ignore list is checked only after the value was taken, so ignored entries
                // yield no CI setting and add nothing to the shared put XML.
                if (pluginPropertiesIgnoreList.ContainsKey(propertyName))
                {
                    // Never mind all unauthorized or invalid properties
                    continue;
                }
                {
                    ProviderInfo providerInfo = null;
                    // Only the first provider entry is used; a MIKSiamXml accumulator is created
                    // once under its class name and shared by all properties, each writable one
                    // appending its put XML in GenerateRemediationContent before
                    // GenerateCompleteXMLString consumes it.
                    foreach (KeyValuePair<string, ProviderInfo> line in providerInfoDictionary)
                    {
                        providerInfo = line.Value; // For BCU plugin there's only one provider and this here if is just to get the provider for this plugin since we don't know its name
                        if (!mikCompleteSiamXMLPutProperty.ContainsKey(providerInfo.sProviderClassName))
                        {
                            mikCompleteSiamXMLPutProperty.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                        }
                        break;
                    }
                    if (providerInfo == null)
                    {
                        log.Error("Unable to retrieve the provider information");
                        return ReturnType.FAILURE;
                    }

                    // For Wi-Fi profile template aliases the value's UTF-8 bytes are
                    // base64-encoded, so "ab" becomes "YWI="; that form replaces the raw value in
                    // the pass-through script, discovery arguments and compliance rule, mirroring
                    // the decode in PackagePluginProperties.
                    bool isValueBase64 = Base64SettingNames.Contains(propertyName);
                    string base64Value = isValueBase64 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(propertyValue.ToString())) : string.Empty;

                    MIKSiamXml mikSiamXMLPut_Complete;
                    mikCompleteSiamXMLPutProperty.TryGetValue(providerInfo.sProviderClassName, out mikSiamXMLPut_Complete);

                    // XML String construction for SIAM get assignments BIOS Integration page - page 17 of programmers guide
                    MIKSiamXml mikSiamXMLGet = new MIKSiamXml();
                    // Despite its name, siamXmlPayloadPut below holds this formatted get XML, and
                    // it reaches discovery generation and, as discoveryXMLPayload, remediation
                    // generation.
                    mikSiamXMLGet.CreateSiamGetXml(propertyName);

                    // Both stay fixed for every property: the SIAM value type is "binary" and the
                    // auth string starts empty, to be filled by AuthKeyGeneration.
                    string typeValue = "binary";

                    string authString = "";

                    string siamXmlPayloadPut = FormatXMLString(mikSiamXMLGet.GetXMLString(), true);
                    string remediationSiamXmlPayloadPut = string.Empty;

                    // The event logging script is prefixed to every generated discovery and
                    // remediation script; Debug.Assert checks it only in debug builds.
                    string eventLoggingScript = Resource.GetEmbeddedResourceStreamData("IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1");

                    Debug.Assert(!string.IsNullOrEmpty(eventLoggingScript), "Unable to retrieve embedded resource discovery script IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1");

                    string discoveryScript = "";
                    string remediationScript = "";
                    // Picks the script pair. Stored keys, "Unmanage" or an unmanaged plugin:
                    // discovery echoes the expected value so it always matches the rule, and
                    // remediation exits 0. RD_ONLY: real discovery, and remediation exits 1
                    // without writing. Otherwise the property is writable and gets generated
                    // remediation.
                    if ((addOnPluginPropertiesStoreList.ContainsKey(propertyName) || propertyName.Equals("Unmanage")) | isUnmanagedPlugin)
                    {
                        discoveryScript = string.Format("Write-Host \"{0}\"", (isValueBase64 ? base64Value : propertyValue));

                        remediationScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    }
                    else if (propertyAccessMode == PropertyAccessMode.RD_ONLY)
                    {
                        discoveryScript = eventLoggingScript + psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, propertyName, propertyValue, siamXmlPayloadPut, propertyEnforcement, propertyAccessMode.ToString(), policyGUID, policyVersion, (isValueBase64 ? base64Value : string.Empty));

                        remediationScript = "Write-Output \"1\"\r\n[System.Environment]::Exit(1)";
                    }
                    else
                    {
                        if (propertyAccessMode == PropertyAccessMode.WR_ONLY)
                        {
                            // WR_ONLY cannot be read back, so discovery reports fixed text that
                            // differs from the rule value (unless the value is that very text),
                            // making remediation run on every evaluation.
                            discoveryScript = "Write-Output \"Non-Compliant\"";
                        }
                        else
                        {
                            discoveryScript = eventLoggingScript + psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, propertyName, propertyValue, siamXmlPayloadPut, propertyEnforcement, propertyAccessMode.ToString(), policyGUID, policyVersion, (isValueBase64 ? base64Value : string.Empty));
                        }
                        remediationScript = GenerateRemediationContent(policyGUID, policyVersion, propertyName, propertyValue, base64Password, mikSiamXMLPut_Complete, propertyBIOSName, authString, typeValue, remediationSiamXmlPayloadPut, providerInfo, siamXmlPayloadPut, propertyEnforcement, propertyAccessMode, isValueBase64, base64Value, biosAuthentication, eventLoggingScript);
                    }

                    // A null script aborts with FAILURE, but CI properties already added for
                    // earlier properties stay in ciPropertiesDictionary.
                    if (discoveryScript == null || remediationScript == null)
                    {
                        return ReturnType.FAILURE;
                    }

                    // Creating CI Setting
                    ScriptCISetting ciSetting = new ScriptCISetting(propertyName, CISettingType.SCRIPT, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, discoveryScript, remediationScript);

                    // Compliance means the discovery output equals the value, or its base64 form
                    // for Wi-Fi profile aliases, compared as a string per the setting's data type.
                    CIComplianceRule ciRule = new CIComplianceRule(propertyName, ExpressionOperator.IsEquals, (isValueBase64 ? base64Value : propertyValue));

                    CIProperty<ScriptCISetting> cIProperty = new CIProperty<ScriptCISetting>(ciSetting, ciRule);
                    // Add throws ArgumentException if a CI property with this name is already
                    // present in ciPropertiesDictionary.
                    ciPropertiesDictionary.Add(propertyName, cIProperty);
                }
            }
            // Runs once after all properties so the complete put XML holds every writable property
            // appended during the loop.
            GenerateCompleteXMLString(mikCompleteSiamXMLPutProperty);

            AddUnmanageProperties(pluginPropertiesDictionary, this);

            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Builds the put XML with the password twice: once standalone as this script's SIAM
        /// payload and once appended to the shared accumulator. With P21 keys it signs the actual
        /// BIOS settings and replaces the empty BEAM payload with signed rollback XML; without them
        /// the BEAM payload stays as passed in.
        /// </summary>
        private string GenerateRemediationContent(string policyGUID, string policyVersion, string propertyName, dynamic propertyValue, string base64Password, MIKSiamXml mikCompleteSiamXMLPut, List<IXVEVO.Manageability.BiosAlias.SettingDefinition> propertyBIOSName, string authString, string typeValue, string remediationBeamXmlPayload, ProviderInfo providerInfo, string discoveryXMLPayload, string propertyEnforcement, PropertyAccessMode propertyAccessMode, bool isValueBase64, string base64PropertyValue, string biosAuthenticationRequired, string eventLoggingScript)
        {

            MIKSiamXml mikSiamXMLPut = new MIKSiamXml();
            MIKSiamXml mikSiamXMLPutComplete = new MIKSiamXml();

            // XML String construction for SIAM get assignments BIOS Integration page - page 17 of programmers guide
            mikSiamXMLPut.CreateSiamPutXmlWithPassword(propertyName, propertyValue, base64Password);
            mikCompleteSiamXMLPut.CreateSiamPutXmlWithPassword(propertyName, propertyValue, base64Password);

            string siamXmlPayloadPut = FormatXMLString(mikSiamXMLPut.GetXMLString(), true);

            Dictionary<string, List<authStringProperties>> propertyAuthString = new Dictionary<string, List<authStringProperties>>();

            // Signing happens only when the core reports P21 keys; a fresh propertyAuthString is
            // used each time, so AuthKeyGeneration's Add never meets a duplicate name.
            if (MIKCore.GetInstance().CheckForP21Keys() == MIKResult.SUCCESS)
            {
                AuthKeyGeneration(propertyBIOSName, propertyName, propertyValue.ToString(), authString, propertyAuthString);

                mikSiamXMLPutComplete.CreateSiamPutXMLWithRollBack(propertyAuthString, propertyName, propertyValue, typeValue);

                remediationBeamXmlPayload = FormatXMLString(mikSiamXMLPutComplete.GetXMLString(), true);
            }

            string remediationScript;
            remediationScript = eventLoggingScript + psGenerator.GenerateBEAMPSRemediationContent(featureType, sPluginName, providerInfo, discoveryXMLPayload, siamXmlPayloadPut, remediationBeamXmlPayload, propertyName, propertyValue, propertyEnforcement, propertyAccessMode.ToString(), policyGUID, policyVersion, (isValueBase64 ? base64PropertyValue : string.Empty), biosAuthenticationRequired);

            return remediationScript;
        }

        /// <summary>
        /// This method generates the BEAM signatures for every actual BIOS setting and value of a property.
        /// </summary>
        public Dictionary<string, List<authStringProperties>> AuthKeyGeneration(List<IXVEVO.Manageability.BiosAlias.SettingDefinition> propertyBIOSName, string propertyName, string propertyValue, string authString, Dictionary<string, List<authStringProperties>> propertyAuthString)
        {
            // For every actual BIOS setting, the alias value is expanded into its actual values
            // and each setting/value pair is signed, so 2 settings with 3 values give 6 entries,
            // all stored under propertyName. The value list depends only on name and value, yet it
            // is recomputed per setting. Returns the dictionary it was given.
            BEAMKeyManager KeyManager = BEAMKeyManager.Instance(miksccm);
            List<authStringProperties> tempAuthStringProperties = new List<authStringProperties>();
            foreach (var actualBIOS in propertyBIOSName)
            {
                List<string> biosAliasValueListValue = IXVEVO.Manageability.BiosAlias.AliasUtils.GetActualSettingValueList(propertyName, propertyValue);
                foreach (string actualpropertyValue in biosAliasValueListValue)
                {
                    authStringProperties newAuthStringProperty = new authStringProperties();
                    newAuthStringProperty.actualBIOSName = actualBIOS.Name;
                    newAuthStringProperty.actualBIOSValue = actualpropertyValue;

                    var settingToAuthenticate = new BCUSetting(actualBIOS.Name, actualpropertyValue);
                    var beamKeyDictionary = new Dictionary<BCUSetting, string>();
                    // The signature is read back from the same key after the call, so
                    // GenerateBEAMSignature must write its result into the dictionary it receives.
                    beamKeyDictionary.Add(settingToAuthenticate, newAuthStringProperty.authString);
                    KeyManager.GenerateBEAMSignature(beamKeyDictionary);
                    newAuthStringProperty.authString = beamKeyDictionary[settingToAuthenticate];
                    tempAuthStringProperties.Add(newAuthStringProperty);

                }
            }
            // Dictionary.Add throws if propertyName is already a key in the dictionary passed in.
            propertyAuthString.Add(propertyName, tempAuthStringProperties);

            return propertyAuthString;
        }

        /// <summary>
        /// This methods parses the propertyvalues of BCU plugin created in console.
        /// </summary>
        /// <param name="pluginPropertiesDictionary"></param>
        /// The BCUData Property in dictionary contains all the control information like property enforcement,
        /// property access mode and BIOS authentication
        public override ReturnType PackagePluginProperties(Dictionary<string, dynamic> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            // Control flags come from the stored strings, parsed before the loop; the key list is
            // copied because the loop removes and replaces dictionary entries.
            RetrieveBCUData(pluginPropertiesDictionary, out Dictionary<string, bool> enforcementDictionary, out Dictionary<string, PropertyAccessMode> accessModeDictionary, out Dictionary<string, bool> biosAuthencationDictionary);

            // Changing Dictionary.Key from BCUData to propertyName. Changing Dictionary.Value from BCUData to propertyValue
            List<string> keyList = new List<string>(pluginPropertiesDictionary.Keys);
            foreach (string key in keyList)
            {
                if (addOnPluginPropertiesStoreList.ContainsKey(key))
                {
                    // With removeNonPluginProperties false the stored keys stay, unwrapped, so
                    // InitializeCISettingsDictionary later sees them as plain strings.
                    if (removeNonPluginProperties)
                    {
                        pluginPropertiesDictionary.Remove(key);
                    }
                    continue;
                }

                bool isEnabled;
                // A property missing from any string is logged and gets the same defaults
                // InitializeCISettingsDictionary uses for plain strings: enforced, RD_WR, no BIOS
                // authentication.
                if (!enforcementDictionary.TryGetValue(key, out isEnabled))
                {
                    log.Error("Unable to retrieve enforcement parameter from enforcement dictionary");
                    isEnabled = true;
                }
                PropertyAccessMode accessMode;
                if (!accessModeDictionary.TryGetValue(key, out accessMode))
                {
                    log.Error("Unable to retrieve Access Mode parameter from Access Mode dictionary");
                    accessMode = PropertyAccessMode.RD_WR;
                }
                bool biosAuthentication;
                if (!biosAuthencationDictionary.TryGetValue(key, out biosAuthentication))
                {
                    log.Error("Unable to retrieve enforcement parameter from enforcement dictionary");
                    biosAuthentication = false;
                }
                BCUData propertyValueBCUData = new BCUData(isEnabled, accessMode, biosAuthentication, pluginPropertiesDictionary[key]);

                // Base64 support only implemented for Aliases with specified template
                // We need the "key" to get the SettingDefinition Name, in case the BCU value is just one of the alias aliernatives
                // propertyValueBCUData.propertyValue contains the BCU value is just one of the alias alternatives
                if (Base64SettingNames.Contains(key) && !string.IsNullOrEmpty(propertyValueBCUData.propertyValue))
                {
                    try
                    {
                        var base64Bytes = Convert.FromBase64String(propertyValueBCUData.propertyValue);
                        propertyValueBCUData.propertyValue = Encoding.UTF8.GetString(base64Bytes);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Invalid base64 bcu property value", ex);
                    }
                }
                pluginPropertiesDictionary[key] = propertyValueBCUData;
            }

            RemoveUnmanageProperties(pluginPropertiesDictionary);

            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// This methods helps to get the values from custom class BCUData
        /// </summary>
        /// <param name="pluginPropertiesDictionary"></param>
        /// The stored key/value strings contain the control information like property enforcement,
        /// property access mode and BIOS authentication
        private static void RetrieveBCUData(Dictionary<string, dynamic> pluginPropertiesDictionary, out Dictionary<string, bool> enforcementDictionary, out Dictionary<string, PropertyAccessMode> accessModeDictionary, out Dictionary<string, bool> biosAuthencationDictionary)
        {
            // Retrieving Enforcement Dictionary String
            if (!pluginPropertiesDictionary.TryGetValue("EnforcementKeyValueString", out dynamic enforcementKeyValueString))
            {
                log.Error("Unable to retrieve EnforcementKeyValueString parameter");
                enforcementKeyValueString = "";
            }

            // Retrieving Access Mode Dictionary String
            if (!pluginPropertiesDictionary.TryGetValue("AccessModeKeyValueString", out dynamic accessModeKeyValueString))
            {
                log.Error("Unable to retrieve AccessModeKeyValueString parameter");
                accessModeKeyValueString = "";
            }
            // Retrieving BIOSAuthencation Dictionary String
            if (!pluginPropertiesDictionary.TryGetValue("BiosAuthenticationValueString", out dynamic biosAuthencationKeyValueString))
            {
                log.Error("Unable to retrieve biosAuthencationKeyValueString parameter");
                biosAuthencationKeyValueString = "";
            }
            // Parsing Enforcement Dictionary String
            enforcementDictionary = new Dictionary<string, bool>();
            if (!enforcementKeyValueString.Equals(""))
            {
                string[] listOfEnforcements = enforcementKeyValueString.Split(',');
                foreach (string assignment in listOfEnforcements)
                {
                    string[] keyValue = assignment.Split('=');
                    enforcementDictionary.Add(keyValue[0], Convert.ToBoolean(keyValue[1]));
                }
            }

            // Parsing Access Mode Dictionary String
            accessModeDictionary = new Dictionary<string, PropertyAccessMode>();
            if (!accessModeKeyValueString.Equals(""))
            {
                string[] listOfAccessModes = accessModeKeyValueString.Split(',');
                foreach (string assignment in listOfAccessModes)
                {
                    string[] keyValue = assignment.Split('=');
                    // An unknown access mode name is not an error: it silently becomes RD_WR.
                    var check = Enum.TryParse(keyValue[1], out PropertyAccessMode result);
                    // Safety default is RD_WR
                    if (!check)
                    {
                        result = PropertyAccessMode.RD_WR;
                    }
                    accessModeDictionary.Add(keyValue[0], result);
                }
            }
            // Parsing Bios Authenticatiion Dictionary String
            biosAuthencationDictionary = new Dictionary<string, bool>();
            if (!biosAuthencationKeyValueString.Equals(""))
            {
                string[] listOfBIOSAuthentications = biosAuthencationKeyValueString.Split(',');
                foreach (string assignment in listOfBIOSAuthentications)
                {
                    string[] keyValue = assignment.Split('=');
                    biosAuthencationDictionary.Add(keyValue[0], Convert.ToBoolean(keyValue[1]));
                }
            }
        }

        /// <summary>
        /// Built on first access from the embedded alias file: the names of aliases whose Template
        /// matches the Wi-Fi profile text, ignoring case under the current culture. An empty result
        /// is cached too, so the file is not read again.
        /// </summary>
        public static string[] Base64SettingNames
        {
            get
            {
                if (_base64SettingNames == null)
                {
                    var aliasSettingNames = new List<string>();
                    var theBiosAliasBuilder = new Builder(string.Empty);
                    CollectionOf<AliasSetting> allAliasSettings = theBiosAliasBuilder.FromEmbeddedAliasFile(true);
                    foreach (AliasSetting theAlias in allAliasSettings)
                    {
                        if (!string.IsNullOrEmpty(theAlias.Template)
                         && theAlias.Template.Equals("Preboot Wi-Fi Profile", // PrebootWifiProfileViewModel.AliasDisplayTemplate (004, a UI part SDKCore does not reference)
                                                     StringComparison.CurrentCultureIgnoreCase))
                        {
                            aliasSettingNames.Add(theAlias.Name);
                        }
                    }
                    _base64SettingNames = aliasSettingNames.ToArray();
                }
                return _base64SettingNames;
            }
        }
    }
}
