/*
 * Turns a dictionary of requested provisioning properties into per-setting compliance data. Most
 * entries become trivial echo scripts, while the single command-type entry becomes a signed
 * firmware command plus generated PowerShell remediation. InitializeCISettingsDictionary drives
 * everything: it fills in the feature type, policy GUID and an incremented version, picks the
 * password, then calls one of three Handle methods for the command entry. Each of those builds a
 * data blob through GenerateP21DataBlob, signs it with the stored key and wraps it in an exec XML.
 * The get, lock and optional enable, disable and key-setting XML payloads then go to the PS
 * generator. The provider map filled by FillProviderInfo must hold an entry before settings are
 * built, and the command counter is advanced while the blob is built and read back afterwards for
 * the script.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Common;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using System.Xml.Serialization;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    /// <summary>
    /// All command construction happens inside InitializeCISettingsDictionary; the private helpers
    /// below only return XML or byte data to it.
    /// </summary>
    class P21ProvisionPlugin : MIKPlugin
    {
        /// <summary>
        /// Maps the property names a caller may supply to the exact firmware setting names written
        /// into the generated XML. The parameterless constructor leaves it empty, so the BEAM
        /// lookups would throw KeyNotFoundException on such an instance.
        /// </summary>
        Dictionary<string, string> _beamSupportedPropertyPair = null;

        /// <summary>
        /// Registers provider info and an empty setting map only; the feature type, template names,
        /// password key and store list are set solely by the other constructor.
        /// </summary>
        public P21ProvisionPlugin()
        {
            FillProviderInfo();
            _beamSupportedPropertyPair = new Dictionary<string, string>();
        }

        public P21ProvisionPlugin(MIKSCCM mikSCCM, string sBaselineName = "")
            : base(mikSCCM, sBaselineName)
        {
            // featureType is set first because SetPluginName takes it, and it is later passed to
            // the PS generator and used for the FeatureType property.
            featureType = FeatureType.P21_PROVISION_POLICY;

            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "MIK P21 Provision Policy";

            sProgressMessageSubString = "P21 Provision Policy";

            // The resource names combine the MIKPlugin namespace with the template path, so they
            // only match if the .ps1 templates are embedded under that namespace.
            sTemplateResourceNameDiscoveryScript = typeof(MIKPlugin).Namespace + "." + "Scripts.Templates.P21Provision-Discovery.ps1";
            sTemplateResourceNameRemediationScript = typeof(MIKPlugin).Namespace + "." + "Scripts.Templates.P21Provision-Remediation.ps1";
            FillProviderInfo();

            //To initialize _beamSupportedPropertyPair.
            InitializeBEAMSupportedPropertyPair();


            // A caller may pass the plain-text password under this property key;
            // InitializeCISettingsDictionary falls back to the baseline's stored password when the
            // key is absent.
            sPasswordAttributeName = "withPasswordPlainText";

            // P21MethodInvoker is listed here because the command-type entry is renamed to that
            // key when its generated setting is stored.
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
            addOnPluginPropertiesStoreList.Add("PolicyGUID", 1);
            addOnPluginPropertiesStoreList.Add("PolicyVersion", 1);
            addOnPluginPropertiesStoreList.Add("P21MethodInvoker", 1);

            
        }

        /// <summary>
        /// The values are the exact firmware setting names. Both lookups in
        /// InitializeCISettingsDictionary throw KeyNotFoundException if either key is removed from
        /// this map.
        /// </summary>
        private void InitializeBEAMSupportedPropertyPair()
        {
            _beamSupportedPropertyPair = new Dictionary<string, string>()
            {   { "DoEnableBEAM", "Enhanced BIOS Authentication Mode" },
                { "LocalAccessKey",  "Enhanced BIOS Authentication Mode Local Access Key 1" }
            };
        }

        /// <summary>
        /// Registers the single provider used by every setting. A second call on the same instance
        /// makes Dictionary.Add throw on the duplicate key; that exception is caught and only
        /// logged, so the first entry is kept.
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                providerInfoDictionary.Add("SW_HPHEPCore", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_HPHEPCore", "exec"));

            }

            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        // This method is being used for deploying P21 Provisioning policy.
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The PS generator is created lazily once per instance and reused on later calls. Any
            // result above SUCCESS aborts before the property dictionary is touched.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int retVal = psGenerator.InitializePSGenerator();
                if (retVal > (int)MIKResult.SUCCESS)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // The caller's dictionary is modified in place. FeatureType, PolicyGUID and
            // PolicyVersion are added when missing, so they also become compliance settings in the
            // loop below.
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", (Object)MIKPlugin.GetPluginName(featureType));
            }

            // Read before the loop so that, for an unmanaged plugin, every property, including the
            // command type, takes the plain echo branch and no signed command is built.
            bool isPluginUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);

            // An empty GUID gets a new one. A supplied version is treated as the previous one and
            // incremented, e.g. "3" becomes "4", while an empty version starts at "1". Int32.Parse
            // throws on a non-numeric version.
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
                int intPolicyVersion = Int32.Parse(policyVersion);
                intPolicyVersion++;
                policyVersion = intPolicyVersion.ToString();
            }

            if (!pluginPropertiesDictionary.ContainsKey("PolicyGUID"))
            {
                pluginPropertiesDictionary.Add("PolicyGUID", (Object)policyGUID);
            }

            // Unlike PolicyGUID, an existing PolicyVersion is overwritten so the stored value
            // matches the incremented one; a GUID already in the dictionary wins over the
            // parameter.
            if (!pluginPropertiesDictionary.ContainsKey("PolicyVersion"))
            {
                pluginPropertiesDictionary.Add("PolicyVersion", (Object)policyVersion);
            }
            else
            {
                pluginPropertiesDictionary["PolicyVersion"] = policyVersion;
            }
            // A password in the properties takes precedence; otherwise the one stored on the
            // selected baseline item for this feature is used, and that string goes into whichever
            // exec XML is built.
            string plainTextPassword = pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName) ? (string)pluginPropertiesDictionary[sPasswordAttributeName] : BaselineHelper.GetBaselinePassword(BaselineHelper.SelectedBaselineConfigurationItem, IXVEVO.Server.MIK.SDKCore.FeatureType.P21_PROVISION_POLICY);

            Dictionary<string, PluginComplianceData> ciSettingsdictionaryFromPlugin = new Dictionary<string, PluginComplianceData>();
            // Each remaining property becomes one PluginComplianceData keyed by its name. Add
            // throws ArgumentException if two entries end up under the same key.
            foreach (KeyValuePair<string, dynamic> pluginPropertyObject in pluginPropertiesDictionary)
            {
                string keyName = pluginPropertyObject.Key;
                if (pluginPropertiesIgnoreList.ContainsKey(keyName))
                {
                    continue;
                }

                ProviderInfo providerInfo = null;

                // Takes the first provider entry only, which is the sole one FillProviderInfo
                // registers. An empty map fails the whole call.
                foreach (KeyValuePair<string, ProviderInfo> providerInfoPair in providerInfoDictionary)
                {
                    providerInfo = providerInfoPair.Value;
                    break;
                }

                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }

                dynamic keyValue = pluginPropertyObject.Value;
                // Holds the text "False" and is passed unchanged to the remediation generator.
                string compareDataType = false.ToString();
                // Metadata entries, and every entry of an unmanaged plugin, get a detection script
                // that prints the value and a remediation that writes 0 and exits with code 0.
                if (keyName.Equals("FeatureType") || keyName.Equals("Unmanage") || isPluginUnmanaged)
                {
                    string keyValueStr = string.Format("Write-Host \"{0}\"", keyValue);
                    string temp = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    ciSettingsdictionaryFromPlugin.Add(keyName, new PluginComplianceData(keyName, keyValue, keyValueStr, temp));
                }
                else if (keyName.Equals("P21CommandType"))
                {
                    // The command-type entry is stored as-is first; the generated command is added
                    // separately under the P21MethodInvoker key further down.
                    string keyValueStr = string.Format("Write-Host \"{0}\"", keyValue);
                    string temp = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    ciSettingsdictionaryFromPlugin.Add(keyName, new PluginComplianceData(keyName, keyValue, keyValueStr, temp));

                    // The command may arrive as the enum itself or as its exact name string. Any
                    // other type or spelling fails the whole call rather than skipping the entry.
                    string valueType = keyValue.GetType().Name;
                    P21Commands commandType;
                    if (valueType.Equals("P21Commands"))
                    {
                        commandType = (P21Commands)keyValue;
                    }
                    else if (valueType.Equals("String"))
                    {
                        string commandString = keyValue as string;
                        switch (commandString)
                        {
                            case "INITIAL_PROVISION":
                                {
                                    commandType = P21Commands.INITIAL_PROVISION;
                                    break;
                                }
                            case "UPDATE_PROVISION":
                                {
                                    commandType = P21Commands.UPDATE_PROVISION;
                                    break;
                                }
                            case "DE_PROVISION":
                                {
                                    commandType = P21Commands.DE_PROVISION;
                                    break;
                                }
                            default:
                                {
                                    log.Error("Invalid command");
                                    return ReturnType.FAILURE;
                                }
                        }
                    }
                    else
                    {
                        log.Error("Invalid command");
                        return ReturnType.FAILURE;
                    }

                    MIKSiamXml mikSiamXmlExec;
                    string commandText;

                    // Each command yields an exec XML, and a failure from its Handle method aborts
                    // the call. An unrecognised enum value skips the rest of this entry, so no
                    // P21MethodInvoker setting is added.
                    switch (commandType)
                    {
                        case P21Commands.INITIAL_PROVISION:
                            {
                                MIKResult mikRes = HandleInitialP21Provision(plainTextPassword, out mikSiamXmlExec);

                                if (mikRes != MIKResult.SUCCESS)
                                {
                                    return ReturnType.FAILURE;
                                }

                                // The key and value are swapped so the generated setting is stored
                                // under P21MethodInvoker with a readable label, while commandText
                                // carries the formatted exec XML.
                                keyName = "P21MethodInvoker";
                                keyValue = "Initial Provision";
                                commandText = FormatXMLString(mikSiamXmlExec.GetXMLString());

                                break;
                            }
                        case P21Commands.UPDATE_PROVISION:
                            {
                                MIKResult mikRes = HandleUpdateP21Provision(plainTextPassword, out mikSiamXmlExec);

                                if (mikRes != MIKResult.SUCCESS)
                                {
                                    return ReturnType.FAILURE;
                                }

                                keyName = "P21MethodInvoker";
                                keyValue = "Update Provision";
                                commandText = FormatXMLString(mikSiamXmlExec.GetXMLString());

                                break;
                            }
                        case P21Commands.DE_PROVISION:
                            {
                                MIKResult mikRes = HandleP21Deprovision(plainTextPassword, out mikSiamXmlExec);

                                if (mikRes != MIKResult.SUCCESS)
                                {
                                    return ReturnType.FAILURE;
                                }

                                keyName = "P21MethodInvoker";
                                keyValue = "De-Provision";
                                commandText = FormatXMLString(mikSiamXmlExec.GetXMLString());

                                break;
                            }
                        default:
                            {
                                continue;
                            }
                    }

                    // Generating detect script for P21 method invoker

                    MIKSiamXml mikSiamXmlGet = new MIKSiamXml();
                    // The formatted get XML for the Provisioned attribute is handed to the
                    // remediation generator together with the exec XML.
                    string getAttribute = "Provisioned";

                    mikSiamXmlGet.CreateSiamGetXml(getAttribute);
                    string getXML = FormatXMLString(mikSiamXmlGet.GetXMLString());

                    // Fixed detection content for the command setting; only the remediation
                    // content passed as the fourth argument varies with the command and options.
                    string complianceItemScriptContent = string.Format("Write-Host \"Non-Compliant\"");
                    string authString = string.Empty;

                    Dictionary<string, List<authStringProperties>> authStringPropertyPair = new Dictionary<string, List<authStringProperties>>();
                    var valueType1 = "binary";
                    MIKCore mikCore = MIKCore.GetInstance();

                    MIKSiamXml putXmlDetect = new MIKSiamXml();
                    // The lock payload writes an empty value to Local Access Key 1. It carries the
                    // BCU baseline password only when one exists, because an empty string selects
                    // the password-less put.
                    string bcuPlainTextPassword = BaselineHelper.GetBaselinePassword(BaselineHelper.SelectedBaselineConfigurationItem, FeatureType.BCU_POLICY);
                    if (bcuPlainTextPassword == "")
                    {
                        putXmlDetect.CreateSiamPutXml("Enhanced BIOS Authentication Mode Local Access Key 1", "");
                    }
                    else
                    {
                        putXmlDetect.CreateSiamPutXmlWithPassword("Enhanced BIOS Authentication Mode Local Access Key 1", "", bcuPlainTextPassword);
                    }
                    
                    string PutXMLLockLAK = FormatXMLString(putXmlDetect.GetXMLString());

                    P21Utils p21Utils = new P21Utils(m_MIKSCCM);

                    // Read after the Handle method has already run GenerateP21DataBlob, which
                    // called UpdateP21CommandCounter. The script therefore gets the counter as it
                    // stands after that update, as a string.
                    string counterValue;
                    p21Utils.RetrieveP21CommandCounter(out counterValue);

                    byte[] base64rsaParameters;
                    // The public modulus of the key stored under sP21CertificateSKKey is reversed
                    // in place before Base64 encoding. The script thus gets the bytes in the
                    // opposite order from GetPublicKeyModulus; e.g. {01,02,03} becomes {03,02,01}.
                    MIKResult modulusRes = p21Utils.GetPublicKeyModulus(P21Data.sP21CertificateSKKey, out base64rsaParameters);
                    if (modulusRes != MIKResult.SUCCESS)
                    {
                        log.Error("Unable to retrieve the public key modulus");
                        return ReturnType.FAILURE;
                    }
                    Array.Reverse(base64rsaParameters);

                    string PublicKeyModulusBase64 = Convert.ToBase64String(base64rsaParameters);
                    //Change : Handle Enable =false, BEAM mode is already enabled and user rejects BEAM mode warnings
                    if (pluginPropertiesDictionary.ContainsKey("DoEnableBEAM") && mikCore.CheckForP21Keys() == MIKResult.SUCCESS)
                    {
                        // Only the exact string "Enable" maps to isfoundTrue; any other value,
                        // such as "Disable", maps to isfoundFalse.
                        string doEnableBEAMValue = pluginPropertiesDictionary["DoEnableBEAM"] == "Enable" ? isfoundTrue : isfoundFalse;
                        var putMode = _beamSupportedPropertyPair["DoEnableBEAM"];
                        var beamKeyManager = BEAMKeyManager.Instance(m_MIKSCCM);

                        // Both the enable and the disable payload are always built, each signed
                        // for its own value, starting from the same empty authString.
                        string putXMLEnableBEAM = CreateSiamXMLPayload(putMode, authString, beamKeyManager, valueType1, "Enable");
                        string putXMLDisableBEAM = CreateSiamXMLPayload(putMode, authString, beamKeyManager, valueType1, "Disable");
                        var putXMLSetLAK = string.Empty;
                        // The local-access payload is added only when LocalAccessKey is present.
                        // It uses authStringPropertyPair, which is created fresh for this command
                        // entry, so its single Add cannot collide.
                        if (pluginPropertiesDictionary.ContainsKey("LocalAccessKey"))
                        {
                            var mikSiamLAKXml = new MIKSiamXml();

                            var localAccessMode = _beamSupportedPropertyPair["LocalAccessKey"];
                            string localAccessValue = pluginPropertiesDictionary["LocalAccessKey"];
                            BCUSetting localAccessKey = new BCUSetting(localAccessMode, localAccessValue);
                            List<authStringProperties> authStringList = new List<authStringProperties>();

                            Dictionary<BCUSetting, string> bcuSettingAuthStringPair = new Dictionary<BCUSetting, string>();
                            authStringProperties stringProperties = new authStringProperties
                            {
                                actualBIOSName = localAccessMode,
                                actualBIOSValue = localAccessValue
                            };
                            // The empty auth string is put in the map, and the code reads the
                            // signature back from that same entry once GenerateBEAMSignature
                            // returns.
                            bcuSettingAuthStringPair.Add(localAccessKey, authString);
                            beamKeyManager.GenerateBEAMSignature(bcuSettingAuthStringPair);
                            stringProperties.authString = bcuSettingAuthStringPair[localAccessKey];
                            authStringList.Add(stringProperties);
                            authStringPropertyPair.Add(localAccessMode, authStringList);
                            mikSiamLAKXml.CreateSiamPutXMLWithRollBack(authStringPropertyPair, localAccessMode, localAccessValue, valueType1);

                            putXMLSetLAK = FormatXMLString(mikSiamLAKXml.GetXMLString());
                        }
                        // The remediation content receives every payload plus the counter and
                        // reversed modulus. Many arguments are plain strings, so their order must
                        // match GeneratePSRemediationContent exactly.
                        temp = psGenerator.GeneratePSRemediationContent(
                            featureType, sPluginName, providerInfo, getXML, commandText, keyName, keyValue, compareDataType, policyGUID, policyVersion, isfoundTrue, doEnableBEAMValue, putXMLEnableBEAM, putXMLDisableBEAM, putXMLSetLAK, PutXMLLockLAK, counterValue, PublicKeyModulusBase64);
                    }
                    else
                    {
                        temp = psGenerator.GeneratePSRemediationContent(
                            featureType, sPluginName, providerInfo, getXML, commandText, keyName, keyValue, compareDataType, policyGUID, policyVersion, isfoundFalse, isfoundFalse, "", "", "", PutXMLLockLAK, counterValue, PublicKeyModulusBase64);

                    }
                    // Stored under P21MethodInvoker rather than P21CommandType, so the command
                    // entry contributes two settings in total.
                    ciSettingsdictionaryFromPlugin.Add(keyName, new PluginComplianceData(keyName, keyValue, complianceItemScriptContent, temp));
                }
                else
                {

                    // An empty value is replaced by the text NULL, so the detection script prints
                    // a visible word instead of an empty string.
                    if (keyValue.Equals(""))
                        keyValue = "NULL";

                    string keyValueStr = string.Format("Write-Host \"{0}\"", keyValue);
                    string temp = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                    ciSettingsdictionaryFromPlugin.Add(keyName, new PluginComplianceData(keyName, keyValue, keyValueStr, temp));
                }
            }

            // Settings reach the CI dictionary only in this one call, so nothing is added when any
            // earlier step returned FAILURE.
            return AddDataToCIPropertiesDictionary(ciSettingsdictionaryFromPlugin);
        }

        /// <summary>
        /// Pairs one setting and value with the given auth string, calls GenerateBEAMSignature, and
        /// uses the entry's resulting string as the auth string in a put with rollback. For
        /// example, ("Enhanced BIOS Authentication Mode", "Enable") produces the enable payload.
        /// </summary>
        private string CreateSiamXMLPayload (string putBeamModeSetting, string authString, BEAMKeyManager beamKeyManager, string typeValue, string settingValue)
        {
            Dictionary<string, List<authStringProperties>> authStringPropertyPair = new Dictionary<string, List<authStringProperties>>();
            //For BEAM mode
            BCUSetting beamMode = new BCUSetting(putBeamModeSetting, settingValue);
            List<authStringProperties> authStringList = new List<authStringProperties>();
            Dictionary<BCUSetting, string> bcuSettingAuthStringPair = new Dictionary<BCUSetting, string>();
            authStringProperties stringProperties = new authStringProperties()
            {
                actualBIOSName = putBeamModeSetting,
                actualBIOSValue = settingValue
            };
            bcuSettingAuthStringPair.Add(beamMode, authString);
            beamKeyManager.GenerateBEAMSignature(bcuSettingAuthStringPair);
            stringProperties.authString = bcuSettingAuthStringPair[beamMode];
            authStringList.Add(stringProperties);
            authStringPropertyPair.Add(putBeamModeSetting, authStringList);
            MIKSiamXml mikSiamXmlPutXml = new MIKSiamXml();
            mikSiamXmlPutXml.CreateSiamPutXMLWithRollBack(authStringPropertyPair, putBeamModeSetting, settingValue, typeValue);
            return FormatXMLString(mikSiamXmlPutXml.GetXMLString());
        }

        /// <summary>
        /// Needs the certificate stored under sP21CertificateKEKey, a data blob carrying the
        /// signing key's modulus, and a signature of that blob made with the same KEK. The password
        /// parameter is always included, even when empty.
        /// </summary>
        private MIKResult HandleInitialP21Provision(string plainTextPassword, out MIKSiamXml mikSiamXmlExec)
        {
            mikSiamXmlExec = null;
            if (m_MIKSCCM == null)
            {
                log.Error("SCCM Connection object is not present");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }


            mikSiamXmlExec = new MIKSiamXml();

            P21Utils p21Utils = new P21Utils(m_MIKSCCM);
            byte[] kekCertificate;
            // A missing certificate returns its failure code with mikSiamXmlExec already created
            // but holding no exec element.
            MIKResult mikRes = p21Utils.RetrieveP21Certificate(P21Data.sP21CertificateKEKey, out kekCertificate);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }
            X509Certificate x509Certificate = new X509Certificate(kekCertificate);
            // Initial provision must send the public certificate of the KEK pair
            byte[] certificateBytes = x509Certificate.Export(X509ContentType.Cert);
            string certificateBytesString = Convert.ToBase64String(certificateBytes);


            byte[] p21DataBlob;
       
            // resetSignKey is false, so the blob carries the real modulus of the signing key.
            mikRes = GenerateP21DataBlob(false, out p21DataBlob);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }
            string p21DataBlobString = Convert.ToBase64String(p21DataBlob);

            byte[] signedDataBlob;
            mikRes = p21Utils.SignP21Data(P21Data.sP21CertificateKEKey, p21DataBlob, out signedDataBlob);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }
            String p21SignedDataBlob = Convert.ToBase64String(signedDataBlob);

            // The exec element is created before its parameters are appended, in kek, data, sign,
            // password order.
            String execCommand = "set-blackjack-initial-provision";
            mikSiamXmlExec.CreateSiamExecXml(execCommand);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("kek", certificateBytesString);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("data", p21DataBlobString);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", p21SignedDataBlob);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("password", plainTextPassword);

            return MIKResult.SUCCESS;
        }
        /// <summary>
        /// Builds the same exec XML as initial provisioning but without the kek certificate, and
        /// leaves out the password parameter when it is empty.
        /// </summary>
        private MIKResult HandleUpdateP21Provision(string plainTextPassword, out MIKSiamXml mikSiamXmlExec)
        {
            mikSiamXmlExec = null;
            if (m_MIKSCCM == null)
            {
                log.Error("SCCM Connection object is not present");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }


            mikSiamXmlExec = new MIKSiamXml();

            P21Utils p21Utils = new P21Utils(m_MIKSCCM);
           

            byte[] p21DataBlob;
            MIKResult mikRes = GenerateP21DataBlob(false, out p21DataBlob);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }

            string p21DataBlobString = Convert.ToBase64String(p21DataBlob);

            byte[] signedDataBlob;
            mikRes = p21Utils.SignP21Data(P21Data.sP21CertificateKEKey, p21DataBlob, out signedDataBlob);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }
            String p21SignedDataBlob = Convert.ToBase64String(signedDataBlob);

            String execCommand = "set-blackjack-update-provision";
            mikSiamXmlExec.CreateSiamExecXml(execCommand);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("data", p21DataBlobString);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", p21SignedDataBlob);
            // An empty password omits the parameter entirely rather than sending an empty value; a
            // null password would throw at Equals.
            if (!plainTextPassword.Equals(""))
                mikSiamXmlExec.CreateSiamExecXmlMethodParameter("password", plainTextPassword);

            return MIKResult.SUCCESS;
        }
        /// <summary>
        /// Unlike the other two commands, the blob is generated with resetSignKey true, and a
        /// signing failure is returned to the caller.
        /// </summary>
        private MIKResult HandleP21Deprovision(string plainTextPassword, out MIKSiamXml mikSiamXmlExec)
        {
            mikSiamXmlExec = null;
            if (m_MIKSCCM == null)
            {
                log.Error("SCCM Connection object is not present");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }


            mikSiamXmlExec = new MIKSiamXml();

            P21Utils p21Utils = new P21Utils(m_MIKSCCM);

            byte[] p21DataBlob;
            MIKResult mikRes = GenerateP21DataBlob(true, out p21DataBlob);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }

            string p21DataBlobString = Convert.ToBase64String(p21DataBlob);

            byte[] signedDataBlob;
            mikRes = p21Utils.SignP21Data(P21Data.sP21CertificateKEKey, p21DataBlob, out signedDataBlob);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }
            String p21SignedDataBlob = Convert.ToBase64String(signedDataBlob);

            String execCommand = "set-blackjack-deprovision";
            mikSiamXmlExec.CreateSiamExecXml(execCommand);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("data", p21DataBlobString);
            mikSiamXmlExec.CreateSiamExecXmlMethodParameter("sign", p21SignedDataBlob);
            if (!plainTextPassword.Equals(""))
                mikSiamXmlExec.CreateSiamExecXmlMethodParameter("password", plainTextPassword);

            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Serializes a CommandType12h holding the freshly updated command counter and a modulus
        /// array: the signing key's real modulus, or a zero-filled array when resetSignKey is true.
        /// </summary>
        private MIKResult GenerateP21DataBlob(bool resetSignKey, out byte[] dataBlob)
        {
            dataBlob = null;
            P21Utils utils = new P21Utils(m_MIKSCCM);

            CommandType12h cmd31 = new CommandType12h();
            string commandCounterStr;
            MIKResult mikRes =  utils.UpdateP21CommandCounter(out commandCounterStr);
            if (mikRes != MIKResult.SUCCESS)
            {
                return mikRes;
            }

            // The counter string is parsed to Int32 and turned into four bytes in machine byte
            // order; on little-endian hardware "5" becomes {05,00,00,00}. A non-numeric counter
            // makes Convert.ToInt32 throw.
            byte[] p21CounterByteArray = BitConverter.GetBytes(Convert.ToInt32(commandCounterStr));
            byte[] signPublicKeyModulus;

            if (!resetSignKey)
            {
                mikRes = utils.GetPublicKeyModulus(P21Data.sP21CertificateSKKey, out signPublicKeyModulus);
                if (mikRes != MIKResult.SUCCESS)
                {
                    return mikRes;
                }
            }
            else
            {
                // The deprovision blob gets a zero-filled 256-byte array in place of the modulus.
                signPublicKeyModulus = new byte[256];
            }

            {
                // StructureToByteArray turns the filled struct into the blob that each Handle
                // method Base64-encodes and signs.
                cmd31.p21Counter = p21CounterByteArray;
                cmd31.p21SignPublicKeyModulus = signPublicKeyModulus;
                dataBlob = P21Data.StructureToByteArray(cmd31);
                return MIKResult.SUCCESS;
            }
        }

    }
}
