/*
 * Builds the configuration-item settings for a platform recovery policy the same way as the HEP
 * plugin: one echoing setting per input property, plus, unless unmanaged, a PRMethodInvoker
 * setting whose remediation runs signed commands. CreateCommands chooses the commands. When
 * recovery is disabled it builds a single deprovision command covering all four provision types.
 * Otherwise it builds, in order, an optional custom agent command, an optional custom OS image
 * command, the configuration command, and, when scheduling is on, a schedule command. Each command
 * takes its own counter from HEPPlugin.NextCounter and is signed through
 * HEPPlugin.AddSignedCommand into one shared MIKSiamXml. The custom location blobs are serialized
 * field by field with the RSA modulus read from a key file, and Value, EnumValue and ByteValue
 * read properties with defaults for missing keys.
 */
using IXVEVO.Server.MIK.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    /// <summary>
    /// Sure Recover (platform recovery) policy. Every input key is stored as a setting whose rule holds its value; one
    /// extra setting, PRMethodInvoker, carries the signed firmware commands built from them: the custom recovery agent
    /// (CommandType20h) and the first custom OS image (CommandType21h) when their location is CUSTOM, the BIOS
    /// configuration flags (CommandType24h), the recovery schedule (CommandType26h) when scheduling is enabled, or the
    /// deprovision command (CommandType23h) when platform recovery is disabled. Blobs are signed with the P21 signing key.
    /// </summary>
    internal class PlatformRecoveryPlugin : MIKPlugin
    {
        /// <summary>
        /// Written right after the counter in every custom location blob.
        /// </summary>
        private static readonly byte[] RecoveryVersion = { 0x60, 0x04 }; // BCD "4.60"

        /// <summary>
        /// Same setup as the HEP plugin with its own feature type, template and invoker key;
        /// FillProviderInfo runs before the add-on keys are registered.
        /// </summary>
        public PlatformRecoveryPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.PLATFORM_RECOVERY_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK Platform Recovery Policy";
            sProgressMessageSubString = "Platform Recovery Policy";
            sTemplateResourceNameRemediationScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates.PlatformRecovery-Remediation.ps1";
            FillProviderInfo();

            sPasswordAttributeName = "withPasswordPlainText";

            // The value 1 is PropertyValueType.STRING.
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
            addOnPluginPropertiesStoreList.Add("PolicyGUID", 1);
            addOnPluginPropertiesStoreList.Add("PolicyVersion", 1);
            addOnPluginPropertiesStoreList.Add("PRMethodInvoker", 1);
        }

        public override void FillProviderInfo()
        {
            try
            {
                // Uses the same provider class and exec method as the HEP plugin; a repeated call
                // makes Add throw, which is logged.
                providerInfoDictionary.Add("SW_HPHEPCore", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "SW_HPHEPCore", "exec"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// Returns FAILURE when the generator, provider, commands or remediation are unavailable;
        /// otherwise it returns the result of AddDataToCIPropertiesDictionary.
        /// </summary>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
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
            // A new GUID is made only when none is passed in; the version goes from "n" to "n+1",
            // or to "1" when empty.
            pluginPropertiesDictionary["PolicyGUID"] = policyGUID == "" ? Guid.NewGuid().ToString() : policyGUID;
            pluginPropertiesDictionary["PolicyVersion"] = policyVersion == "" ? "1" : (Int32.Parse(policyVersion) + 1).ToString();

            ProviderInfo providerInfo = null;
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

            // A password in the properties takes precedence over the baseline's stored one.
            string plainTextPassword = pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName) ? (string)pluginPropertiesDictionary[sPasswordAttributeName] : BaselineHelper.GetBaselinePassword(BaselineHelper.SelectedBaselineConfigurationItem, FeatureType.PLATFORM_RECOVERY_POLICY);

            Dictionary<string, PluginComplianceData> complianceData = new Dictionary<string, PluginComplianceData>();
            foreach (KeyValuePair<string, object> property in pluginPropertiesDictionary)
            {
                if (pluginPropertiesIgnoreList.ContainsKey(property.Key))
                {
                    continue;
                }
                // Each property's discovery script prints its quote-escaped value; its remediation
                // prints 0 and exits with 0.
                complianceData.Add(property.Key, new PluginComplianceData(property.Key, property.Value,
                    string.Format("Write-Host \"{0}\"", PSGenerator.EscapeQuotes(string.Format("{0}", property.Value))),
                    "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"));
            }

            if (!IsPluginUnmanaged(pluginPropertiesDictionary))
            {
                // Only "Enable" or "Enabled" turns recovery on; a missing PlatformRecovery key
                // leads to deprovisioning.
                bool enable = HEPPlugin.IsEnabled(Value(pluginPropertiesDictionary, "PlatformRecovery"));
                MIKSiamXml execXml;
                MIKResult result = CreateCommands(pluginPropertiesDictionary, enable, plainTextPassword, out execXml);
                if (result != MIKResult.SUCCESS)
                {
                    log.Error(string.Format("Unable to create the platform recovery commands: {0}", result));
                    return ReturnType.FAILURE;
                }

                string invokerValue = enable ? "Enable" : "Disable";
                // The signed XML is embedded with the invoker key and its Enable or Disable value.
                string remediation = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, "", FormatXMLString(execXml.GetXMLString()), "PRMethodInvoker", invokerValue);
                if (remediation == null)
                {
                    return ReturnType.FAILURE;
                }
                // Its discovery script always prints Non-Compliant, which never matches the stored
                // value.
                complianceData.Add("PRMethodInvoker", new PluginComplianceData("PRMethodInvoker", invokerValue, "Write-Host \"Non-Compliant\"", remediation));
            }

            return AddDataToCIPropertiesDictionary(complianceData);
        }

        /// <summary>
        /// A missing key and a null value both give an empty string, so callers never see null.
        /// </summary>
        private static string Value(Dictionary<string, object> properties, string key)
        {
            return properties.ContainsKey(key) && properties[key] != null ? string.Format("{0}", properties[key]) : "";
        }

        /// <summary>
        /// An already-typed enum value is returned as is. Otherwise the string form is parsed
        /// ignoring case, so "custom" gives CUSTOM, a numeric string parses to that underlying
        /// value, and a missing or unparsable value gives defaultValue.
        /// </summary>
        private static T EnumValue<T>(Dictionary<string, object> properties, string key, T defaultValue) where T : struct
        {
            if (properties.ContainsKey(key) && properties[key] is T)
            {
                return (T)properties[key];
            }
            T parsed;
            return Enum.TryParse(Value(properties, key), true, out parsed) ? parsed : defaultValue;
        }

        /// <summary>
        /// On any failure execXml is returned with the commands already added; the caller checks
        /// only the result.
        /// </summary>
        private MIKResult CreateCommands(Dictionary<string, object> properties, bool enable, string password, out MIKSiamXml execXml)
        {
            execXml = new MIKSiamXml();
            P21Utils p21Utils = new P21Utils(m_MIKSCCM);
            byte[] counter;
            MIKResult result;

            // When disabled, nothing else is built and one counter is consumed.
            if (!enable)
            {
                result = HEPPlugin.NextCounter(p21Utils, out counter);
                if (result != MIKResult.SUCCESS)
                {
                    return result;
                }
                CommandType23h deprovision = new CommandType23h
                {
                    osRecoveryCounter = counter,
                    provisionType = (byte)(PRProvisionType.CUSTOM_RECOVERY_ENVIRONMENT | PRProvisionType.CUSTOM_OS_IMAGE | PRProvisionType.CONFIGURATION_DATA | PRProvisionType.SCHEDULE_RECOVERY_DATA)
                };
                return HEPPlugin.AddSignedCommand(execXml, p21Utils, "set-os-recovery-deprovision", P21Data.StructureToByteArray(deprovision), password);
            }

            // A missing location defaults to IXVEVO, so no agent command is built unless CUSTOM is
            // chosen explicitly.
            if (EnumValue(properties, "RecoveryAgentImageLocation", PRAgentRecoveryImageLocation.IXVEVO) == PRAgentRecoveryImageLocation.CUSTOM)
            {
                CustomImage agent = new CustomImage { CustomLocationURL = Value(properties, "CustomAgentRecoveryLocation"), Username = Value(properties, "AgentUsername"), Password = Value(properties, "AgentPassword") };
                result = AddCustomLocationCommand(execXml, p21Utils, "set-os-recovery-environment", Value(properties, "CustomAgentKeyForRecoveryPath"), agent, password);
                if (result != MIKResult.SUCCESS)
                {
                    return result;
                }
            }
            // The image command uses the key path from CustomKeyForRecoveryPath, which is separate
            // from the agent's key path.
            if (EnumValue(properties, "RecoveryImageLocation", PRRecoveryImageLocation.IXVEVO) == PRRecoveryImageLocation.CUSTOM)
            {
                // an older policy holds its one image under CustomRecoveryLocation, Username and Password
                CustomImage image = CustomImages(Value(properties, "CustomPlatformImageSourceList")).FirstOrDefault()
                                  ?? new CustomImage { CustomLocationURL = Value(properties, "CustomRecoveryLocation"), Username = Value(properties, "Username"), Password = Value(properties, "Password") };
                // Only the first entry of the image list is sent. An empty list makes
                // FirstOrDefault return null, so the image built from the single-image keys is
                // used instead.
                result = AddCustomLocationCommand(execXml, p21Utils, "set-os-recovery-image", Value(properties, "CustomKeyForRecoveryPath"), image, password);
                if (result != MIKResult.SUCCESS)
                {
                    return result;
                }
            }

            // The configuration command is always built when recovery is enabled and takes the
            // next counter after any custom location commands.
            result = HEPPlugin.NextCounter(p21Utils, out counter);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }
            // Network recovery is always set; secure erase is added only for "Enable" or
            // "Enabled", which makes the flags the OR of the two bits.
            PRBIOSConfigurationFlags biosFlags = PRBIOSConfigurationFlags.ENABLE_NETWORK_BASED_RECOVERY;
            if (HEPPlugin.IsEnabled(Value(properties, "SecureErase")))
            {
                biosFlags |= PRBIOSConfigurationFlags.SECURE_ERASE_UNIT;
            }
            CommandType24h configuration = new CommandType24h
            {
                osRecoveryCounter = counter,
                biosConfigurationFlags = BitConverter.GetBytes((uint)biosFlags),
                reConfigurationFlags = BitConverter.GetBytes((uint)PRREConfigurationFlags.OS_ONLY)
            };
            result = HEPPlugin.AddSignedCommand(execXml, p21Utils, "set-os-recovery-configuration", P21Data.StructureToByteArray(configuration), password);
            // Returns a signing failure, or SUCCESS when scheduling is not enabled, so the
            // schedule command and its counter are skipped.
            if (result != MIKResult.SUCCESS || !HEPPlugin.IsEnabled(Value(properties, "SchedulePlatformRecovery")))
            {
                return result;
            }

            result = HEPPlugin.NextCounter(p21Utils, out counter);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }
            // The day, hour and minute values are each one byte; the window size is always 0.
            CommandType26h schedule = new CommandType26h
            {
                osRecoveryCounter = counter,
                dayOfTheWeek = ByteValue(properties, "DayOfTheWeek"),
                hour = ByteValue(properties, "Hour"),
                minute = ByteValue(properties, "Minute"),
                windowsSize = 0
            };
            return HEPPlugin.AddSignedCommand(execXml, p21Utils, "set-os-recovery-schedule", P21Data.StructureToByteArray(schedule), password);
        }

        // The page's fail-over image list: JSON of CustomImage
        private static List<CustomImage> CustomImages(string json)
        {
            // A JSON null gives an empty list instead of null; malformed JSON makes Newtonsoft
            // throw.
            return JsonConvert.DeserializeObject<List<CustomImage>>(json) ?? new List<CustomImage>();
        }

        /// <summary>
        /// The key is loaded before the counter is taken, so a bad key path returns
        /// INVALID_CERTIFICATE without advancing the stored counter.
        /// </summary>
        private static MIKResult AddCustomLocationCommand(MIKSiamXml execXml, P21Utils p21Utils, string method, string keyPath, CustomImage location, string password)
        {
            IRsaKey recoveryKey = RsaKeyHelper.keyFactory(keyPath);
            if (recoveryKey == null)
            {
                return MIKResult.INVALID_CERTIFICATE;
            }
            byte[] counter;
            MIKResult result = HEPPlugin.NextCounter(p21Utils, out counter);
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }
            // The blob carries the public modulus of the recovery key; the username, password and
            // URL come from the chosen CustomImage.
            byte[] blob = SerializeCustomLocation(counter, recoveryKey.modulus(), location.Username, location.Password, location.CustomLocationURL);
            return HEPPlugin.AddSignedCommand(execXml, p21Utils, method, blob, password);
        }

        // A number, or for DayOfTheWeek a PRDayOfTheWeek; the page writes the days as a PRDayOfTheWeek bit mask. Missing: 0.
        private static byte ByteValue(Dictionary<string, object> properties, string key)
        {
            // Convert.ToByte receives the original object, so a string "14" gives 14, an enum mask
            // gives its numeric value, and a value above 255 throws OverflowException.
            return Value(properties, key) == "" ? (byte)0 : Convert.ToByte(properties[key]);
        }

        // CommandType20h/21h hold variable-length arrays, so they are written field by field in declaration order
        private static byte[] SerializeCustomLocation(byte[] counter, byte[] modulus, string username, string password, string location)
        {
            // Layout: counter (4 bytes), version (2), modulus (256), username length (1),
            // username, password length (1), password, URL. For example, a 4-byte counter,
            // username "ab", an empty password and URL "x" give 4+2+256+1+2+1+0+1 = 267 bytes.
            byte[] user = Encoding.UTF8.GetBytes(username);
            byte[] pass = Encoding.UTF8.GetBytes(password);
            byte[] url = Encoding.UTF8.GetBytes(location);
            // The modulus always takes 256 bytes: a shorter one is padded with trailing zeros, and
            // a longer one is cut to its first 256 bytes.
            byte[] paddedModulus = new byte[256];
            Buffer.BlockCopy(modulus, 0, paddedModulus, 0, Math.Min(modulus.Length, 256));
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(counter, 0, counter.Length);
                stream.Write(RecoveryVersion, 0, RecoveryVersion.Length);
                stream.Write(paddedModulus, 0, paddedModulus.Length);
                stream.WriteByte((byte)user.Length);
                stream.Write(user, 0, user.Length);
                stream.WriteByte((byte)pass.Length);
                stream.Write(pass, 0, pass.Length);
                // The URL has no length prefix; its length is whatever remains of the blob after
                // the password.
                stream.Write(url, 0, url.Length);
                return stream.ToArray();
            }
        }
    }
}
