/*
 * Drives CSMInformationManager end to end against a MIKCore site. Each test starts with Site and
 * creates an empty baseline with a unique name. It then saves the plug-in dictionaries into that
 * baseline and reads them back into a manager seeded with different defaults, so that loaded
 * values can be told apart from defaults. The Sure Recover test also pulls the base64 blobs out of
 * the stored scripts and rules and decodes them. The last test checks that a baseline without a
 * client security policy fails to load and leaves the defaults in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
using Newtonsoft.Json;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.ClientSecurity.Tests
{
    /// <summary>
    /// CSMInformationManager saving the plug-in's dictionaries into a baseline through MIKCore (against the site
    /// stand-in, set up as in IXVEVO.SDKCore.Tests) and loading them back for edit.
    /// </summary>
    public class PolicyTests
    {
        /// <summary>
        /// Returns the MIKCore singleton after two setup steps. It writes a server name and site
        /// code under a CurrentUser registry key, then stores the signing and key-enforcement
        /// certificate files from the Data folder next to the test binaries, each with an empty
        /// SecureString password. The asserts stop a test during setup if either certificate is
        /// refused, rather than letting it fail later during a save.
        /// </summary>
        private static MIKCore Site()
        {
            // CreateSubKey opens the key when it already exists, so repeated runs just overwrite
            // the two values.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            // The instance is obtained only after the registry values are written, so they are
            // already present at that point.
            MIKCore core = MIKCore.GetInstance();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            Assert.Equal(MIKResult.SUCCESS, core.StoreP21Certificate(P21Certificate.SIGN, Path.Combine(data, "sign.pfx"), new System.Security.SecureString()));
            Assert.Equal(MIKResult.SUCCESS, core.StoreP21Certificate(P21Certificate.KEY_ENFORCEMENT, Path.Combine(data, "kek.pfx"), new System.Security.SecureString()));
            return core;
        }

        /// <summary>
        /// Builds a new set of dictionaries for the client security, HEP, platform recovery and
        /// pre-boot features on every call; the sets differ only in PinMinLength. Separate calls
        /// therefore never share dictionary objects. The HEP manifest is read from HEPManifest.xml
        /// in the test output folder, and the pre-boot entry has empty key paths with the
        /// CreatePackage command.
        /// </summary>
        private static Dictionary<FeatureType, Dictionary<string, object>> PluginDictionaries(string pinMinLength)
        {
            return new Dictionary<FeatureType, Dictionary<string, object>>
            {
                { FeatureType.ClientSecurity, new Dictionary<string, object> { { "MFAWindowsLogonEnabled", "True" }, { "LogonPolicyAdmin", "1,4,16,32,2,640,4096" }, { "PinMinLength", pinMinLength }, { "PasswordBypassMaxAttempts", (uint)5 } } },
                { FeatureType.HEP, new Dictionary<string, object> { { "HEPEnabled", "Enabled" }, { "Manifest", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml")) } } },
                { FeatureType.PlatformRecovery, new Dictionary<string, object> { { "PlatformRecovery", "Disable" } } },
                { FeatureType.PreBootAuthentication, new Dictionary<string, object> { { "SigningKeyPath", "" }, { "KEKeyCertificatePath", "" }, { "P21CommandType", P21Commands.CreatePackage } } },
            };
        }

        [Fact]
        public void SavedPolicy_LoadsBackForEdit_AndAnEditIsSavedIntoTheSameBaseline()
        {
            MIKCore core = Site();
            // Eight hex characters of a new GUID give the baseline a distinct name, so separate
            // runs do not share a baseline.
            Assert.Equal(MIKResult.SUCCESS, core.CreateEmptyBaseline("Client Security " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));

            // the baseline already holds a P21 policy (as when the BIOS password plug-in made it): the save modifies it
            Assert.Equal(MIKResult.SUCCESS, core.CreatePolicy(FeatureType.PreBootAuthentication, baseline, PluginDictionaries("5")[FeatureType.PreBootAuthentication]));
            // The manager gets its own dictionaries, and SavePolicy is handed a second set with
            // the same values. The last argument is false on this first save and true on the later
            // save into the same baseline.
            var created = new CSMInformationManager(PluginDictionaries("5"));
            // The failed list is joined into the assertion message, so a failing save names what
            // it could not write.
            Assert.True(created.SavePolicy(core, baseline, PluginDictionaries("5"), out List<string> failed, false), string.Join(",", failed));

            // Seeded with PinMinLength 4, so the value can only become 5 if RetrievePolicy
            // actually loaded it from the baseline.
            var edit = new CSMInformationManager(PluginDictionaries("4"));
            Assert.True(edit.RetrievePolicy(core, baseline, out failed), string.Join(",", failed));
            // Values are compared through ToString, so the check does not depend on the runtime
            // type of the loaded object.
            Assert.Equal("5", edit[FeatureType.ClientSecurity]["PinMinLength"].ToString());
            Assert.Equal("1,4,16,32,2,640,4096", edit[FeatureType.ClientSecurity]["LogonPolicyAdmin"].ToString());
            // Only a substring of the manifest is checked, so its stored form may differ from the
            // file as long as that entry survives.
            Assert.Contains("csagent.exe", edit[FeatureType.HEP]["Manifest"].ToString());

            // PinMinLength goes from 5 to 6 and is saved through the manager that loaded the
            // policy, with true as the last argument.
            Dictionary<FeatureType, Dictionary<string, object>> changed = PluginDictionaries("6");
            Assert.True(edit.SavePolicy(core, baseline, changed, out failed, true), string.Join(",", failed));
            // A third manager, again seeded with 4, must read 6. This shows the second save
            // replaced the value in the same baseline.
            var reread = new CSMInformationManager(PluginDictionaries("4"));
            Assert.True(reread.RetrievePolicy(core, baseline, out failed));
            Assert.Equal("6", reread[FeatureType.ClientSecurity]["PinMinLength"].ToString());
        }

        [Fact]
        public void SureRecoverPolicy_SignsThePagesImageAndAgentLocations_AndLoadsThemBackWithTheirPasswords()
        {
            MIKCore core = Site();
            // A distinct baseline for this test, named with the same GUID-suffix scheme.
            Assert.Equal(MIKResult.SUCCESS, core.CreateEmptyBaseline("Sure Recover " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));
            // The kek.pfx file that Site stores as a certificate also serves as the key file for
            // both the image and the agent locations; its path is expected back unchanged after
            // loading.
            string recoveryKey = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "kek.pfx");
            // the keys PlatformRecovery.xaml.cs PopulatePluginDictionaryFromUI writes
            var page = new Dictionary<string, object>
            {
                { "PlatformRecovery", "Enable" }, { "SchedulePlatformRecovery", "Disable" }, { "DayOfTheWeek", "None" }, { "Hour", "9" }, { "Minute", "15" }, { "SecureErase", "Enable" },
                { "RecoveryImageLocation", PRRecoveryImageLocation.CUSTOM }, { "CustomKeyForRecoveryPath", recoveryKey },
                { "CustomPlatformImageSourceList", JsonConvert.SerializeObject(new[] { new CustomImage { CustomLocationURL = "http://images.lab.example/os", Username = "imageuser", Password = "ImagePassw0rd" }, new CustomImage { CustomLocationURL = "http://backup.lab.example/os" } }, Formatting.Indented) },
                { "RecoveryAgentImageLocation", PRAgentRecoveryImageLocation.CUSTOM }, { "CustomAgentRecoveryLocation", "http://agent.lab.example/re" },
                { "CustomAgentKeyForRecoveryPath", recoveryKey }, { "AgentUsername", "agentuser" }, { "AgentPassword", "AgentPassw0rd" },
            };
            // The OS recovery page is added to the usual four dictionaries. Its image list is a
            // JSON array of two images: the first has a username and password, the second only a
            // location.
            Dictionary<FeatureType, Dictionary<string, object>> dictionaries = PluginDictionaries("5");
            dictionaries[FeatureType.OSRecovery] = page;

            // The same dictionaries act both as the manager's defaults and as the data saved, with
            // false as the last argument, as in the first save of the other test.
            Assert.True(new CSMInformationManager(dictionaries).SavePolicy(core, baseline, dictionaries, out List<string> failed, false), string.Join(",", failed));

            // Fetches the configuration item the save created for the platform recovery policy. It
            // then gathers every text that item holds: the discovery and remediation scripts of
            // each script setting, and the constant second operand of each rule (null where the
            // operand is not a constant).
            ConfigurationItem item = core.GetSpecificConfigurationItemFromBaseline(FeatureType.PLATFORM_RECOVERY_POLICY, baseline).configurationItem;
            var stored = new StringBuilder();
            foreach (ScriptSetting setting in item.Settings.ChildSimpleSettings.OfType<ScriptSetting>())
            {
                stored.AppendLine(setting.DiscoveryScript.Script).AppendLine(setting.RemediationScript.Script);
            }
            foreach (Rule rule in item.Rules)
            {
                stored.AppendLine((rule.SecondOperand as ConstantValue)?.Value);
            }
            // the signed blobs (base64 in the exec XML): the agent's and the first image's location with their credentials
            string blobs = string.Join("|", Regex.Matches(stored.ToString(), "[A-Za-z0-9+/]{300,}={0,2}").Cast<Match>().Select(blob => Encoding.UTF8.GetString(Convert.FromBase64String(blob.Value))));
            // Runs of at least 300 base64 characters, with up to two padding signs, are decoded as
            // UTF-8 and joined with a bar. The expected text is the username, a carriage return,
            // the password, and then the location with no separator, so any change of field order
            // or separator inside the blob fails here.
            Assert.Contains("agentuser\u000dAgentPassw0rdhttp://agent.lab.example/re", blobs);
            // The second image has no credentials, and its location is not looked for among the
            // blobs.
            Assert.Contains("imageuser\u000dImagePassw0rdhttp://images.lab.example/os", blobs);

            // The reloading manager starts with PinMinLength 4 and an empty OS recovery
            // dictionary, so every key read below must come from the baseline.
            Dictionary<FeatureType, Dictionary<string, object>> defaults = PluginDictionaries("4");
            defaults[FeatureType.OSRecovery] = new Dictionary<string, object>();
            var edit = new CSMInformationManager(defaults);
            Assert.True(edit.RetrievePolicy(core, baseline, out failed), string.Join(",", failed));
            Dictionary<string, object> loaded = edit[FeatureType.OSRecovery];
            // The agent location choice comes back as a value whose ToString is CUSTOM, the name
            // of the enum member that was saved.
            Assert.Equal("CUSTOM", loaded["RecoveryAgentImageLocation"].ToString());
            Assert.Equal("http://agent.lab.example/re", loaded["CustomAgentRecoveryLocation"]);
            Assert.Equal(recoveryKey, loaded["CustomAgentKeyForRecoveryPath"]);
            Assert.Equal("agentuser", loaded["AgentUsername"]);
            Assert.Equal("AgentPassw0rd", loaded["AgentPassword"]);
            // The image list comes back as a JSON string. After deserializing, the second image's
            // absent username and password print as empty text, giving its location followed by
            // two bars.
            List<CustomImage> images = JsonConvert.DeserializeObject<List<CustomImage>>((string)loaded["CustomPlatformImageSourceList"]);
            Assert.Equal(new[] { "http://images.lab.example/os|imageuser|ImagePassw0rd", "http://backup.lab.example/os||" }, images.Select(image => image.CustomLocationURL + "|" + image.Username + "|" + image.Password));
        }

        [Fact]
        public void BaselineWithoutTheClientSecurityPolicy_CannotBeLoadedForEdit()
        {
            MIKCore core = Site();
            // A baseline with nothing saved into it.
            Assert.Equal(MIKResult.SUCCESS, core.CreateEmptyBaseline("Empty " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));

            var edit = new CSMInformationManager(PluginDictionaries("4"));

            // RetrievePolicy fails and reports exactly one name: the plug-in name for
            // CLIENT_SECURITY_POLICY.
            Assert.False(edit.RetrievePolicy(core, baseline, out List<string> failed));
            Assert.Equal(new[] { MIKPlugin.GetPluginName(FeatureType.CLIENT_SECURITY_POLICY) }, failed);
            // The seeded value 4 is still present, compared as the string itself, so a failed load
            // leaves the manager's defaults in place.
            Assert.Equal("4", edit[FeatureType.ClientSecurity]["PinMinLength"]);
        }
    }
}
