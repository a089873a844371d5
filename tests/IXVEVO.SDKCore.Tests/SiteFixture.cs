/*
 * Shared xUnit fixture for the "site" collection. It writes the console's registry entry before
 * calling MIKCore.GetInstance, because that call reads the entry, then stores both P21
 * certificates from the test Data folder. NewBaseline gives each test its own empty baseline, and
 * Count counts the rows of a WQL query on the core's connection.
 */
using System;
using System.IO;
using IXVEVO.Server.MIK.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.SDKCore.Tests
{
    /// <summary>
    /// Points the console's registry setting (the one MIKCore.GetInstance reads) at this machine's site, as the README
    /// command does, connects, and stores the P21 signing and key-endorsement keys the BEAM-signing features need.
    /// </summary>
    public class SiteFixture
    {
        public const string CollectionId = "LAB00010";

        public MIKCore Core { get; }

        /// <summary>
        /// Test data files are copied to the output folder, so paths resolve from the app domain's
        /// base directory.
        /// </summary>
        public static string DataFile(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);

        public SiteFixture()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            Core = MIKCore.GetInstance();
            Assert.NotNull(Core);
            // Both certificates are stored with an empty SecureString as their password.
            Assert.Equal(MIKResult.SUCCESS, Core.StoreP21Certificate(P21Certificate.SIGN, DataFile("sign.pfx"), new System.Security.SecureString()));
            Assert.Equal(MIKResult.SUCCESS, Core.StoreP21Certificate(P21Certificate.KEY_ENFORCEMENT, DataFile("kek.pfx"), new System.Security.SecureString()));
        }

        public BaselineConfigurationItem NewBaseline(string name = "Test Baseline")
        {
            // Eight GUID characters make each baseline name unique, for example "Test Baseline
            // 1a2b3c4d", so tests sharing the site never clash.
            Assert.Equal(MIKResult.SUCCESS, Core.CreateEmptyBaseline(name + " " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));
            return baseline;
        }

        public int Count(string wql)
        {
            int count = 0;
            // The query result is only enumerated, so the count is the number of rows it yields.
            foreach (IResultObject row in Core.mikSCCM.RunQuery(wql))
            {
                count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Binds the name "site" to SiteFixture, so one instance is created and shared by every class
    /// marked with that collection.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
