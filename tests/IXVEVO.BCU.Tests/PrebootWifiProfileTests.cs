using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.BCU.UI;
using IXVEVO.Server.MIK.BCU.UI.PrebootWifi;
using Xunit;

namespace IXVEVO.BCU.Tests
{
    public class PrebootWifiProfileTests
    {
        // A self-signed CA certificate (DER, Base64), CN=Test Wi-Fi CA.
        private const string CaCertBase64 = "MIICDDCCAXWgAwIBAgIUUyY6wwdpT77n1pZAhyB4Xwwq4HIwDQYJKoZIhvcNAQELBQAwGDEWMBQGA1UEAwwNVGVzdCBXaS1GaSBDQTAeFw0yNjEyMTgxMTM5NTJaFw0zNjEyMTUxMTM5NTJaMBgxFjAUBgNVBAMMDVRlc3QgV2ktRmkgQ0EwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMXxgzSK8HHV3hDWCqcV1u1FUuMKcTrB0xBexeJLY6kT/UtxYkIQk4TXP3jDeVuBH77yKav/HaDmeiAIqHIkDxv9DeLB+9I9lHM6mceXT4pxRSMcitwp5Ex2HmovLsVpdSyayOnfLJH1hdg2dzYYyPI2BF8GtkwuquWhh50AxZvlAgMBAAGjUzBRMB0GA1UdDgQWBBSb69nNVoMzOc8yyINAU/z71KS/7jAfBgNVHSMEGDAWgBSb69nNVoMzOc8yyINAU/z71KS/7jAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAJQ3PfBPGgc0nzb2T/fWqeFyliKanCRU4KDr4Md4B+pYksFCr8DsC+HpQSWWOh2LdIQ9BGtB8vtn6pRmtdQWgsdohFVLdL5QN6qIWIJJ3RU371bEKevjN97fojDxR5jIEPccK1LV8RvJPBMeUqWo7sx2zfVsV0biRsuBVDgZv5YQ";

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
            Assert.Equal(stored, ProfileBase.Deserialize(profile.Serialize(true), out error).Serialize());
        }

        [Fact]
        public void ChangingTheKindKeepsOnlyTheFieldsTheNewKindUses()
        {
            var personal = new ProfilePersonal { SSID = "Office", Password = "secret-123", ScanAnyway = "Disable" };

            ProfileBase tls = ProfileBase.FromType(ProfileType.EapTls, personal);

            Assert.Equal(ProfileType.EapTls, tls.EnumType);
            Assert.Equal("Office", tls.SSID);
            Assert.Equal("Disable", tls.ScanAnyway);
            Assert.Null(tls.Password);
            // The view model finds the certificate field by reflection among the required fields.
            Assert.Contains(tls.GetType().GetField(nameof(ProfileBase.CaCert)), tls.RequiredFields);
            Assert.DoesNotContain(tls.GetType().GetField(nameof(ProfileBase.Password)), tls.RequiredFields.Concat(tls.OptionalFields));
            Assert.Equal(new[] { nameof(ProfileBase.CaCert) }, tls.VerifyRequiredFields());
            Assert.Null(ProfileBase.FromType(ProfileType.Invalid, personal));
        }

        [Fact]
        public void BadProfileTextIsReported()
        {
            Assert.Null(ProfileBase.Deserialize("not json", out string error));
            Assert.NotEmpty(error);
            Assert.Null(ProfileBase.Deserialize("{\"Type\":\"WEP\",\"SSID\":\"x\"}", out error));
            Assert.Contains("WEP", error);

            ProfileBase incomplete = ProfileBase.Deserialize("{\"Type\":\"PEAP\",\"SSID\":\"x\"}", out error);
            Assert.IsType<ProfileEapPeap>(incomplete);
            Assert.Contains(nameof(ProfileBase.Password), error);

            ProfileBase shortPassword = ProfileBase.Deserialize("{\"SSID\":\"x\",\"Password\":\"1234567\"}", out error);
            Assert.IsType<ProfilePersonal>(shortPassword);
            Assert.False(shortPassword.ValidatePassword());
            Assert.NotEmpty(error);
        }

        [Fact]
        public void CaCertificateFileIsStoredAsBase64AndDescribed()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cer");
            File.WriteAllBytes(file, Convert.FromBase64String(CaCertBase64));
            try
            {
                string base64 = ProfileBase.CertificateToBase64(file, new SecureString(), out string information, "\n");

                Assert.Equal(CaCertBase64, base64);
                Assert.Contains("Test Wi-Fi CA", information);
                ProfileBase.CertificateFromBase64(base64, out string readBack, "\n");
                Assert.Equal(information, readBack);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    public class CascadeHelperTests
    {
        private static readonly CollectionOf<AliasSetting> Aliases = new Builder(string.Empty).FromEmbeddedAliasFile(true);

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
            string regex = CascadeHelper.GetCascadeTargetValueForSourceValue(bootMode, "_NetworkBootProtocol", uefi);
            Assert.Equal("UEFI", CascadeHelper.ComputeValueFromRegex(uefi.Label, regex));
            Assert.Equal(string.Empty, CascadeHelper.GetCascadeTargetValueForSourceValue(bootMode, "_Unknown", uefi));
            Assert.Empty(CascadeHelper.GetCascadeSettingList(null));
        }

        [Fact]
        public void SettingLabelFallsBackToEnglishForACultureWithoutRegion()
        {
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
