using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.SureShield;
using IXVEVO.Server.MIK.UIWizardTemplate.SureStart;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.FeaturePages.Tests
{
    /// <summary>
    /// Each feature's settings dictionary, keyed by the plug-in's own feature name, saved the way the wizard host saves it
    /// (a copy of the manager's map handed to CommonInformationManager.SavePolicy, which calls MIKCore) into the site
    /// stand-in, and read back for edit by a new manager built the way the plug-in builds it.
    /// </summary>
    public class FeaturePageTests
    {
        /// <summary>
        /// Set once by the static constructor and shared by every test.
        /// </summary>
        private static readonly MIKCore Core;

        /// <summary>
        /// The MRU values are written before GetInstance is called and are left in HKCU after the
        /// run.
        /// </summary>
        static FeaturePageTests()
        {
            // The console's last-used site connection, as the README sets it: the site stand-in on this machine.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            Core = MIKCore.GetInstance();
        }

        private static BaselineConfigurationItem NewBaseline()
        {
            // The name takes the first 8 hex digits of a GUID, for example "Pages 3f9a0c1b", so
            // baselines do not collide; any result other than SUCCESS fails the test.
            Assert.Equal(MIKResult.SUCCESS, Core.CreateEmptyBaseline("Pages " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));
            return baseline;
        }

        // WizardTemplate2.WizardTemplateControl_SavePolicy: CloneDictionaryMap, then PluginDataManager.SavePolicy.
        private static void Save(IPluginInformationManager manager, BaselineConfigurationItem baseline, bool edit)
        {
            // Each supported feature maps to a new copy of its dictionary; the copy is shallow, so
            // list values remain the same objects.
            var map = manager.SupportedFeatureList.ToDictionary(feature => feature, feature => new Dictionary<string, object>(manager[feature]));
            // The names in failed become the assertion message.
            Assert.True(manager.SavePolicy(Core, baseline, map, out List<string> failed, edit), string.Join(",", failed));
        }

        [Fact]
        public void DeviceGuard_SavedUnderItsOwnName_LoadsBackForEdit()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            var page = new CommonInformationManager(FeatureType.MikSDK2, new Dictionary<string, object> { { "ActivateDeviceGuard", "Enable" } });
            // The value is changed away from the initial "Enable", so reading back "Disable" can
            // only come from the baseline.
            page[FeatureType.MikSDK2]["ActivateDeviceGuard"] = "Disable";
            // withPassword is set to an empty string before every save in these tests and is left
            // out of the SureStart comparison.
            page[FeatureType.MikSDK2]["withPassword"] = "";
            Save(page, baseline, false);

            // The edit manager starts from "Enable" again.
            var edit = new CommonInformationManager(FeatureType.MikSDK2, new Dictionary<string, object> { { "ActivateDeviceGuard", "Enable" } });
            Assert.True(edit.RetrievePolicy(Core, baseline, out List<string> failed));
            Assert.Equal("Disable", edit[FeatureType.MikSDK2]["ActivateDeviceGuard"]);
        }

        [Fact]
        public void SureStart_AllThreePagesKeys_LoadBackForEditWithTheSameValues()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            IPluginInformationManager page = SureStartManager();
            // Where these keys overlap SureStartManager's defaults, each value differs from the
            // default, so a match after loading comes from the saved policy.
            var values = new Dictionary<string, object>
            {
                { "BootImagePreBootVerification", "Disable" }, { "LockBIOSVersion", "Disable" }, { "SureStartSecurityEventPolicy", "Log Event and power off system" },
                { "SureStartRecoveryPolicy", "Manual" }, { "SaveRestoreSystemHardDrivePartitionTable", "Disabled" }, { "AuditLog", "Disable" }
            };
            foreach (var pair in values)
            {
                page[FeatureType.BIOS][pair.Key] = pair.Value;
            }
            page[FeatureType.BIOS]["withPassword"] = "";
            Save(page, baseline, false);

            IPluginInformationManager edit = SureStartManager();
            // The failed list is discarded here.
            Assert.True(edit.RetrievePolicy(Core, baseline, out _));
            Dictionary<string, object> loaded = edit[FeatureType.BIOS];
            // Every key on the page except withPassword is compared, so the loop covers the six
            // set above and any other keys the page holds.
            foreach (var pair in page[FeatureType.BIOS].Where(pair => pair.Key != "withPassword"))
            {
                Assert.Equal(pair.Value, loaded[pair.Key]);
            }
            // the summary's text for the loaded event policy comes from the part's resources
            Assert.Equal("Log Event and power off system", EventPolicy.EventRecovery_LogEventAndPowerOff.GetDescription());
        }

        // SureStartUI3: the manager starts empty and InitializeDefaultDictionary fills its default dictionary.
        private static IPluginInformationManager SureStartManager()
        {
            // The manager starts with an empty dictionary.
            var manager = new CommonInformationManager(FeatureType.BIOS, new Dictionary<string, object>());
            // Dictionary.Add throws on an existing key, so this relies on the default dictionary
            // being empty at this point.
            Dictionary<string, object> defaults = manager.GetDefaultDictionary(FeatureType.BIOS);
            // Seven keys default to "Enable"; the three Add calls below set the remaining
            // defaults.
            foreach (string key in new[] { "BootImagePreBootVerification", "BootImageRuntimeVerification", "LockBIOSVersion", "SureStartBIOSSettingsProtection", "RuntimeFWIntrusionPreventionAndOrDetection", "PromptOnNetworkControllerConfigChange", "AuditLog" })
            {
                defaults.Add(key, "Enable");
            }
            defaults.Add("SureStartSecurityEventPolicy", "Log Event and notify user");
            defaults.Add("SureStartRecoveryPolicy", "Automatic");
            defaults.Add("SaveRestoreSystemHardDrivePartitionTable", "Enabled");
            return manager;
        }

        [Fact]
        public void SureSense_ExclusionListsAndToggles_SurviveCreateLoadEditAndLoadAgain()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            // SureShieldUI's defaults table (invokers before their lists), with lists as the page splits them
            var settings = new Dictionary<string, object>
            {
                { "protection", "enable" }, { "ransom_service", "enable" },
                { "add_path_exclusion_invoker", "enable" }, { "delete_static_path_exclusion_invoker", "enable" },
                { "add_process_exclusion_invoker", "enable" }, { "delete_static_process_exclusion_invoker", "enable" },
                { "add_path_exclusion", new List<string> { @"C:\data\", @"D:\tools\" } }, { "delete_static_path_exclusion", new List<string>() },
                { "add_process_exclusion", new List<string> { "tool.exe" } }, { "delete_static_process_exclusion", new List<string> { "old.exe" } },
                { "cloud", "enable" }, { "auto_updates", "enable" }, { "debug_logs", "disable" }, { "notifications", "enable" }, { "opt_in", "disable" },
                { "cloud_invoker", "enable" }, { "auto_updates_invoker", "enable" }, { "debug_logs_invoker", "disable" }, { "notifications_invoker", "enable" }, { "opt_in_invoker", "disable" }
            };
            // Built empty; SetDictionary on the next line supplies all the settings.
            var page = new SureShieldInformationManager(FeatureType.SurreShield, new Dictionary<string, object>());
            page.SetDictionary(settings, FeatureType.SurreShield);
            Save(page, baseline, false);

            var edit = new SureShieldInformationManager(FeatureType.SurreShield, new Dictionary<string, object>());
            Assert.True(edit.RetrievePolicy(Core, baseline, out _));
            // AssertSame compares list contents in order, not just their presence.
            AssertSame(settings, edit[FeatureType.SurreShield]);

            ((List<string>)edit[FeatureType.SurreShield]["add_process_exclusion"]).Add("new.exe");
            // Because Save copies shallowly, the list with "new.exe" appended is the one saved;
            // edit is true for this second save.
            Save(edit, baseline, true);
            var again = new SureShieldInformationManager(FeatureType.SurreShield, new Dictionary<string, object>());
            Assert.True(again.RetrievePolicy(Core, baseline, out _));
            // Order is kept: the appended entry comes after the original one.
            Assert.Equal(new[] { "tool.exe", "new.exe" }, (List<string>)again[FeatureType.SurreShield]["add_process_exclusion"]);
            // The untouched path list must come back unchanged after the second save.
            Assert.Equal(new[] { @"C:\data\", @"D:\tools\" }, (List<string>)again[FeatureType.SurreShield]["add_path_exclusion"]);
        }

        /// <summary>
        /// Extra keys in the loaded dictionary are ignored; list values must be exactly
        /// List&lt;string&gt; with equal elements in the same order.
        /// </summary>
        private static void AssertSame(Dictionary<string, object> expected, Dictionary<string, object> loaded)
        {
            foreach (var pair in expected)
            {
                Assert.True(loaded.ContainsKey(pair.Key), pair.Key + " missing");
                if (pair.Value is List<string> list)
                {
                    Assert.Equal(list, Assert.IsType<List<string>>(loaded[pair.Key]));
                }
                else
                {
                    Assert.Equal(pair.Value, loaded[pair.Key]);
                }
            }
        }

        [Fact]
        public void SureSense_LoadFromABaselineWithoutThePolicy_FailsNamingThePlugin()
        {
            var edit = new SureShieldInformationManager(FeatureType.SurreShield, new Dictionary<string, object>());

            // A fresh baseline holds no SureSense policy, so RetrievePolicy must return false.
            Assert.False(edit.RetrievePolicy(Core, NewBaseline(), out List<string> failed));
            // failed must hold exactly one entry: the name of the SURE_SHIELD_POLICY plugin.
            Assert.Equal(new[] { MIKPlugin.GetPluginName(FeatureType.SURE_SHIELD_POLICY) }, failed);
        }
    }
}
