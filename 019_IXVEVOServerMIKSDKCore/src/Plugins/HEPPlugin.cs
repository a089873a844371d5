/*
 * Builds the configuration-item settings for a hardware-enforced-persistence policy. Every input
 * property not on the ignore list becomes a setting whose discovery script echoes its value.
 * Unless the policy is unmanaged, one more setting carries a PowerShell remediation that runs
 * signed firmware commands. InitializeCISettingsDictionary fills in FeatureType, PolicyGUID and
 * PolicyVersion, takes the first provider, resolves the password, then calls CreateEnableCommands
 * or CreateDeactivateCommand depending on the switch value. Each command takes a fresh counter
 * from NextCounter, and AddSignedCommand signs it and appends it to one shared MIKSiamXml, so the
 * XML lists the commands in the order they are built. NextCounter, AddSignedCommand and IsEnabled
 * are internal static and are also called by PlatformRecoveryPlugin.
 */
using IXVEVO.Server.MIK.Common;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    /// <summary>
    /// Sure Run (Hardware Enforced Persistence) policy. Every input key is stored as a setting whose rule holds its value;
    /// one extra setting, HEPMethodInvoker, carries the signed firmware commands: when enabled the HEP configuration
    /// (CommandType03h), the manifest header (CommandType07h) and the manifest data (CommandType08h); when disabled the
    /// deactivate command (CommandType04h). The command blobs are signed with the stored P21 signing key.
    /// </summary>
    internal class HEPPlugin : MIKPlugin
    {
        /// <summary>
        /// Sets the feature identity and remediation template, then registers the provider through
        /// FillProviderInfo before the password attribute name and add-on keys are set.
        /// </summary>
        public HEPPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.HEP_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK HEP Policy";
            sProgressMessageSubString = "HEP Policy";
            sTemplateResourceNameRemediationScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates.HEP-Remediation.ps1";
            FillProviderInfo();

            sPasswordAttributeName = "withPasswordPlainText";

            // Registers the four keys this plugin adds itself as add-on properties; the value 1 is
            // PropertyValueType.STRING.
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
            addOnPluginPropertiesStoreList.Add("PolicyGUID", 1);
            addOnPluginPropertiesStoreList.Add("PolicyVersion", 1);
            addOnPluginPropertiesStoreList.Add("HEPMethodInvoker", 1);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Dictionary.Add throws ArgumentException when the key is already present, so a
                // second call is logged and the first entry is kept.
                providerInfoDictionary.Add("SW_HPHEPCore", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_HPHEPCore", "exec"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// Returns FAILURE if the generator cannot start, no provider exists, the commands cannot
        /// be built or the remediation is null; otherwise it returns the result of
        /// AddDataToCIPropertiesDictionary.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created once per plugin instance; a positive return from
            // InitializePSGenerator counts as failure and leaves psGenerator set for the next
            // call.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                if (psGenerator.InitializePSGenerator() > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }
            // An empty GUID argument starts a new policy identity; a given one is kept so a
            // re-save updates the same policy.
            pluginPropertiesDictionary["PolicyGUID"] = policyGUID == "" ? Guid.NewGuid().ToString() : policyGUID;
            // The version is bumped on every save: "3" becomes "4", an empty argument gives "1",
            // and a non-numeric string makes Int32.Parse throw FormatException.
            pluginPropertiesDictionary["PolicyVersion"] = policyVersion == "" ? "1" : (Int32.Parse(policyVersion) + 1).ToString();

            ProviderInfo providerInfo = null;
            // Only the first entry is used; FillProviderInfo adds exactly one.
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

            // A password in the properties wins over the baseline's stored password.
            string plainTextPassword = pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName) ? (string)pluginPropertiesDictionary[sPasswordAttributeName] : BaselineHelper.GetBaselinePassword(BaselineHelper.SelectedBaselineConfigurationItem, FeatureType.HEP_POLICY);

            Dictionary<string, PluginComplianceData> complianceData = new Dictionary<string, PluginComplianceData>();
            // This includes the FeatureType, PolicyGUID and PolicyVersion values just written. The
            // discovery script prints the value with its quotes escaped, and the remediation only
            // prints 0 and exits with 0.
            foreach (KeyValuePair<string, object> property in pluginPropertiesDictionary)
            {
                if (pluginPropertiesIgnoreList.ContainsKey(property.Key))
                {
                    continue;
                }
                complianceData.Add(property.Key, new PluginComplianceData(property.Key, property.Value,
                    string.Format("Write-Host \"{0}\"", PSGenerator.EscapeQuotes(string.Format("{0}", property.Value))),
                    "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"));
            }

            // An unmanaged policy keeps only the plain value settings and gets no command setting.
            if (!IsPluginUnmanaged(pluginPropertiesDictionary))
            {
                // 009 names the switch HEPEnabled, the SDK test program HardwareEnforcedPersistence
                object enabledValue = pluginPropertiesDictionary.ContainsKey("HardwareEnforcedPersistence") ? pluginPropertiesDictionary["HardwareEnforcedPersistence"]
                                    : pluginPropertiesDictionary.ContainsKey("HEPEnabled") ? pluginPropertiesDictionary["HEPEnabled"] : null;
                // A missing switch gives null, which IsEnabled treats as disabled, so the
                // deactivate command is built.
                bool enable = IsEnabled(enabledValue);
                // A missing manifest becomes an empty string, which is still compressed, hashed
                // and sent.
                string manifest = pluginPropertiesDictionary.ContainsKey("Manifest") ? string.Format("{0}", pluginPropertiesDictionary["Manifest"]) : "";

                MIKSiamXml execXml;
                // On failure execXml may already hold some commands, but it is not used because
                // the method returns.
                MIKResult result = enable ? CreateEnableCommands(manifest, plainTextPassword, out execXml)
                                          : CreateDeactivateCommand(plainTextPassword, out execXml);
                if (result != MIKResult.SUCCESS)
                {
                    log.Error(string.Format("Unable to create the HEP commands: {0}", result));
                    return ReturnType.FAILURE;
                }

                string invokerValue = enable ? "Enable" : "Disable";
                // The signed exec XML is embedded in the remediation script together with the
                // invoker name and the Enable or Disable value.
                string remediation = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, "", FormatXMLString(execXml.GetXMLString()), "HEPMethodInvoker", invokerValue);
                if (remediation == null)
                {
                    return ReturnType.FAILURE;
                }
                // The discovery script always prints Non-Compliant, which never equals Enable or
                // Disable.
                complianceData.Add("HEPMethodInvoker", new PluginComplianceData("HEPMethodInvoker", invokerValue, "Write-Host \"Non-Compliant\"", remediation));
            }

            return AddDataToCIPropertiesDictionary(complianceData);
        }

        // The pages write Enable/Disable or Enabled/Disabled
        internal static bool IsEnabled(object value)
        {
            // string.Format turns null into an empty string. The comparison is case-sensitive, so
            // "enable", "True" or a boolean true all count as disabled.
            string text = string.Format("{0}", value);
            return text == "Enable" || text == "Enabled";
        }

        /// <summary>
        /// Builds three commands in a fixed order: configuration, manifest header, manifest data.
        /// Only the first two take a counter, so a full run advances the stored counter twice.
        /// </summary>
        private MIKResult CreateEnableCommands(string manifest, string password, out MIKSiamXml execXml)
        {
            execXml = new MIKSiamXml();
            P21Utils p21Utils = new P21Utils(m_MIKSCCM);

            byte[] counter;
            MIKResult result = NextCounter(p21Utils, out counter);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }
            // Each multi-byte field is the little-endian or big-endian form of its P21Data value,
            // following the machine's byte order through BitConverter.
            CommandType03h config = new CommandType03h
            {
                hepCommandCounter = counter,
                hep1stHeartbeatTimeout = BitConverter.GetBytes(P21Data.hep1stHeartbeatTimeout),
                hepHeartbeatTimeout = BitConverter.GetBytes(P21Data.hepHeartbeatTimeout),
                hepRestartMax = BitConverter.GetBytes(P21Data.hepRestartMax),
                flags = P21Data.hepFlags,
                forcedShutdownTimeout = BitConverter.GetBytes(P21Data.hepForcedShutdownTimeout)
            };
            result = AddSignedCommand(execXml, p21Utils, "set-hep-configuration", P21Data.StructureToByteArray(config), password);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }

            // The manifest is UTF-8 encoded and compressed first, so the size and digest below
            // describe the compressed bytes exactly as the data command sends them.
            byte[] manifestData = ManifestHelper.CompressManifest(Encoding.UTF8.GetBytes(manifest));
            result = NextCounter(p21Utils, out counter);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }
            byte[] manifestDigest;
            // The digest is taken over the same manifestData bytes that become the
            // set-hep-manifest-data blob, so the header and the data agree.
            using (SHA256 sha256 = SHA256.Create())
            {
                manifestDigest = sha256.ComputeHash(manifestData);
            }
            CommandType07h manifestHeader = new CommandType07h
            {
                hepManifestCounter = counter,
                hepTotalManifestSize = BitConverter.GetBytes((ushort)manifestData.Length),
                hepSHA256ManifestDigest = manifestDigest
            };
            // The manifest header is signed and added before the data command.
            result = AddSignedCommand(execXml, p21Utils, "set-hep-manifest-info", P21Data.StructureToByteArray(manifestHeader), password);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }

            // CommandType08h is a variable-length array: its blob is the manifest data itself
            return AddSignedCommand(execXml, p21Utils, "set-hep-manifest-data", manifestData, password);
        }

        /// <summary>
        /// Builds one command that takes one counter and carries DEACTIVATE_HEP as a two-byte code.
        /// </summary>
        private MIKResult CreateDeactivateCommand(string password, out MIKSiamXml execXml)
        {
            execXml = new MIKSiamXml();
            P21Utils p21Utils = new P21Utils(m_MIKSCCM);

            byte[] counter;
            MIKResult result = NextCounter(p21Utils, out counter);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }
            CommandType04h command = new CommandType04h
            {
                hepCommand = BitConverter.GetBytes((ushort)HEPCommand.DEACTIVATE_HEP),
                hepCommandCounter = counter
            };
            return AddSignedCommand(execXml, p21Utils, "set-hep-command", P21Data.StructureToByteArray(command), password);
        }

        /// <summary>
        /// Asks P21Utils to advance the stored command counter. The returned decimal string becomes
        /// four bytes; for example "5" gives 05 00 00 00 on a little-endian machine. On failure
        /// counter stays null and the error code is passed on.
        /// </summary>
        internal static MIKResult NextCounter(P21Utils p21Utils, out byte[] counter)
        {
            counter = null;
            string counterString;
            MIKResult result = p21Utils.UpdateP21CommandCounter(out counterString);
            if (result == MIKResult.SUCCESS)
            {
                // Convert.ToUInt32 throws on a non-numeric or negative string.
                counter = BitConverter.GetBytes(Convert.ToUInt32(counterString));
            }
            return result;
        }

        /// <summary>
        /// Signs the raw blob with the stored P21 signing key, then appends one method call to
        /// execXml with data and signature as Base64 and, if given, the password.
        /// </summary>
        internal static MIKResult AddSignedCommand(MIKSiamXml execXml, P21Utils p21Utils, string method, byte[] data, string password)
        {
            byte[] signature;
            MIKResult result = p21Utils.SignP21Data(P21Data.sP21CertificateSKKey, data, out signature);
            if (result != MIKResult.SUCCESS || signature == null)
            {
                // A null signature reported as SUCCESS is turned into FAILED, so callers that
                // check only for SUCCESS still stop.
                return result == MIKResult.SUCCESS ? MIKResult.FAILED : result;
            }
            // The method element is created only after signing succeeds, so a failed signature
            // adds nothing to the XML.
            execXml.CreateSiamExecXml(method);
            execXml.CreateSiamExecXmlMethodParameter("data", Convert.ToBase64String(data));
            execXml.CreateSiamExecXmlMethodParameter("sign", Convert.ToBase64String(signature));
            // An empty or null password leaves the password parameter out.
            if (!string.IsNullOrEmpty(password))
            {
                execXml.CreateSiamExecXmlMethodParameter("password", password);
            }
            return MIKResult.SUCCESS;
        }
    }
}
