/*
 * Runs MIKCore's site jobs against the site that SiteFixture shares with every test in the "site"
 * collection, then checks their effects on the site itself. Tests that need a baseline make a
 * fresh one with site.NewBaseline and call one MIKCore job. They confirm the result by querying
 * site classes through mikSCCM.RunQuery or site.Count, not by the returned MIKResult alone.
 * IsAssigned and ConfigurationManagementAgent read client settings assignments and the agent
 * component, and Counters reads the anti-replay counters before and after a signed policy is
 * saved. The last test runs the program's entry point with Console.Out redirected and searches the
 * printed text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Server.MIK.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Xunit;

namespace IXVEVO.SDKCore.Tests
{
    /// <summary>MIKCore's site jobs: deploy, hardware inventory, P21 keys, BEAM counters, and the program's start.</summary>
    [Collection("site")]
    public class SiteJobTests
    {
        /// <summary>
        /// The same SiteFixture instance is injected into each test of the "site" collection, so
        /// anything one test stores on the site, such as certificates or counters, is still there
        /// for the next.
        /// </summary>
        private readonly SiteFixture site;

        public SiteJobTests(SiteFixture site)
        {
            this.site = site;
        }

        /// <summary>
        /// Looks up the client settings by name and keeps the SettingsID of the last matching row.
        /// It then counts assignments of that ID to SiteFixture.CollectionId. A name with no match
        /// leaves the ID at 0, and the &amp;&amp; returns false without running the second query.
        /// </summary>
        private bool IsAssigned(string clientSettingsName)
        {
            int settingsId = 0;
            foreach (IResultObject settings in site.Core.mikSCCM.RunQuery($"select * from SMS_ClientSettings where Name = '{clientSettingsName}'"))
            {
                settingsId = settings["SettingsID"].IntegerValue;
            }
            return settingsId != 0 && site.Count($"select * from SMS_ClientSettingsAssignment where ClientSettingsID = {settingsId} and CollectionID = '{SiteFixture.CollectionId}'") > 0;
        }

        private IResultObject ConfigurationManagementAgent()
        {
            // Fetches the Configuration Management Agent component of site LAB by its full key
            // path; the deploy test reads its Flags to see whether the agent was switched on.
            return site.Core.mikSCCM.GetConnectionObject().GetInstance("SMS_SCI_ClientComp.FileType=2,ItemType='Client Component',SiteCode='LAB',ItemName='Configuration Management Agent'");
        }

        [Fact]
        public void DeployPolicy_EnablesTheAgentAssignsTheLogAndClientSettingsAndStopsAtTheAssignmentDate()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            // CreatePolicy with an empty password and ActivateDeviceGuard enabled gives
            // DeployPolicy a configured item to deploy; its own result is not checked here.
            site.Core.CreatePolicy(FeatureType.DEVICE_GUARD_POLICY, baseline, new Dictionary<string, object> { { "withPassword", "" }, { "ActivateDeviceGuard", "Enable" } });

            // Mono lacks ManagementDateTimeConverter.ToDmtfDateTime (MIKCI.AssignConfigurationBaseline), the last step
            Assert.Equal(MIKResult.FAILED_TO_DEPLOY_POLICY, site.Core.DeployPolicy(baseline, SiteFixture.CollectionId));

            // The steps before the failing one still ran: Flags reads "1" for the enabled agent,
            // and both client settings below are assigned to the collection.
            Assert.Equal("1", ConfigurationManagementAgent()["Flags"].StringValue);
            Assert.True(IsAssigned("IXVEVO Device Guard Plugin Log"));
            Assert.True(IsAssigned("MIK CI Deployment"));
            // No baseline assignment under the baseline's name exists, so the run stopped before
            // assigning the baseline itself.
            Assert.Equal(0, site.Count($"select * from SMS_BaselineAssignment where AssignmentName = '{baseline.Name}'"));
        }

        [Fact]
        public void DeployPolicy_BaselineAlreadyAssignedToTheCollection_Succeeds()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            // An assignment with the baseline's name and collection is written first; AssignedCIs
            // is left unset, unlike the next test, yet DeployPolicy still returns SUCCESS.
            IResultObject assignment = site.Core.mikSCCM.GetConnectionObject().CreateInstance("SMS_BaselineAssignment");
            assignment["AssignmentName"].StringValue = baseline.Name;
            assignment["TargetCollectionID"].StringValue = SiteFixture.CollectionId;
            assignment.Put();

            Assert.Equal(MIKResult.SUCCESS, site.Core.DeployPolicy(baseline, SiteFixture.CollectionId));
        }

        [Fact]
        public void CreatePolicy_InAnAssignedBaseline_DeploysTheAuditLogToTheAssignedCollection()
        {
            BaselineConfigurationItem baseline = site.NewBaseline();
            int baselineId = 0;
            // CIType_ID 2 limits the query to baselines; the last matching CI_ID is kept, and it
            // stays 0 if no row matches.
            foreach (IResultObject row in site.Core.mikSCCM.RunQuery($"select * from SMS_ConfigurationItem where LocalizedDisplayName = '{baseline.Name}' and CIType_ID = 2"))
            {
                baselineId = row["CI_ID"].IntegerValue;
            }
            IResultObject assignment = site.Core.mikSCCM.GetConnectionObject().CreateInstance("SMS_BaselineAssignment");
            assignment["AssignmentName"].StringValue = baseline.Name;
            assignment["TargetCollectionID"].StringValue = SiteFixture.CollectionId;
            // Linking the assignment to the baseline's CI ID gives CreatePolicy a collection the
            // baseline is assigned to, where the audit log settings must then be assigned.
            assignment["AssignedCIs"].IntegerArrayValue = new[] { baselineId };
            assignment.Put();

            // Enabling AuditLog in a Sure Start policy is the setting that brings in the audit log
            // client settings checked below.
            Assert.Equal(MIKResult.SUCCESS, site.Core.CreatePolicy(FeatureType.SURE_START_POLICY, baseline, new Dictionary<string, object> { { "withPassword", "" }, { "AuditLog", "Enable" } }));

            Assert.True(IsAssigned("IXVEVO Sure Start Audit Log"));
        }

        [Fact]
        public void CreateHardwareInventory_ImportsTheReportingClassAndCreatesItsClientSettings()
        {
            // One call must both import the reporting class into the site's inventory and create
            // the matching client settings.
            Assert.Equal(MIKResult.SUCCESS, site.Core.CreateHardwareInventory(HardwareInventoryFeatureType.IPM_PLUS_LOG));

            // The expected MOF is the embedded resource text, and a report counts as imported only
            // if its MofBuffer equals it exactly, so any change in whitespace or line endings
            // fails.
            string mof = Resource.GetEmbeddedResourceStreamData("IXVEVO.Server.MIK.SDKCore.MOFs.IPMPlusLogReportingClass.mof");
            bool imported = false;
            foreach (IResultObject report in site.Core.mikSCCM.RunQuery("select * from SMS_InventoryReport"))
            {
                // The |= keeps scanning every report; one exact match sets imported for good.
                imported |= report["MofBuffer"].StringValue == mof;
            }
            Assert.True(imported);
            // Requiring exactly 1 also fails if the job created duplicate client settings with the
            // same name.
            Assert.Equal(1, site.Count("select * from SMS_ClientSettings where Name = 'IXVEVO IPM+ Event Log'"));
        }

        [Fact]
        public void StoreP21Certificate_KeysAreFoundAndTheStoredSigningKeyIsTheFilesKey()
        {
            // An empty SecureString is passed as the pfx password, matching the "" used to open
            // the same file below.
            Assert.Equal(MIKResult.SUCCESS, site.Core.StoreP21Certificate(P21Certificate.SIGN, SiteFixture.DataFile("sign.pfx"), new System.Security.SecureString()));

            Assert.Equal(MIKResult.SUCCESS, site.Core.CheckForP21Keys());
            Assert.Equal(MIKResult.SUCCESS, site.Core.CheckForP21SigningKey());
            // Reads back the public key modulus stored under P21SignKey, the name the SIGN
            // certificate's key is checked under.
            Assert.Equal(MIKResult.SUCCESS, new P21Utils(site.Core.mikSCCM).GetPublicKeyModulus("P21SignKey", out byte[] storedModulus));
            // ExportParameters gives the modulus big-endian, so it is reversed to compare byte for
            // byte: a modulus starting 0xC3 and ending 0x01 is compared as 0x01 … 0xC3.
            byte[] fileModulus = ((RSA)new X509Certificate2(SiteFixture.DataFile("sign.pfx"), "").PublicKey.Key).ExportParameters(false).Modulus;
            Array.Reverse(fileModulus); // GetPublicKeyModulus gives the modulus little-endian
            Assert.Equal(fileModulus, storedModulus);
        }

        [Fact]
        public void StoredIACertificate_IsRetrievedWithItsBytes()
        {
            Assert.Equal(MIKResult.SUCCESS, site.Core.StoreIACertificate(SiteFixture.DataFile("sign.pfx"), new System.Security.SecureString()));

            Assert.Equal(MIKResult.SUCCESS, site.Core.RetrieveIACertificate(out byte[] certificateBytes));
            // Opening the retrieved bytes with the empty password and comparing thumbprints shows
            // they hold the same certificate as the file.
            Assert.Equal(new X509Certificate2(SiteFixture.DataFile("sign.pfx"), "").Thumbprint, new X509Certificate2(certificateBytes, "").Thumbprint);
        }

        [Fact]
        public void StoreP21Certificate_MissingFile_Fails()
        {
            // A path that does not exist must come back as FAILED_TO_STORE_CERTIFICATE rather than
            // as an exception out of StoreP21Certificate.
            Assert.Equal(MIKResult.FAILED_TO_STORE_CERTIFICATE, site.Core.StoreP21Certificate(P21Certificate.SIGN, SiteFixture.DataFile("missing.pfx"), new System.Security.SecureString()));
        }

        /// <summary>
        /// Returns the pair RetriveARCounter reads for AntiReplayCounter; the 1/1 start values are
        /// what is returned when the read throws MIKInSufficientPrivilegesException.
        /// </summary>
        private (uint setting, uint action) Counters()
        {
            uint setting = 1, action = 1;
            try
            {
                site.Core.mikSCCM.RetriveARCounter("AntiReplayCounter", ref setting, ref action);
            }
            catch (MIKInSufficientPrivilegesException)
            {
                // not stored yet: the manager starts from 1/1
            }
            return (setting, action);
        }

        [Fact]
        public void SaveCounters_StoresTheSettingCounterTheBeamSignatureUsed()
        {
            // The BEAM manager is reset before the counters are read, so the saved counters
            // reflect only the policy created in this test.
            site.Core.ResetBeamManager();
            var before = Counters();

            Assert.Equal(MIKResult.SUCCESS, site.Core.CreatePolicy(FeatureType.SURE_START_POLICY, site.NewBaseline(), new Dictionary<string, object> { { "withPassword", "" }, { "LockBIOSVersion", "Enable" } }));
            site.Core.SaveCounters();

            // One signed policy moves the setting counter up by one and leaves the action counter
            // alone: from 1/1 the stored pair becomes 2/1.
            Assert.Equal((before.setting + 1, before.action), Counters());
        }

        [Fact]
        public void Program_CreatesTheBaselineAndEndsWithItsMessageWhenTheKeyFileIsMissing()
        {
            // The entry point prints to Console.Out. The previous writer is restored in finally,
            // so a failure here does not leave later tests writing into this StringWriter.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Invoke passes null for the arguments, so the entry point must take no
                // parameters; with no key file present the program prints INVALID_CERTIFICATE.
                typeof(MIKCore).Assembly.EntryPoint.Invoke(null, null);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains(MIKResult.INVALID_CERTIFICATE.ToString(), output.ToString());
            // The run still created a baseline whose name ends in " MIK Baseline" before stopping,
            // found among all baselines on the site.
            Assert.Contains(site.Core.GetAllConfigurationBaselines(), baseline => baseline.Name.EndsWith(" MIK Baseline"));
        }
    }
}
