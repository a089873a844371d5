/*
 * Integration tests for the task sequence SDK against a local site with code LAB. A shared helper
 * builds and saves a sample package: a group holding a driver step with a WMI condition and a
 * package install, followed by a reboot. Tests then read it back through TaskSequenceEditor and
 * replace or append steps. SupportKit lists, distributes and deletes packages. SCCMConnection and
 * WMIConnection report server and site. SupportKit takes its server from the console's registry
 * entry, which PointConsoleAt rewrites, so tests run one at a time and the unreachable-server test
 * restores localhost when it finishes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IXVEVO.SCCM.SDK.TaskSequence;
using IXVEVO.SCCM.SDK.TaskSequence.Conditions;
using IXVEVO.SCCM.SDK.TaskSequence.DriversSteps;
using IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps;
using IXVEVO.SCCM.SDK.TaskSequence.SoftwareSteps;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Win32;
using Xunit;

// The support kit reads the console's last connection from the registry, which all tests share.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.SCCM.Tests
{
    public class TaskSequenceTests
    {
        /// <summary>
        /// Current-user registry key holding the console's last server and site code, which
        /// SupportKit reads to open its own connection.
        /// </summary>
        private const string MruKey = @"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1";

        private static WqlConnectionManager Connect(string server = "localhost")
        {
            var connection = new WqlConnectionManager();
            // Connect opens the WQL connection; tests other than the closed-connection one use it
            // while it is still open.
            connection.Connect(server);
            return connection;
        }

        private static void PointConsoleAt(string server)
        {
            // SiteCode is always written as LAB, so only the server changes between tests.
            WinRegistry.Write(RegistryHive.CurrentUser, MruKey, "ServerName", server);
            WinRegistry.Write(RegistryHive.CurrentUser, MruKey, "SiteCode", "LAB");
        }

        private static ApplyDriverPackage DriverStep(WqlConnectionManager connection, string driverPackageId)
        {
            // Every driver step gets the same name, which is what lets the editor test match and
            // replace it by name.
            return new ApplyDriverPackage(connection) { Name = "Apply Drivers", DriverPackageID = driverPackageId, UnsignedDriver = true };
        }

        private static IResultObject Sequence(WqlConnectionManager connection, List<IResultObject> steps)
        {
            // An embedded SMS_TaskSequence instance holds the step array that CreatePackage and
            // SetSequence store.
            IResultObject sequence = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence");
            sequence.SetArrayItems("Steps", steps);
            return sequence;
        }

        /// <summary>A group { driver step with a WMI condition, package install } and a reboot, saved as a new package.</summary>
        private static IResultObject SaveSample(WqlConnectionManager connection, string name)
        {
            var wmi = new WMIQueryExpression(connection) { Namespace = @"root\cimv2", Query = "select * from Win32_ComputerSystem where Model like '%Nimbus%'" };
            var condition = new Condition(connection);
            // The WMI query becomes one expression of the condition, and GetCondition turns it
            // into the object set on the driver step.
            condition.AddExpression(wmi.GetExpression());
            ApplyDriverPackage drivers = DriverStep(connection, "LAB000D1");
            drivers.Condition = condition.GetCondition();
            var install = new InstallPackage(connection) { Name = "Install Agent", PackageID = "LAB000P1", ProgramName = "Install" };
            var group = new NewGroup(connection) { Name = "Drivers" };
            // Child steps go in as result objects in this order, which the read-back tests rely
            // on: driver step first, install second.
            group.Steps = new List<IResultObject> { drivers.GetStep(), install.GetStep() };
            var reboot = new Reboot(connection) { Name = "Restart", Target = "HD", MessageTimeout = 60 };

            var package = new Package(connection) { Name = name, Description = "test", Category = "Drivers" };
            // CreatePackage returns the stored package and hands back the method's result through
            // the out parameter, which must be non-null for the save to count.
            IResultObject saved = package.CreatePackage(Sequence(connection, new List<IResultObject> { group.GetStep(), reboot.GetStep() }), out IResultObject result);
            Assert.NotNull(result);
            return saved;
        }

        [Fact]
        public void SavedTaskSequenceReadsBackWithStepsAndCondition()
        {
            WqlConnectionManager connection = Connect();
            IResultObject package = SaveSample(connection, "Driver update");

            // RetrieveSteps turns the stored sequence into a tree of TaskSequenceStep, with
            // children only for groups.
            List<TaskSequenceStep> steps = TaskSequenceEditor.RetrieveSteps(package, connection);

            Assert.Equal(new[] { "Drivers", "Restart" }, steps.Select(s => s.StepName));
            Assert.Equal(new[] { "Apply Drivers", "Install Agent" }, steps[0].Steps.Select(s => s.StepName));
            // The reboot is not a group, so its Steps stays null rather than an empty list.
            Assert.Null(steps[1].Steps);

            var editor = new TaskSequenceEditor(connection, package);
            Assert.True(editor.IsGroupWithFilterExist("SMS_TaskSequence_Group", "Drivers"));
            // Matching needs both the class and the name: "Restart" is a reboot step, not a group,
            // so it is not found.
            Assert.False(editor.IsGroupWithFilterExist("SMS_TaskSequence_Group", "Restart"));
            IResultObject driverStep = editor.TaskSequenceSteps[0].GetArrayItems("Steps")[0];
            var savedCondition = (IResultObject)driverStep["Condition"].ObjectValue;
            // The condition survives the save as an embedded object whose first operand carries
            // the WMI query text.
            Assert.Contains("Nimbus", savedCondition.GetArrayItems("Operands")[0]["Query"].StringValue);
        }

        [Fact]
        public void RetrieveStepsOfAnUnsavedPackageGivesNull()
        {
            WqlConnectionManager connection = Connect();
            // CreateInstance makes a package that was never stored, so there is no sequence to
            // read and the result is null.
            IResultObject unsaved = connection.CreateInstance("SMS_TaskSequencePackage");

            Assert.Null(TaskSequenceEditor.RetrieveSteps(unsaved, connection));
        }

        [Fact]
        public void EditorReplacesSameNamedDriverStepAndTheSavedSequenceReferencesTheNewPackage()
        {
            WqlConnectionManager connection = Connect();
            IResultObject package = SaveSample(connection, "Driver refresh");
            var editor = new TaskSequenceEditor(connection, package);

            // A step of the driver class with the same name as the existing one replaces it inside
            // the group, keeping its first position.
            List<IResultObject> steps = editor.AddStepInExistingList(new List<IResultObject> { DriverStep(connection, "LAB000D2").GetStep() },
                "SMS_TaskSequence_ApplyDriverPackageAction");
            // SetSequence stores the edited step list on the package, and a fresh editor then
            // reads it back from the site.
            connection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence",
                new Dictionary<string, object> { { "TaskSequence", Sequence(connection, steps) }, { "TaskSequencePackage", package } });

            List<IResultObject> groupSteps = new TaskSequenceEditor(connection, package).TaskSequenceSteps[0].GetArrayItems("Steps");
            Assert.Equal(new[] { "Apply Drivers", "Install Agent" }, groupSteps.Select(s => s["Name"].StringValue));
            Assert.Equal("LAB000D2", groupSteps[0]["DriverPackageID"].StringValue);

            // A class that does not occur in the sequence has nothing to replace, so the step is
            // added at the end of the top-level list.
            List<IResultObject> appended = editor.AddStepInExistingList(new List<IResultObject> { new Reboot(connection) { Name = "Last" }.GetStep() },
                "SMS_TaskSequence_NoSuchAction");
            Assert.Equal("Last", appended.Last()["Name"].StringValue);
        }

        [Fact]
        public void EditorFailsWhenTheSavedSequenceCannotBeReadInsteadOfStartingEmpty()
        {
            WqlConnectionManager connection = Connect();
            IResultObject package = SaveSample(connection, "Driver rollout");
            // Closing the connection makes the editor's read of the stored sequence fail; the test
            // expects that error to surface as SmsException.
            connection.Close();

            Assert.Throws<SmsException>(() => new TaskSequenceEditor(connection, package));
        }

        [Fact]
        public void SupportKitListsDistributesAndDeletes()
        {
            // SupportKit connects through the registry entry, so the console must point at this
            // site before any of its calls.
            PointConsoleAt("localhost");
            WqlConnectionManager connection = Connect();
            string packageId = SaveSample(connection, "Support kit sample")["PackageID"].StringValue;

            Assert.Contains("Workstations", SupportKit.GetAllDeviceCollection());
            Assert.Contains("localhost", SupportKit.GetAllDistributionPoint().Keys);
            Assert.Contains(new KeyValuePair<string, string>(packageId, "Support kit sample"), SupportKit.GetAllTaskSequencePackage());
            Assert.Equal(packageId, SupportKit.GetTaskSequenceObjectfromName("Support kit sample")["PackageID"].StringValue);

            // Distributing the sequence also sends the packages its steps reference, the driver
            // package and the install package, which the next query finds on the distribution
            // point.
            Assert.True(SupportKit.DistributeTaskSequencePackage(null, "localhost", packageId));
            var onDp = connection.QueryProcessor.ExecuteQuery("select * from SMS_DistributionPoint where SiteCode = 'LAB'")
                .Cast<IResultObject>().Select(dp => dp["PackageID"].StringValue).ToList();
            Assert.Contains("LAB000D1", onDp);
            Assert.Contains("LAB000P1", onDp);
            // Everything it references is on the distribution point already.
            Assert.False(SupportKit.DistributeTaskSequencePackage(null, "localhost", packageId));

            // Deleting returns 0 when the package is removed and 1 on a second call when it no
            // longer exists.
            Assert.Equal(0, SupportKit.DeleteSingleTaskSequence(packageId));
            Assert.DoesNotContain(packageId, SupportKit.GetAllTaskSequencePackage().Select(p => p.Key));
            Assert.Equal(1, SupportKit.DeleteSingleTaskSequence(packageId));
            Assert.Null(SupportKit.GetTaskSequenceObjectfromID(packageId));
        }

        [Fact]
        public void SupportKitGivesEmptyListsWhenTheSiteServerCannotBeReached()
        {
            PointConsoleAt("unreachable-site-server");
            try
            {
                // An unreachable server gives empty lists instead of throwing.
                Assert.Empty(SupportKit.GetAllDeviceCollection());
                Assert.Empty(SupportKit.GetAllTaskSequencePackage());
            }
            finally
            {
                // Restoring localhost in finally keeps later tests, which read the same registry
                // entry, pointed at the working site.
                PointConsoleAt("localhost");
            }
        }

        [Fact]
        public void ConnectionsTakeServerAndSiteFromTheConnectionObject()
        {
            // The host name, not "localhost", is used so the server name the connection reports
            // can be compared with it.
            var console = new SCCMConnection(Connect(Dns.GetHostName()));
            Assert.True(console.ConnectionOpened());
            Assert.Equal(Dns.GetHostName(), console.GetSiteServerName());
            Assert.Equal("LAB", console.GetSiteServerCode());

            // Null user and password connect with the current account; site code and a query must
            // still work.
            var remote = new WMIConnection(Dns.GetHostName(), null, null);
            Assert.Equal("LAB", remote.ServerSiteCode);
            Assert.NotNull(remote.SccmConnection.RunQuery("SELECT * FROM SMS_Collection Where Name = 'All Systems'"));

            // A server that cannot be reached leaves Connection null rather than throwing.
            Assert.Null(new WMIConnection("unreachable-site-server", "user", "password").Connection);
        }
    }
}
