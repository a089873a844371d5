/*
 * Round-trips wizard page dictionaries through a site baseline and checks what comes back, plus
 * two view-model rules that need no site. SaveAndLoad writes a page into a fresh baseline through
 * one CommonInformationManager, then reads it back with a second one whose
 * FeatureDictionaryChanged event captures the loaded dictionary. AssertHolds then compares the
 * expected entries by their string form. The static constructor must run first, since the single
 * shared Core depends on the registry values it writes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Entities;
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ViewModel;
using IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight.ViewModel;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace IXVEVO.FeaturePages2.Tests
{
    /// <summary>
    /// The save and edit-load of the Programmable Key and Time of Flight wizards (Sure Click's: tests/IXVEVO.Wizard.Tests), under each plug-in's own
    /// feature name, through 020's CommonInformationManager and SDKCore's MIKCore against the site stand-in.
    /// </summary>
    public class FeaturePolicyTests
    {
        private static readonly MIKCore Core;

        /// <summary>
        /// Runs once, before any test. The key is written before GetInstance is called, so the
        /// instance sees localhost and site code LAB.
        /// </summary>
        static FeaturePolicyTests()
        {
            // The console's registry setting MIKCore.GetInstance reads, pointed at this machine's site stand-in.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            Core = MIKCore.GetInstance();
        }

        /// <summary>Saves the dictionary as the wizard's Save does (create), then loads it as its edit mode does.</summary>
        private static Dictionary<string, object> SaveAndLoad(FeatureType feature, Dictionary<string, object> pageDictionary)
        {
            // Each call makes its own empty baseline, named with the first 8 hex digits of a new
            // GUID, so tests never load each other's settings.
            Assert.Equal(MIKResult.SUCCESS, Core.CreateEmptyBaseline("Pages " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));
            var saving = new CommonInformationManager(feature, new Dictionary<string, object>());
            saving.SetDictionary(pageDictionary, feature);
            // The map holds only this one feature, taken from the manager after SetDictionary, so
            // only this feature's dictionary is passed to SavePolicy.
            var map = new Dictionary<FeatureType, Dictionary<string, object>> { { feature, saving[feature] } };
            Assert.True(saving.SavePolicy(Core, baseline, map, out List<string> failed, false), string.Join(",", failed));

            // A second, fresh manager reads the baseline, so the result cannot come from state
            // left in the saving one.
            var loading = new CommonInformationManager(feature, new Dictionary<string, object>());
            Dictionary<string, object> loaded = null;
            // Subscribed before RetrievePolicy so the dictionary raised during loading is
            // captured. The Same check then shows the event passed the very object the manager
            // keeps for the feature.
            loading.FeatureDictionaryChanged += (type, dictionary) => loaded = dictionary;
            Assert.True(loading.RetrievePolicy(Core, baseline, out failed), string.Join(",", failed));
            Assert.Same(loaded, loading[feature]);
            return loaded;
        }

        /// <summary>
        /// Checks only the expected keys, so extra loaded entries are allowed. Each loaded value
        /// goes through ToString, so "On" matches whether it comes back as a string or as another
        /// object printing the same text.
        /// </summary>
        private static void AssertHolds(Dictionary<string, object> expected, Dictionary<string, object> loaded)
        {
            foreach (var pair in expected)
            {
                Assert.True(loaded.ContainsKey(pair.Key), pair.Key + " missing");
                Assert.Equal(pair.Value, loaded[pair.Key].ToString());
            }
        }

        [Fact]
        public void TimeOfFlight_SettingsSavedUnderItsFeatureName_LoadBackForEdit()
        {
            var model = new TimeOfFlightViewModel { PresenceAware = true, Wake = true, Lock = true, EnableLockWhenMonitorAttached = true, PreDimInterval = "12", LockAfterDimInterval = "30" };
            // TimeOfFlight.PopulatePluginDictionaryFromUI: each flag as "On"/"Off", the intervals as they stand
            var page = new Dictionary<string, object>
            {
                { "EnablePresenceAware", model.PresenceAware ? "On" : "Off" },
                { "Lock", model.Lock ? "On" : "Off" },
                { "EnableLockWithExternalMonitor", model.EnableLockWhenMonitorAttached ? "On" : "Off" },
                { "Wake", model.Wake ? "On" : "Off" },
                { "EnableWakeWithExternalMonitor", model.EnableWakeWhenMonitorAttached ? "On" : "Off" },
                { "LockAfterDimInterval", model.LockAfterDimInterval },
                { "PreDimInterval", model.PreDimInterval }
            };

            // A copy is saved, so page stays as the expected values even if saving changes the
            // dictionary it is given.
            AssertHolds(page, SaveAndLoad(FeatureType.TimeOfFlight, new Dictionary<string, object>(page)));
        }

        [Fact]
        public void TimeOfFlight_PresenceAwareOff_ResetsTheFlagsAndIntervals()
        {
            var model = new TimeOfFlightViewModel { PresenceAware = true, Wake = true, Lock = true, EnableWakeWhenMonitorAttached = true, EnableLockWhenMonitorAttached = true, PreDimInterval = "12", LockAfterDimInterval = "30" };

            // Turning presence awareness off is the whole action. The setter itself is expected to
            // clear the four wake and lock flags and reset both intervals to "5", from "12" and
            // "30".
            model.PresenceAware = false;

            Assert.False(model.Wake || model.Lock || model.EnableWakeWhenMonitorAttached || model.EnableLockWhenMonitorAttached);
            Assert.Equal("5", model.PreDimInterval);
            Assert.Equal("5", model.LockAfterDimInterval);
        }

        [Fact]
        public void ProgrammableKey_PayloadSavedAsJson_LoadsBackIntoTheViewModel()
        {
            // ProgrammableKey.PopulatePluginDictionaryFromUI: one website action per key that has a URL, nulls left out
            var payload = new Payload
            {
                Ver = "1.0",
                KeyList = new List<KeyList>
                {
                    new KeyList { Key = "PK", ActionList = new List<ProgrammableKeyAction> { new ProgrammableKeyAction { Guid = Guid.NewGuid().ToString(), Order = 0, Type = "Website", Uri = "https://intranet.example.com" } } },
                    new KeyList { Key = "ShiftPK", ActionList = new List<ProgrammableKeyAction> { new ProgrammableKeyAction { Guid = Guid.NewGuid().ToString(), Order = 0, Type = "Website", Uri = "helpdesk.example.org/tickets" } } }
                }
            };
            // Null members are dropped and the JSON has no whitespace; this plain string is what
            // goes into the page dictionary.
            string json = JsonConvert.SerializeObject(payload, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.None });

            Dictionary<string, object> loaded = SaveAndLoad(FeatureType.ProgrammableKeys, new Dictionary<string, object> { { "ProgrammableKeysPayload", json } });

            // ProgrammableKey.PopulateUIFromPluginDictionary: the stored value is Base64 of the UTF-16 JSON
            var model = new BaseViewModel();
            // Undoes the stored encoding in reverse order: Base64 to bytes, bytes to a UTF-16
            // string, then JSON to a Payload that PopulateViewModel spreads over the per-key view
            // models.
            model.PopulateViewModel(JsonConvert.DeserializeObject<Payload>(Encoding.Unicode.GetString(Convert.FromBase64String(loaded["ProgrammableKeysPayload"].ToString()))));
            Assert.Equal("https://intranet.example.com", model.ProgrammableKeyViewModel.URL);
            // PK fills the plain key and ShiftPK the Shift key. ALT and CTRL had no entry and come
            // back as empty strings, not null.
            Assert.Equal("", model.ALTProgrammableKeyViewModel.URL);
            Assert.Equal("", model.CTRLProgrammableKeyViewModel.URL);
            Assert.Equal("helpdesk.example.org/tickets", model.SHIFTProgrammableKeyViewModel.URL);
            // The loaded model passes the pre-save check, so a URL without a scheme, as the Shift
            // one is, counts as valid.
            Assert.True(model.PreSavePolicyErrorCheck(out string message), message);
        }

        [Fact]
        public void ProgrammableKey_PreSaveCheck_RejectsNoUrlAndAnInvalidUrl()
        {
            var model = new BaseViewModel();
            Assert.False(model.PreSavePolicyErrorCheck(out string message));
            Assert.Equal(IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Properties.Resources.EmptyProgrammableKeys, message);

            model.ProgrammableKeyViewModel.URL = "https://intranet.example.com";
            // One valid URL is not enough: an invalid CTRL URL on its own makes the check fail
            // with the CTRL-specific message.
            model.CTRLProgrammableKeyViewModel.URL = "not a url";
            Assert.False(model.PreSavePolicyErrorCheck(out message));
            Assert.Equal(IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Properties.Resources.InvalidCTRLPKURL, message);
            Assert.False(string.IsNullOrEmpty(message));
        }
    }
}
