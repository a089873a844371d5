/*
 * Policy tests for MIKCore, sharing one SiteFixture through the "site" collection so all of them
 * use one core instance and the P21 keys it stored. Each test makes its own uniquely named
 * baseline. It creates a feature policy from a settings dictionary, then reads the stored
 * configuration item and its values back, modifies it, or removes it. The theory runs one case per
 * feature with a settings dictionary and the values expected back. Failure cases check the
 * MIKResult codes for a duplicate feature, a feature without a plugin, a missing policy and a
 * plugin that rejects its input. One test briefly writes a machine-wide registry value for the log
 * folder and removes it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.MIK.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.SDKCore.Tests
{
    /// <summary>The policy jobs of MIKCore against the site stand-in: create, read back, modify, remove.</summary>
    [Collection("site")]
    public class PolicyTests
    {
        /// <summary>
        /// xUnit injects the single fixture of the "site" collection, so state stored on the site
        /// persists across tests; unique baseline names keep them apart.
        /// </summary>
        private readonly SiteFixture site;

        public PolicyTests(SiteFixture site)
        {
            this.site = site;
        }

        private static Dictionary<string, object> D(params string[] pairs)
        {
            // Alternating key/value strings, so D("a", "1", "b", "2") gives {a: "1", b: "2"}; an
            // odd count throws on the missing value, and a repeated key keeps its last value.
            var dictionary = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                dictionary[pairs[i]] = pairs[i + 1];
            }
            return dictionary;
        }

        // feature, input settings, the values the stored rules must give back (input value when not listed)
        public static IEnumerable<object[]> Features()
        {
            // A null third column means the expected values are the input minus every key starting
            // with withPassword.
            yield return new object[] { FeatureType.SURE_START_POLICY, D("withPassword", "", "Unmanage", "False", "LockBIOSVersion", "Enable", "AuditLog", "Enable"), null };
            yield return new object[] { FeatureType.DEVICE_GUARD_POLICY, D("withPassword", "", "Unmanage", "False", "ActivateDeviceGuard", "Enable"), null };
            yield return new object[] { FeatureType.POWER_MGMT_POLICY, D("Unmanage", "False", "PeakPower", "{\"ShiftToACPower\":\"14\"}"), null };
            yield return new object[] { FeatureType.CLIENT_SECURITY_POLICY, D("Unmanage", "False", "PinMinLength", "5", "MFAWindowsLogonEnabled", "True"), null };
            yield return new object[] { FeatureType.DEVICE_ACCESS_MANAGER_POLICY, D("Unmanage", "False", "Property-1", "1"), null };
            // The TPM case lists its expectation explicitly, leaving out "reboot", so that input
            // key is not checked on read-back.
            yield return new object[] { FeatureType.TPM_FIRMWARE_UPDATE_POLICY, D("Unmanage", "False", "targetVersion", "TPM2.0", "reboot", "false"), D("Unmanage", "False", "targetVersion", "TPM2.0") };
            // BCU settings are BCUData objects; the expectation holds only the plain value, which
            // the comparison takes from propertyValue.
            yield return new object[] { FeatureType.BCU_POLICY, new Dictionary<string, object> { { "_VirtualizationTechnology", new BCUData(true, PropertyAccessMode.RD_WR, false, "Enable") } }, D("_VirtualizationTechnology", "Enable") };
            yield return new object[] { FeatureType.SURE_VIEW_POLICY, D("withPassword", "pw", "Unmanage", "False", "Property-1", "Enable"), null };
            yield return new object[] { FeatureType.VELOCITY_POLICY, D("Unmanage", "False", "Property-1", "Enable"), null };
            yield return new object[] { FeatureType.CONFERENCING_KEYBOARD_POLICY, D("Unmanage", "False", "Property-1", "Enable"), null };
            yield return new object[] { FeatureType.AUDIO_POLICY, D("Unmanage", "False", "Property-1", "Enable"), null };
            // The command type goes in as an enum and is compared by its text; the plain-text
            // password key is left out of the expectation.
            yield return new object[] { FeatureType.P21_PROVISION_POLICY, new Dictionary<string, object> { { "withPasswordPlainText", "cHc=" }, { "P21CommandType", P21Commands.INITIAL_PROVISION }, { "SigningKeyPath", "sk" }, { "KEKeyCertificatePath", "kek" } }, D("P21CommandType", "INITIAL_PROVISION", "SigningKeyPath", "sk", "KEKeyCertificatePath", "kek") };
            // withPasswordPlainText also starts with withPassword, so the null expectation drops
            // it and checks only the other two keys.
            yield return new object[] { FeatureType.HEP_POLICY, D("withPasswordPlainText", "cHc=", "HardwareEnforcedPersistence", "Enable", "Manifest", "Test Manifest Data"), null };
            yield return new object[] { FeatureType.SURE_CLICK_POLICY, D("withPassword", "", "Unmanage", "False", "Property-1", "Enable"), null };
            yield return new object[] { FeatureType.SURE_SHIELD_POLICY, D("Unmanage", "False", "protection", "on", "cloud", "on"), null };
            // The stored payload is not the raw input text but the encoded string given here.
            yield return new object[] { FeatureType.PROGRAMMABLE_KEY_POLICY, D("ProgrammableKeysPayload", "<keys/>"), D("ProgrammableKeysPayload", "PABrAGUAeQBzAC8APgA=") };
            yield return new object[] { FeatureType.TIME_OF_FLIGHT_POLICY, D("Unmanage", "False", "Property-1", "Enable"), null };
        }

        [Theory]
        [MemberData(nameof(Features))]
        public void CreatePolicy_StoresTheFeatureItemAndItsValuesComeBack(FeatureType feature, Dictionary<string, object> input, Dictionary<string, object> expected)
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            // Only keys in expected are checked, so stored extras such as a version number do not
            // fail the test.
            expected = expected ?? input.Where(pair => !pair.Key.StartsWith("withPassword")).ToDictionary(pair => pair.Key, pair => pair.Value);

            Assert.Equal(MIKResult.SUCCESS, site.Core.CreatePolicy(feature, baseline, input));

            ConfigurationItemInfo item = site.Core.GetSpecificConfigurationItemFromBaseline(feature, baseline);
            // The item is named after its baseline: baseline name, " - ", then the plugin's name
            // for the feature.
            Assert.Equal(baseline.Name + " - " + MIKPlugin.GetPluginName(feature), item.configurationItem.Name);
            Assert.Equal(MIKResult.SUCCESS, site.Core.RetrievePluginProperties(feature, baseline, out Dictionary<string, object> stored));
            foreach (var pair in expected)
            {
                Assert.True(stored.ContainsKey(pair.Key), pair.Key + " missing");
                // Both sides are compared as strings, so enums, booleans and BCUData values match
                // their text form in expected.
                Assert.Equal(pair.Value.ToString(), ((object)(stored[pair.Key] is BCUData bcu ? bcu.propertyValue : stored[pair.Key])).ToString());
            }
        }

        [Fact]
        public void CreatePolicy_ByBaselineName_CreatesTheBaselineAndReportsSuccess()
        {
            string name = "Named Baseline " + System.Guid.NewGuid().ToString("N").Substring(0, 8);

            // The string overload creates the baseline by that name itself, and
            // GetConfigurationItem then finds it by the same name.
            Assert.Equal(MIKResult.SUCCESS, site.Core.CreatePolicy(FeatureType.VELOCITY_POLICY, name, D("Unmanage", "False", "Property-1", "Enable")));

            var baseline = (BaselineConfigurationItem)site.Core.GetConfigurationItem(name);
            Assert.NotNull(site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.VELOCITY_POLICY, baseline));
        }

        [Fact]
        public void ModifyPolicy_ChangesOneValueOfTheStoredItem()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            Assert.Equal(MIKResult.SUCCESS, site.Core.CreatePolicy(FeatureType.P21_PROVISION_POLICY, baseline, new Dictionary<string, object> { { "withPasswordPlainText", "" }, { "P21CommandType", P21Commands.UPDATE_PROVISION }, { "SigningKeyPath", "sk" } }));

            Assert.Equal(MIKResult.SUCCESS, site.Core.ModifyPolicy(FeatureType.P21_PROVISION_POLICY, baseline, new Dictionary<string, object> { { "withPasswordPlainText", "" }, { "P21CommandType", P21Commands.UPDATE_PROVISION }, { "SigningKeyPath", "sk2" } }));

            site.Core.RetrievePluginProperties(FeatureType.P21_PROVISION_POLICY, baseline, out Dictionary<string, object> stored, false);
            // One modify takes the version from 1 to 2 and replaces the item's value without
            // adding a second item to the baseline.
            Assert.Equal("sk2", stored["SigningKeyPath"]);
            Assert.Equal("2", stored["PolicyVersion"]);
            Assert.Single(site.Core.GetAllConfigurationItemsFromBaseline(baseline).configurationItemInfoList);
        }

        [Fact]
        public void RemoveConfigurationItem_UnlinksTheItemFromTheStoredBaseline()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            site.Core.CreatePolicy(FeatureType.AUDIO_POLICY, baseline, D("Unmanage", "False", "Property-1", "Enable"));
            ConfigurationItemInfo item = site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.AUDIO_POLICY, baseline);

            Assert.Equal(MIKResult.SUCCESS, site.Core.RemoveConfigurationItem(baseline, item));

            // The baseline is reloaded from the site by name and model name, so the check sees the
            // stored state, not the object in memory.
            BaselineConfigurationItem reloaded = site.Core.GetConfigurationBaseline(new ConfigurationBaselineProperties { Name = baseline.Name, UniqueID = baseline.ModelName });
            Assert.Null(site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.AUDIO_POLICY, reloaded));
        }

        [Fact]
        public void AudioPolicy_DiscoveryPrintsTheValueTheRuleCompares()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            site.Core.CreatePolicy(FeatureType.AUDIO_POLICY, baseline, D("Unmanage", "False", "Property-1", "Enable"));

            ConfigurationItem item = site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.AUDIO_POLICY, baseline).configurationItem;
            var setting = item.Settings.ChildSimpleSettings.OfType<ScriptSetting>().Single(s => s.Name == "FeatureType");
            // The discovery script of the FeatureType setting prints the name its rule compares.
            Assert.Equal("Write-Host \"Audio\"", setting.DiscoveryScript.Script);
        }

        [Fact]
        public void BcuPolicyScripts_QuoteAPlainLogFolderAndKeepADollarSignLiteral()
        {
            // The log folder comes from this machine-wide key, so the test sets it before the
            // policy is created.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IXVEVO\MIK\Paths"))
            {
                key.SetValue("ClientPluginLogPath", @"C:\MIKLogs");
            }
            try
            {
                BaselineConfigurationItem baseline = site.NewBaseline();
                Assert.Equal(MIKResult.SUCCESS, site.Core.CreatePolicy(FeatureType.BCU_POLICY, baseline, new Dictionary<string, object> { { "_AssetTag", new BCUData(true, PropertyAccessMode.RD_WR, false, "PC$1") } }));

                ConfigurationItem item = site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.BCU_POLICY, baseline).configurationItem;
                string script = string.Join("\n", item.Settings.ChildSimpleSettings.OfType<ScriptSetting>().Select(s => s.DiscoveryScript.Script));
                // The folder goes into the script inside single quotes with a trailing backslash.
                Assert.Contains("$logFolder = 'C:\\MIKLogs\\", script);
                // Inside double quotes PowerShell would expand $1, so the value's dollar sign is
                // escaped with a backtick to stay literal.
                Assert.Contains("\"PC`$1\"", script);
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IXVEVO\MIK\Paths"))
                {
                    // Removing the value in finally keeps the other tests' scripts free of this
                    // folder.
                    key.DeleteValue("ClientPluginLogPath");
                }
            }
        }

        [Fact]
        public void CreatePolicy_SameFeatureTwice_IsRefused()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            site.Core.CreatePolicy(FeatureType.VELOCITY_POLICY, baseline, D("Unmanage", "False", "Property-1", "Enable"));

            // A second policy of the same feature on the same baseline is refused even with
            // different values.
            Assert.Equal(MIKResult.SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS, site.Core.CreatePolicy(FeatureType.VELOCITY_POLICY, baseline, D("Unmanage", "False", "Property-1", "Disable")));
        }

        [Fact]
        public void CreatePolicy_FeatureWithoutPlugin_IsInvalid()
        {
            // A feature with no plugin is rejected before anything is stored.
            Assert.Equal(MIKResult.INVALID_FEATURE_TYPE, site.Core.CreatePolicy(FeatureType.IMAGE_ASSISTANT_POLICY, site.NewBaseline(), D("Property-1", "Enable")));
        }

        [Fact]
        public void PolicyMissingFromTheBaseline_CannotBeModifiedOrRead()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();

            // Modify first has to find the feature's item in the baseline; a new baseline has
            // none.
            Assert.Equal(MIKResult.FAILED_TO_RETRIEVE_POLICY, site.Core.ModifyPolicy(FeatureType.VELOCITY_POLICY, baseline, D("Property-1", "Enable")));
            Assert.NotEqual(MIKResult.SUCCESS, site.Core.RetrievePluginProperties(FeatureType.VELOCITY_POLICY, baseline, out _));
        }

        [Fact]
        public void CreatePolicy_FailingPlugin_IsReportedAndStoresNothing()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();

            // Sure View requires withPassword; its plugin returns a failure without it
            Assert.Equal(MIKResult.FAILED_TO_CREATE_POLICY, site.Core.CreatePolicy(FeatureType.SURE_VIEW_POLICY, baseline, D("Unmanage", "False", "Property-1", "Enable")));
            // Failure leaves no item of that feature in the baseline.
            Assert.Null(site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.SURE_VIEW_POLICY, baseline));
        }
    }
}
