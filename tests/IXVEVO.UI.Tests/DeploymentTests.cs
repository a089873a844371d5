/*
 * Checks the two steps DeploymentDialog2 uses to list collections for a baseline and to deploy it
 * by collection name. The constructor writes localhost and LAB into the console's
 * recent-connection registry key before MIKCore.GetInstance. xUnit builds a new instance for each
 * test, so this runs before every test. AssignToWorkstations writes a baseline assignment
 * directly, so the dialog's view can be compared before and after a deployment exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.Win32;
using Xunit;

namespace IXVEVO.UI.Tests
{
    /// <summary>
    /// DeploymentDialog2's list and deploy steps against the site stand-in, which the console's registry setting
    /// points at this machine (as the README command does).
    /// </summary>
    public class DeploymentTests
    {
        private readonly MIKCore core;

        public DeploymentTests()
        {
            // CreateSubKey opens the key if it already exists, so repeated runs just overwrite the
            // two values; they are set before GetInstance so the connection uses them.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
            {
                key.SetValue("ServerName", "localhost");
                key.SetValue("SiteCode", "LAB");
            }
            core = MIKCore.GetInstance();
            Assert.NotNull(core);
        }

        private BaselineConfigurationItem NewBaseline()
        {
            // Eight hex characters of a new GUID keep baseline names distinct across tests and
            // runs on the same site.
            Assert.Equal(MIKResult.SUCCESS, core.CreateEmptyBaseline("UI Test " + Guid.NewGuid().ToString("N").Substring(0, 8), out BaselineConfigurationItem baseline));
            return baseline;
        }

        /// <summary>Assigns the baseline to the "Workstations" collection (LAB00010), as a finished deployment leaves it.</summary>
        private void AssignToWorkstations(BaselineConfigurationItem baseline)
        {
            int ciId = 0;
            // Takes the baseline's CI_ID (CIType_ID 2), which stays 0 if no row matches.
            foreach (IResultObject row in core.mikSCCM.RunQuery($"select * from SMS_ConfigurationItem where LocalizedDisplayName = '{baseline.Name}' and CIType_ID = 2"))
            {
                ciId = row["CI_ID"].IntegerValue;
            }
            IResultObject assignment = core.mikSCCM.GetConnectionObject().CreateInstance("SMS_BaselineAssignment");
            assignment["AssignmentName"].StringValue = baseline.Name;
            assignment["TargetCollectionID"].StringValue = "LAB00010";
            assignment["AssignedCIs"].IntegerArrayValue = new[] { ciId };
            assignment.Put();
        }

        [Fact]
        public void Collections_ShowWhereTheBaselineIsDeployed_AndDeployByNameReachesThatCollection()
        {
            BaselineConfigurationItem baseline = NewBaseline();
            // Before any assignment, every listed collection has Value false.
            Assert.All(DeploymentDialog2.GetCollections(core, baseline), c => Assert.False(c.Value));

            AssignToWorkstations(baseline);

            List<KeyValuePair<string, bool>> collections = DeploymentDialog2.GetCollections(core, baseline);
            // Names are sorted before comparing, so the dialog's list order does not matter, but
            // the set must be exactly these three.
            Assert.Equal(new[] { "All Systems", "All Users", "Workstations" }, collections.Select(c => c.Key).OrderBy(n => n));
            // Only the collection the baseline was assigned to is flagged true.
            Assert.Equal(new[] { "Workstations" }, collections.Where(c => c.Value).Select(c => c.Key));
            // The name resolves to LAB00010, where the baseline is already assigned, so DeployPolicy finishes there.
            Assert.Equal(MIKResult.SUCCESS, DeploymentDialog2.DeployToCollection(core, baseline, "Workstations"));
        }

        [Fact]
        public void DeployToCollection_UnknownCollection_IsRejected()
        {
            // A name that matches no collection gives INVALID_COLLECTION_POOL instead of a deploy
            // attempt.
            Assert.Equal(MIKResult.INVALID_COLLECTION_POOL, DeploymentDialog2.DeployToCollection(core, NewBaseline(), "No Such Collection"));
        }
    }
}
