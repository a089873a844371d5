/*
 * Saves a Power Management page dictionary into a fresh baseline and reads it back through a
 * second CommonInformationManager. The registry values are written before MIKCore.GetInstance, so
 * it connects to localhost and site LAB. The peak-power JSON from PeakShiftSettings must come back
 * as the same string and parse into the same selected day and shift value.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.PowerManagement.Tests
{
    /// <summary>
    /// The Power Management wizard's save and edit-load: the dictionary as PowerManagementUI2 builds it, saved under its
    /// feature through 020's CommonInformationManager and SDKCore's MIKCore against the site stand-in, and read back.
    /// </summary>
    public class PowerManagementPolicyTests
    {
        [Fact]
        public void PeakShiftSettingsSavedUnderPowerManagementLoadBackForEdit()
        {
            // The console's registry setting MIKCore.GetInstance reads, pointed at this machine's site stand-in.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            MIKCore core = MIKCore.GetInstance();
            // A baseline named with 8 random hex digits keeps this test's policy apart from any
            // other.
            Assert.Equal(MIKResult.SUCCESS, core.CreateEmptyBaseline("Power " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));

            // PowerManagementUI2.PopulatePluginDictionaryFromUI over its defaults
            PeakPower peakPower = PeakShiftSettings.FromJson(null);
            Datetime tuesday = PeakShiftSettings.GetDay(peakPower.PeakShiftTimeSpans, "Tuesday");
            tuesday.StartTime = "09:00";
            tuesday.StopTime = "17:00";
            // Only Tuesday is selected, so ToJson writes it and leaves the other days null.
            tuesday.Selected = true;
            peakPower.ShiftToACPower = "20";
            string json = PeakShiftSettings.ToJson(peakPower);
            var page = new Dictionary<string, object> { { PeakShiftSettings.PeakPowerKey, json } };

            const FeatureType feature = FeatureType.POWER_MANAGEMENT;
            var saving = new CommonInformationManager(feature, new Dictionary<string, object>());
            saving.SetDictionary(page, feature);
            var map = new Dictionary<FeatureType, Dictionary<string, object>> { { feature, saving[feature] } };
            Assert.True(saving.SavePolicy(core, baseline, map, out List<string> failed, false), string.Join(",", failed));

            var loading = new CommonInformationManager(feature, new Dictionary<string, object>());
            // Unlike the feature-pages tests, the loaded dictionary is read through the indexer
            // rather than the change event.
            Assert.True(loading.RetrievePolicy(core, baseline, out failed), string.Join(",", failed));
            Dictionary<string, object> loaded = loading[feature];

            // Compared as exact strings, so any reordering or reformatting of the JSON in the
            // round trip fails the test.
            Assert.Equal(json, loaded[PeakShiftSettings.PeakPowerKey]);
            PeakPower shown = PeakShiftSettings.FromJson((string)loaded[PeakShiftSettings.PeakPowerKey]);
            Assert.True(PeakShiftSettings.GetDay(shown.PeakShiftTimeSpans, "Tuesday").Selected);
            // Monday was never selected, so after parsing it is an unselected entry.
            Assert.False(PeakShiftSettings.GetDay(shown.PeakShiftTimeSpans, "Monday").Selected);
            Assert.Equal("20", shown.ShiftToACPower);
        }
    }
}
