/*
 * Tests two UI helpers. The first is the preboot Wi-Fi profile's round trip through its stored
 * text. The second is the cascade lookups that tie a value of one BIOS alias to values of other
 * aliases. ProfileBase.Deserialize hands back a profile or null and reports problems through an
 * error string, which is empty on success. The cascade tests share one alias collection read from
 * the embedded alias file.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.BCU.UI;
using IXVEVO.Server.MIK.BCU.UI.PrebootWifi;
using Xunit;

namespace IXVEVO.BCU.Tests
{
    public class PrebootWifiProfileTests
    {
        [Fact]
        public void StoredProfileReadsBackForPriorityListAndSummary()
        {
            var profile = new ProfilePersonal { SSID = "Office", Password = "secret-123", AutoConnect = "Enable" };

            string stored = profile.Serialize();
            ProfileBase read = ProfileBase.Deserialize(stored, out string error);

            Assert.Equal(string.Empty, error);
            Assert.IsType<ProfilePersonal>(read);
            Assert.Equal("secret-123", read.Password);
            Assert.Equal("Office", read.PreviewText());
            Assert.Contains("Office", read.SummaryText());
            Assert.DoesNotContain("secret-123", read.SummaryText());
            Assert.DoesNotContain("\n", stored);
            // Serialize(true) need not produce the default text. Reading it back and serializing
            // again must still give exactly the default form, so both forms carry the same
            // profile.
            Assert.Equal(stored, ProfileBase.Deserialize(profile.Serialize(true), out error).Serialize());
        }

        [Fact]
        public void BadProfileTextIsReported()
        {
            // Text that is not JSON and an unknown Type both give null. A known type with missing
            // or weak fields still gives a profile of that type, but with a non-empty error.
            Assert.Null(ProfileBase.Deserialize("not json", out string error));
            Assert.NotEmpty(error);
            Assert.Null(ProfileBase.Deserialize("{\"Type\":\"WEP\",\"SSID\":\"x\"}", out error));
            Assert.Contains("WEP", error);

            ProfileBase incomplete = ProfileBase.Deserialize("{\"Type\":\"PEAP\",\"SSID\":\"x\"}", out error);
            Assert.IsType<ProfileEapPeap>(incomplete);
            Assert.Contains(nameof(ProfileBase.Password), error);

            // With no Type property the profile comes back as ProfilePersonal. The seven-character
            // password is kept but fails ValidatePassword, and error is non-empty.
            ProfileBase shortPassword = ProfileBase.Deserialize("{\"SSID\":\"x\",\"Password\":\"1234567\"}", out error);
            Assert.IsType<ProfilePersonal>(shortPassword);
            Assert.False(shortPassword.ValidatePassword());
            Assert.NotEmpty(error);
        }
    }

    public class CascadeHelperTests
    {
        /// <summary>
        /// The field is static, so the embedded file is parsed once with case-insensitive names and
        /// both cascade tests read the same collection.
        /// </summary>
        private static readonly CollectionOf<AliasSetting> Aliases = new Builder(string.Empty).FromEmbeddedAliasFile(true);

        /// <summary>
        /// Single throws when the name is absent or appears twice, so a renamed alias fails at this
        /// lookup instead of at a later assertion.
        /// </summary>
        private static AliasSetting Alias(string name) => Aliases.Single(a => a.Name == name);

        [Fact]
        public void CascadesGiveTheTargetsAndTheValuesTheyTake()
        {
            SettingDefinition vtx = Alias("_VirtualizationTechnology").Settings[0];
            SettingValue disable = vtx.Values.Single(v => v.Name == "DISABLE");

            Assert.Equal(new[] { "_VirtualizationTechnologyDirectedIO" }, CascadeHelper.GetCascadeSettingList(vtx));
            string targetValue = CascadeHelper.GetCascadeTargetValueForSourceValue(vtx, "_VirtualizationTechnologyDirectedIO", disable);
            Assert.Equal("Disable", CascadeHelper.GetValueLabelString(Alias("_VirtualizationTechnologyDirectedIO").Settings[0], targetValue));

            SettingDefinition bootMode = Alias("_BootMode").Settings[0];
            SettingValue uefi = bootMode.Values.Single(v => v.Name == "UEFI_NATIVE");
            // This cascade carries a regular expression instead of a value name.
            // ComputeValueFromRegex applies it to the source value's label, which for UEFI_NATIVE
            // gives UEFI.
            string regex = CascadeHelper.GetCascadeTargetValueForSourceValue(bootMode, "_NetworkBootProtocol", uefi);
            Assert.Equal("UEFI", CascadeHelper.ComputeValueFromRegex(uefi.Label, regex));
            Assert.Equal(string.Empty, CascadeHelper.GetCascadeTargetValueForSourceValue(bootMode, "_Unknown", uefi));
            Assert.Empty(CascadeHelper.GetCascadeSettingList(null));
        }

        [Fact]
        public void SettingLabelFallsBackToEnglishForACultureWithoutRegion()
        {
            // CurrentCulture belongs to the thread, so the saved culture is restored in finally
            // even when an assertion throws. Otherwise later code on the same thread would run
            // under the invariant culture.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Assert.Equal("Boot Mode", CascadeHelper.GetSettingLabelString("_BootMode"));
                Assert.Equal(string.Empty, CascadeHelper.GetSettingLabelString("_Unknown"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
