/*
 * Saves the BIOS password and P21 policies through BiosPasswordPluginManager into a baseline, then
 * loads them back, using the fixture's MIKCore. Map builds the feature-keyed dictionaries that the
 * manager is constructed with; SavePolicy is handed a second, separately built map, sometimes
 * altered first. Baseline() also sets the static BaselineHelper.SelectedBaselineConfigurationItem,
 * state that is shared across tests, so each test sets it before saving. Besides the round trip,
 * the tests check what the save does to related items. De-provisioning turns the existing SureRun
 * and SurerRecover values off. A P21 item already present is updated rather than added again. With
 * the stored signing key emptied, only the BIOS password item is stored.
 */
using System.Collections.Generic;
using IXVEVO.SDKCore.Tests;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Properties;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Xunit;

namespace IXVEVO.BiosPassword.Tests
{
    /// <summary>BiosPasswordPluginManager's save and load of the BIOS password and P21 policies through MIKCore, on the site stand-in.</summary>
    [Collection("site")]
    public class BiosPasswordSaveTests
    {
        private readonly SiteFixture site;

        public BiosPasswordSaveTests(SiteFixture site)
        {
            this.site = site;
        }

        // The dictionaries BiosPasswordPluginUIClass builds (feature names as the UI class writes them)
        private static Dictionary<FeatureType, Dictionary<string, object>> Map(P21Commands command)
        {
            // Only the P21 command varies between calls. The BIOS side always holds current
            // password "Old-Pass1", new setup password "New-Pass2", plain-text copies of both as
            // RWV BCUData, and IsSetPassword "True". The P21 side holds the two key file names.
            return new Dictionary<FeatureType, Dictionary<string, object>>
            {
                { FeatureType.BiosAuth, new Dictionary<string, object>
                    {
                        { "CurrentPassword", BiosPasswordRules.Stored("Old-Pass1") },
                        { "CurrentPasswordPlainText", new BCUData(true, PropertyAccessMode.RWV, false, BiosPasswordRules.ToPlainText("Old-Pass1")) },
                        { "IsSetPassword", BiosPasswordRules.Stored("True") },
                        { "_SetupPassword", BiosPasswordRules.Written("New-Pass2") },
                        { "_SetupPasswordPlainText", new BCUData(true, PropertyAccessMode.RWV, false, BiosPasswordRules.ToPlainText("New-Pass2")) },
                    } },
                { FeatureType.P21Config, new Dictionary<string, object> { { "SigningKeyPath", "sign.pfx" }, { "KEKeyCertificatePath", "kek.pfx" }, { "P21CommandType", command } } },
            };
        }

        private BaselineConfigurationItem Baseline()
        {
            BaselineConfigurationItem baseline = site.NewBaseline("BIOS Password");
            // Static and shared. It is pointed at the new baseline before any save here; the P21
            // test further down clears it while creating a policy directly.
            BaselineHelper.SelectedBaselineConfigurationItem = baseline;
            return baseline;
        }

        /// <summary>
        /// Builds a fresh Map on every call, so a map a test edits never reaches a manager built
        /// elsewhere.
        /// </summary>
        private static BiosPasswordPluginManager Manager(P21Commands command) => new BiosPasswordPluginManager(Map(command));

        [Fact]
        public void SavePolicy_StoresTheBiosPasswordThenP21PolicyAndRetrievePolicyLoadsThemBack()
        {
            BaselineConfigurationItem baseline = Baseline();
            var manager = Manager(P21Commands.INITIAL_PROVISION);

            // The constructor's map and the one passed to SavePolicy are separate instances with
            // the same content.
            Assert.True(manager.SavePolicy(site.Core, baseline, Map(P21Commands.INITIAL_PROVISION), out List<string> failed, false), string.Join(",", failed));

            // Built with NONE, so the INITIAL_PROVISION read below can only come from the stored
            // P21 policy.
            var loaded = Manager(P21Commands.NONE);
            Assert.True(loaded.RetrievePolicy(site.Core, baseline, out failed));
            // The setup password loads back as plain "New-Pass2" with mode WR_ONLY, although it
            // was written through BiosPasswordRules.Written.
            Assert.Equal("New-Pass2", ((BCUData)loaded[FeatureType.BiosPassword]["_SetupPassword"]).propertyValue);
            Assert.Equal(PropertyAccessMode.WR_ONLY, ((BCUData)loaded[FeatureType.BiosPassword]["_SetupPassword"]).propertyAccessMode);
            Assert.Equal("True", ((BCUData)loaded[FeatureType.BiosPassword]["IsSetPassword"]).propertyValue);
            Assert.Equal("sign.pfx", loaded[FeatureType.P21]["SigningKeyPath"]);
            // The command loads back as its name string, not as a P21Commands value.
            Assert.Equal("INITIAL_PROVISION", loaded[FeatureType.P21]["P21CommandType"]);
            // the P21 policy is given the new BIOS password of the policy saved just before it
            Assert.Equal(BiosPasswordRules.ToPlainText("New-Pass2"), BaselineHelper.GetBaselinePassword(baseline, FeatureType.P21, site.Core));
            // provisioning keeps Sure Run and Sure Recover as they are
            Assert.Null(site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.SureRun, baseline));
            Assert.Null(site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.SurerRecover, baseline));
        }

        [Fact]
        public void SavePolicy_CurrentPasswordOnlyWithSureAdminChoices_IsStoredAndTheP21PolicyGetsTheCurrentPassword()
        {
            BaselineConfigurationItem baseline = Baseline();
            var map = Map(P21Commands.INITIAL_PROVISION);
            // Removing the new password and its plain-text copy leaves the current password as the
            // only one, with IsSetPassword stored as "False".
            map[FeatureType.BiosAuth].Remove("_SetupPassword");
            map[FeatureType.BiosAuth].Remove("_SetupPasswordPlainText");
            map[FeatureType.BiosAuth]["IsSetPassword"] = BiosPasswordRules.Stored("False");
            // what EnhancedBIOSAuthMode adds
            map[FeatureType.BIOSPassword]["DoEnableBEAM"] = new BCUData { propertyValue = "Enable", propertyAccessMode = PropertyAccessMode.ReadWrite };
            map[FeatureType.BIOSPassword]["KeyName"] = new BCUData { propertyValue = "lab-key", propertyAccessMode = PropertyAccessMode.ReadWrite };
            // The P21 side takes the choice as a plain string, while the BIOS password side takes
            // BCUData entries.
            map[FeatureType.P21Configuration]["DoEnableBEAM"] = "Enable";

            Assert.True(Manager(P21Commands.INITIAL_PROVISION).SavePolicy(site.Core, baseline, map, out List<string> failed, false), string.Join(",", failed));

            var loaded = Manager(P21Commands.NONE);
            Assert.True(loaded.RetrievePolicy(site.Core, baseline, out failed));
            // These values load back as plain strings, not as BCUData.
            Assert.Equal("Enable", loaded[FeatureType.BiosPassword]["DoEnableBEAM"]);
            Assert.Equal("lab-key", loaded[FeatureType.BiosPassword]["KeyName"]);
            // With no new password in the save, the P21 policy's baseline password is the current
            // one, "Old-Pass1", in plain-text form.
            Assert.Equal(BiosPasswordRules.ToPlainText("Old-Pass1"), BaselineHelper.GetBaselinePassword(baseline, FeatureType.P21, site.Core));
        }

        [Fact]
        public void SavePolicy_DeProvision_DisablesSureRunAndSureRecover()
        {
            BaselineConfigurationItem baseline = Baseline();
            // Both policies are created enabled first, so the de-provision save has values to
            // change. They are then read under SureRun and SurerRecover.
            site.Core.CreatePolicy(FeatureType.HEP_POLICY, baseline, new Dictionary<string, object> { { "withPasswordPlainText", "" }, { "HEPEnabled", "Enabled" }, { "Manifest", "Test Manifest Data" } });
            site.Core.CreatePolicy(FeatureType.PLATFORM_RECOVERY_POLICY, baseline, new Dictionary<string, object> { { "withPasswordPlainText", "" }, { "PlatformRecovery", "Enable" } });

            Assert.True(Manager(P21Commands.DE_PROVISION).SavePolicy(site.Core, baseline, Map(P21Commands.DE_PROVISION), out List<string> failed, false), string.Join(",", failed));

            // The return values are ignored, and the out dictionaries are indexed directly.
            site.Core.RetrievePluginProperties(FeatureType.SureRun, baseline, out Dictionary<string, object> sureRun);
            site.Core.RetrievePluginProperties(FeatureType.SurerRecover, baseline, out Dictionary<string, object> sureRecover);
            // Each expected value is the "off" form of the one set above: "Enabled" becomes
            // "Disabled", and "Enable" becomes "Disable".
            Assert.Equal("Disabled", sureRun["HEPEnabled"]);
            Assert.Equal("Disable", sureRecover["PlatformRecovery"]);
        }

        [Fact]
        public void SavePolicy_P21PolicyAlreadyInTheBaseline_CreateTurnsIntoModify()
        {
            BaselineConfigurationItem baseline = site.NewBaseline("BIOS Password");
            // Cleared while the P21 policy is created directly through the core, then pointed back
            // at the baseline before the manager saves.
            BaselineHelper.SelectedBaselineConfigurationItem = null;
            Assert.Equal(MIKResult.SUCCESS, site.Core.CreatePolicy(FeatureType.P21_PROVISION_POLICY, baseline, new Dictionary<string, object> { { "withPasswordPlainText", "" }, { "P21CommandType", P21Commands.UPDATE_PROVISION }, { "SigningKeyPath", "old.pfx" } }));
            BaselineHelper.SelectedBaselineConfigurationItem = baseline;

            Assert.True(Manager(P21Commands.INITIAL_PROVISION).SavePolicy(site.Core, baseline, Map(P21Commands.INITIAL_PROVISION), out List<string> failed, false), string.Join(",", failed));

            site.Core.RetrievePluginProperties(FeatureType.P21, baseline, out Dictionary<string, object> p21);
            // The existing item's "old.pfx" is replaced by the map's "sign.pfx".
            Assert.Equal("sign.pfx", p21["SigningKeyPath"]);
            // Exactly one item on the baseline ends with the P21 plugin name, so the save changed
            // the existing item instead of adding a second one.
            Assert.Single(site.Core.GetAllConfigurationItemsFromBaseline(baseline).configurationItemInfoList, item => item.configurationItem.Name.EndsWith(MIKPlugin.GetPluginName(FeatureType.P21)));
        }

        [Fact]
        public void SavePolicy_NoP21Keys_SavesOnlyTheBiosPasswordPolicy()
        {
            BaselineConfigurationItem baseline = Baseline();
            // The fixture is shared by the collection, so the signing key emptied here is restored
            // in finally from the data file, with an empty SecureString. Later tests then find the
            // key again.
            site.Core.mikSCCM.StorePropertyInSiteControlFile("P21SignKey", ""); // the stored signing key, emptied
            try
            {
                // The save still reports success with no signing key.
                Assert.True(Manager(P21Commands.INITIAL_PROVISION).SavePolicy(site.Core, baseline, Map(P21Commands.INITIAL_PROVISION), out List<string> failed, false));
            }
            finally
            {
                site.Core.StoreP21Certificate(P21Certificate.SIGN, SiteFixture.DataFile("sign.pfx"), new System.Security.SecureString());
            }

            Assert.NotNull(site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.BiosPassword, baseline));
            Assert.Null(site.Core.GetSpecificConfigurationItemFromBaseline(FeatureType.P21, baseline));
        }

        [Fact]
        public void PasswordCheck_ConfirmationDiffers_IsRefusedWithItsMessage()
        {
            // The two calls differ only in the confirmation string. "New-Pass3" differs from the
            // new password and is refused with errorMsg3; "New-Pass2" matches and passes.
            Assert.False(BiosPasswordRules.Check(true, false, false, true, "Old-Pass1", "New-Pass2", "New-Pass3", out string message));
            Assert.Equal(Resources.errorMsg3, message);
            Assert.True(BiosPasswordRules.Check(true, false, false, true, "Old-Pass1", "New-Pass2", "New-Pass2", out message));
        }
    }
}
