using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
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
        private static MIKCore Site()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            MIKCore core = MIKCore.GetInstance();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            Assert.Equal(MIKResult.SUCCESS, core.StoreP21Certificate(P21Certificate.SIGN, Path.Combine(data, "sign.pfx"), new System.Security.SecureString()));
            Assert.Equal(MIKResult.SUCCESS, core.StoreP21Certificate(P21Certificate.KEY_ENFORCEMENT, Path.Combine(data, "kek.pfx"), new System.Security.SecureString()));
            return core;
        }

        private static Dictionary<FeatureType, Dictionary<string, object>> PluginDictionaries(string pinMinLength)
        {
            return new Dictionary<FeatureType, Dictionary<string, object>>
            {
                { FeatureType.ClientSecurity, new Dictionary<string, object> { { "MFAWindowsLogonEnabled", "True" }, { "LogonPolicyAdmin", "1,4,16,32,2,640,4096" }, { "PinMinLength", pinMinLength }, { "PasswordBypassMaxAttempts", (uint)5 } } },
                { FeatureType.HEP, new Dictionary<string, object> { { "HEPEnabled", "Enabled" }, { "Manifest", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml")) } } },
                { FeatureType.PreBootAuthentication, new Dictionary<string, object> { { "SigningKeyPath", "" }, { "KEKeyCertificatePath", "" }, { "P21CommandType", P21Commands.CreatePackage } } },
            };
        }

        [Fact]
        public void SavedPolicy_LoadsBackForEdit_AndAnEditIsSavedIntoTheSameBaseline()
        {
            MIKCore core = Site();
            Assert.Equal(MIKResult.SUCCESS, core.CreateEmptyBaseline("Client Security " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));

            var created = new CSMInformationManager(PluginDictionaries("5"));
            Assert.True(created.SavePolicy(core, baseline, PluginDictionaries("5"), out List<string> failed, false), string.Join(",", failed));

            var edit = new CSMInformationManager(PluginDictionaries("4"));
            Assert.True(edit.RetrievePolicy(core, baseline, out failed), string.Join(",", failed));
            Assert.Equal("5", edit[FeatureType.ClientSecurity]["PinMinLength"].ToString());
            Assert.Equal("1,4,16,32,2,640,4096", edit[FeatureType.ClientSecurity]["LogonPolicyAdmin"].ToString());
            Assert.Contains("csagent.exe", edit[FeatureType.HEP]["Manifest"].ToString());

            Dictionary<FeatureType, Dictionary<string, object>> changed = PluginDictionaries("6");
            Assert.True(edit.SavePolicy(core, baseline, changed, out failed, true), string.Join(",", failed));
            var reread = new CSMInformationManager(PluginDictionaries("4"));
            Assert.True(reread.RetrievePolicy(core, baseline, out failed));
            Assert.Equal("6", reread[FeatureType.ClientSecurity]["PinMinLength"].ToString());
        }

        [Fact]
        public void BaselineWithoutTheClientSecurityPolicy_CannotBeLoadedForEdit()
        {
            MIKCore core = Site();
            Assert.Equal(MIKResult.SUCCESS, core.CreateEmptyBaseline("Empty " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));

            var edit = new CSMInformationManager(PluginDictionaries("4"));

            Assert.False(edit.RetrievePolicy(core, baseline, out List<string> failed));
            Assert.Equal(new[] { MIKPlugin.GetPluginName(FeatureType.CLIENT_SECURITY_POLICY) }, failed);
            Assert.Equal("4", edit[FeatureType.ClientSecurity]["PinMinLength"]);
        }
    }
}
