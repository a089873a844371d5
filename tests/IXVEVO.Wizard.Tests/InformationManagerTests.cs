/*
 * Round-trips a SureClick feature dictionary through a baseline. One CommonInformationManager
 * saves it, and a second one built on the same defaults retrieves and edits it. Core connects once
 * for the class through the same registry values the other suites write. Map copies the manager's
 * feature dictionary, so later edits to the manager do not change what SavePolicy was given. The
 * last SavePolicy argument is false for a first save and true for an edit save, and an edit save
 * fails when no policy is stored.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.Wizard.Tests
{
    /// <summary>
    /// The wizard's save and edit jobs as the plug-ins join them: a CommonInformationManager saves its feature
    /// dictionary into a baseline through MIKCore (the site stand-in, reached as tests/IXVEVO.SDKCore.Tests does)
    /// and a new manager loads it back for edit.
    /// </summary>
    public class InformationManagerTests
    {
        private const FeatureType Feature = FeatureType.SureClick;
        /// <summary>
        /// Static, so the connection is made once, when the class is first used, and every test
        /// shares it.
        /// </summary>
        private static readonly MIKCore Core = Connect();

        private static MIKCore Connect()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            return MIKCore.GetInstance();
        }

        private static BaselineConfigurationItem NewBaseline()
        {
            Assert.Equal(MIKResult.SUCCESS, Core.CreateEmptyBaseline("Wizard Baseline " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));
            return baseline;
        }

        private static Dictionary<string, object> Defaults(params string[] extra)
        {
            // SureClick.PopulatePluginDictionaryFromUI: the three check boxes as "True"/"False"
            var dictionary = new Dictionary<string, object> { { "IsActivated", "True" }, { "IsEnabled", "True" }, { "AdvancedProtection", "True" } };
            // Extra arguments are read as name/value pairs, so Defaults("Property-2", "Enable")
            // adds one key; an odd count throws on the missing value.
            for (int i = 0; i < extra.Length; i += 2) dictionary[extra[i]] = extra[i + 1];
            return dictionary;
        }

        // what the wizard hands to SavePolicy: a copy of each feature dictionary
        private static Dictionary<FeatureType, Dictionary<string, object>> Map(CommonInformationManager manager) =>
            new Dictionary<FeatureType, Dictionary<string, object>> { { Feature, new Dictionary<string, object>(manager[Feature]) } };

        [Fact]
        public void SavedPolicy_LoadsBackForEdit_AndAnEditSaveModifiesIt()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            var manager = new CommonInformationManager(Feature, Defaults());
            // Only IsEnabled departs from the defaults, so a reload that shows "False" must have
            // come from the stored policy.
            manager[Feature]["IsEnabled"] = "False";

            // false marks a first save; failed lists the plugin names whose policy could not be
            // saved.
            Assert.True(manager.SavePolicy(Core, baseline, Map(manager), out List<string> failed, false));
            Assert.Empty(failed);

            var edit = new CommonInformationManager(Feature, Defaults());
            Assert.True(edit.RetrievePolicy(Core, baseline, out failed));
            Assert.Equal("False", edit[Feature]["IsEnabled"].ToString());
            // Reading the policy back must not add a FeatureType entry to the plugin's dictionary.
            Assert.False(edit[Feature].ContainsKey("FeatureType"));

            edit[Feature]["IsEnabled"] = "True";
            // true saves as an edit of the policy already in the baseline.
            Assert.True(edit.SavePolicy(Core, baseline, Map(edit), out failed, true));

            // A third manager confirms that the edit save changed the stored value.
            var again = new CommonInformationManager(Feature, Defaults());
            Assert.True(again.RetrievePolicy(Core, baseline, out failed));
            Assert.Equal("True", again[Feature]["IsEnabled"].ToString());
        }

        [Fact]
        public void LoadedPolicy_KeepsTheDefaultsApart_SoAKeyItLacksIsFilledFromThem()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            var old = new CommonInformationManager(Feature, Defaults());
            old[Feature]["IsEnabled"] = "False";
            Assert.True(old.SavePolicy(Core, baseline, Map(old), out List<string> failed, false));

            // a newer plug-in knows one more setting than the stored policy holds
            var manager = new CommonInformationManager(Feature, Defaults("Property-2", "Enable"));
            Assert.True(manager.RetrievePolicy(Core, baseline, out failed));
            // After the load, GetDefaultDictionary still returns the constructor's defaults
            // (IsEnabled "True"), while GetDictionary holds the loaded "False".
            Dictionary<string, object> defaults = manager.GetDefaultDictionary(Feature);
            Assert.Equal("True", defaults["IsEnabled"]);

            // the check and repair TabbedPluginUIBase2.PopulateUIFromPluginDictionary makes on each load
            Assert.False(PluginHelper.ValidateDictionaryData(defaults, manager.GetDictionary(Feature)));
            PluginHelper.updateDictionaryData(defaults, manager.GetDictionary(Feature));

            Assert.Equal("Enable", manager[Feature]["Property-2"]);
            Assert.Equal("False", manager[Feature]["IsEnabled"].ToString());
        }

        [Fact]
        public void MissingPolicy_IsReportedByName_OnLoadAndOnEditSave()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            var manager = new CommonInformationManager(Feature, Defaults());
            string name = MIKPlugin.GetPluginName(Feature);

            // A fresh baseline holds no SureClick policy, so retrieval fails, reports the plugin's
            // name and leaves the defaults in the dictionary.
            Assert.False(manager.RetrievePolicy(Core, baseline, out List<string> failed));
            Assert.Equal(new[] { name }, failed);
            Assert.Equal("True", manager[Feature]["IsEnabled"]);

            // An edit save with nothing stored to edit fails and reports the same name.
            Assert.False(manager.SavePolicy(Core, baseline, Map(manager), out failed, true));
            Assert.Equal(new[] { name }, failed);
        }
    }
}
