/*
 * Checks that BCU settings saved as a policy on a baseline come back the same when a new
 * BCUInformationManager reads that baseline. Each test gets a baseline from the shared SiteFixture
 * and fills manager[Bcu] with a "withPassword" entry and BCUData values built from the embedded
 * alias file. Save copies that dictionary into the feature map SavePolicy takes, and
 * RetrievePolicy on a second manager loads what was stored. The Unmanage flag travels with the
 * settings and loads back as it was set. A setting name missing from the alias file fails the
 * whole save and leaves no BCU item on the baseline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.SDKCore.Tests;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UIWizardTemplate.BCU;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Xunit;

namespace IXVEVO.BiosConfiguration.Tests
{
    /// <summary>
    /// The BIOS Configuration wizard's save and edit-load: the settings dictionary as BIOSConfigurationPage builds it
    /// (the page itself is WPF), kept by 021's BCUInformationManager and saved through 020's CommonInformationManager
    /// and SDKCore's MIKCore as a BCU policy on the site stand-in, then read back.
    /// </summary>
    [Collection("site")]
    public class BcuPolicyTests
    {
        private const FeatureType Bcu = FeatureType.BCU;
        /// <summary>
        /// Loaded once for the class. Selected looks names up here with Single, so an alias that is
        /// missing from the file, or listed twice, throws InvalidOperationException instead of
        /// producing a setting.
        /// </summary>
        private static readonly CollectionOf<AliasSetting> Aliases = new Builder(string.Empty).FromEmbeddedAliasFile(true);
        private readonly SiteFixture site;
        /// <summary>
        /// Read from the fixture on each use, so every call goes through the same core the
        /// collection shares.
        /// </summary>
        private MIKCore Core => site.Core;

        public BcuPolicyTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Each test calls this once and both saves into and reads back from the baseline it
        /// returns.
        /// </summary>
        private BaselineConfigurationItem NewBaseline() => site.NewBaseline("BIOS");

        // BIOSConfigurationPage.CreatePluginPropertiesDictionary for one selected setting
        private static BCUData Selected(string alias, string value)
        {
            AliasSetting setting = Aliases.Single(a => a.Name == alias);
            // Access modes map as WriteOnly to WriteOnly and ReadOnly to ReadOnly. Any other
            // AccessEnumeration value becomes ReadWrite. The BIOS name comes from the alias's
            // Settings, not from its Name.
            return new BCUData
            {
                propertyEnforcement = setting.IsEnforceable,
                propertyAccessMode = setting.AccessPermissions == AccessEnumeration.WriteOnly ? PropertyAccessMode.WriteOnly
                    : setting.AccessPermissions == AccessEnumeration.ReadOnly ? PropertyAccessMode.ReadOnly : PropertyAccessMode.ReadWrite,
                propertyValue = value,
                propertyBIOSName = setting.Settings,
                BiosAuthentication = setting.BiosAuthenticationRequired
            };
        }

        private bool Save(BCUInformationManager manager, BaselineConfigurationItem baseline, out List<string> failed)
        {
            // Copies manager[Bcu] into a new dictionary before saving, so SavePolicy gets its own
            // map. The copy is shallow: both dictionaries hold the same BCUData objects, which the
            // first test later reads from manager[Bcu] for comparison.
            var map = new Dictionary<FeatureType, Dictionary<string, object>> { { Bcu, new Dictionary<string, object>(manager[Bcu]) } };
            return manager.SavePolicy(Core, baseline, map, out failed, false);
        }

        [Fact]
        public void SelectedSettingsSavedAsBcuPolicy_LoadBackWithTheirValuesAndModes()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            const string wifiProfile = "{\"Type\":\"Personal\",\"SSID\":\"Office\",\"Password\":\"secret-123\"}";
            var manager = new BCUInformationManager(Bcu);
            manager[Bcu]["withPassword"] = "";   // the wizard's BaselineBiosPassword
            manager.Unmanage = false;             // the wizard's IsRevoked
            // Added before the clear, to show that ClearAllBCUData drops settings that were there
            // before the page's selection.
            manager[Bcu]["_BootMode"] = Selected("_BootMode", "UEFI Native");   // selected when loaded, unselected since

            // BIOSConfigurationUI.PopulatePluginDictionaryFromUI: the page's selection replaces the BCU settings
            manager.ClearAllBCUData();
            // After the clear the dictionary still holds "Unmanage" as the string "False", which
            // reflects the property set just above, so clearing keeps that entry.
            manager[Bcu]["_VirtualizationTechnology"] = Selected("_VirtualizationTechnology", "Disable");
            manager[Bcu]["_TPMState"] = Selected("_TPMState", "Enable");
            manager[Bcu]["_AssetTag"] = Selected("_AssetTag", "LAB-0042");
            // The Wi-Fi profile is a JSON string, and it must come back character for character.
            manager[Bcu]["_PrebootWifiProfile1"] = Selected("_PrebootWifiProfile1", wifiProfile);
            Assert.False(manager[Bcu].ContainsKey("_BootMode"));
            Assert.Equal("False", manager[Bcu]["Unmanage"]);

            // On failure, the assertion message lists whatever names SavePolicy put in failed.
            Assert.True(Save(manager, baseline, out List<string> failed), string.Join(",", failed));

            // A fresh manager, so every value checked below can only have come from the stored
            // policy.
            var loading = new BCUInformationManager(Bcu);
            Assert.True(loading.RetrievePolicy(Core, baseline, out failed), string.Join(",", failed));
            Dictionary<string, object> loaded = loading[Bcu];
            // The cleared setting is absent after loading too, so it was never written to the
            // policy.
            Assert.False(loaded.ContainsKey("_BootMode"));
            Assert.False(loading.Unmanage);
            foreach (string alias in new[] { "_VirtualizationTechnology", "_TPMState", "_AssetTag", "_PrebootWifiProfile1" })
            {
                // The saved side is the BCUData that Selected built, held by the original manager.
                BCUData saved = (BCUData)manager[Bcu][alias];
                BCUData back = Assert.IsType<BCUData>(loaded[alias]);
                Assert.Equal((string)saved.propertyValue, (string)back.propertyValue);
                Assert.Equal(saved.propertyEnforcement, back.propertyEnforcement);
                Assert.Equal(saved.propertyAccessMode, back.propertyAccessMode);
                Assert.Equal(saved.BiosAuthentication, back.BiosAuthentication);
            }
            // These two pin values that come straight from the alias file: _AssetTag is not
            // enforceable, and _TPMState needs BIOS authentication. The loop above only proves the
            // value survived the round trip.
            Assert.False(((BCUData)loaded["_AssetTag"]).propertyEnforcement);
            Assert.True(((BCUData)loaded["_TPMState"]).BiosAuthentication);
        }

        [Fact]
        public void RevokedPolicy_ReadsBackAsUnmanaged()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            var manager = new BCUInformationManager(Bcu);
            manager[Bcu]["withPassword"] = "";
            manager[Bcu]["_VirtualizationTechnology"] = Selected("_VirtualizationTechnology", "Enable");
            // Set after the settings are added. RetrievePolicy must restore true from the stored
            // policy.
            manager.Unmanage = true;

            Assert.True(Save(manager, baseline, out List<string> failed), string.Join(",", failed));

            var loading = new BCUInformationManager(Bcu);
            Assert.True(loading.RetrievePolicy(Core, baseline, out failed), string.Join(",", failed));
            Assert.True(loading.Unmanage);
        }

        [Fact]
        public void UnknownSetting_FailsTheSaveByPolicyName_AndLinksNothing()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            var manager = new BCUInformationManager(Bcu);
            manager[Bcu]["withPassword"] = "";
            // This alias is not in the alias file, so it is built directly with the constructor
            // rather than through Selected.
            manager[Bcu]["_NoSuchSetting"] = new BCUData(true, PropertyAccessMode.ReadWrite, false, "Enable");

            Assert.False(Save(manager, baseline, out List<string> failed));

            // The failure is reported once, under the plugin name for Bcu, and not under the alias
            // that caused it.
            Assert.Equal(new[] { MIKPlugin.GetPluginName(Bcu) }, failed);
            // No BCU configuration item is linked to the baseline after the failed save.
            Assert.Null(Core.GetSpecificConfigurationItemFromBaseline(Bcu, baseline));
        }
    }
}
