/*
 * Integration tests for the report layer, run against a live site and the collection named by
 * ReportSite. They cover three areas. Hardware criteria are WQL queries scoped to that collection,
 * whose device lists are combined by ListExpression. Compliance reports are generated, exported to
 * CSV, saved, listed, loaded back and deleted through ReportIOUtils. Collection lookups and the
 * failure paths for missing collections, results and saved files are checked too. Each test builds
 * its own temporary names from a GUID and removes the files it made in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Server.MIK.Report;
using Xunit;

namespace IXVEVO.Report.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test first checks that the shared
        /// site connection exists.
        /// </summary>
        public ReportTests()
        {
            Assert.NotNull(ReportSite.Connection);
        }

        private static List<DeviceInformation> Devices(string query)
        {
            // Each criterion's WQL runs on its own and returns only devices in
            // ReportSite.Collection, which is why an Intel device outside it does not appear.
            return ReportUtils.GenerateHardwareInventoryReport(query, ReportSite.Collection);
        }

        private static string[] Ids(List<DeviceInformation> devices)
        {
            // Sorting makes the assertions independent of the order the site returns devices.
            return devices.Select(d => d.DeviceId).OrderBy(id => id).ToArray();
        }

        // HardwareInventoryReport keeps its view's WPF columns, and its criteria take their classes from the site
        // server through PowerShell (HardwareInventoryClassTable), so neither runs under Mono: the site queries of
        // criteria and the expression its Generate builds from their device lists (ListExpression) are run here
        [Fact]
        public void HardwareCriteria_QueryTheCollectionAndCombineAndBeforeOrAndGroups()
        {
            var intel = Devices("SELECT * FROM SMS_G_System_PROCESSOR WHERE Name LIKE '%Intel%'");
            var serialB = Devices("SELECT * FROM SMS_G_System_PC_BIOS WHERE SerialNumber = 'SN-B'");
            var fast = Devices("SELECT * FROM SMS_G_System_PROCESSOR WHERE MaxClockSpeed = 3000");
            // 103 is Intel but outside the collection
            Assert.Equal(new[] { "101" }, Ids(intel));

            // Intel AND SN-B OR 3000 MHz: And binds first
            var expression = new ListExpression<DeviceInformation>();
            expression.Add(intel);
            expression.Add(LogicalOperator.And);
            expression.Add(serialB);
            expression.Add(LogicalOperator.Or);
            expression.Add(fast);
            // With Intel = {101}, the And pair keeps only 101 if it is SN-B, so 102 can only come
            // from the 3000 MHz list joined by Or.
            Assert.Equal(new[] { "101", "102" }, Ids(expression.Evaluate2()));

            // Intel AND (SN-B OR 3000 MHz): Generate adds a group's Start mark before its first criterion (and no End
            // mark after the last criterion)
            expression = new ListExpression<DeviceInformation>();
            expression.Add(intel);
            expression.Add(LogicalOperator.And);
            // The Start mark opens a group that runs to the end of the expression, so the Or is
            // evaluated before the And; 102 drops out because it is not Intel.
            expression.Add(ConditionSelectionGroup.Start);
            expression.Add(serialB);
            expression.Add(LogicalOperator.Or);
            expression.Add(fast);
            Assert.Equal(new[] { "101" }, Ids(expression.Evaluate2()));

            // NOT LIKE reaches the site too: the non-Intel member
            Assert.Equal(new[] { "102" }, Ids(Devices("SELECT * FROM SMS_G_System_PROCESSOR WHERE Name NOT LIKE '%Intel%'")));
        }

        [Fact]
        public void ComplianceReport_ExportsResultsToCsvAndSavesWithThem()
        {
            // A GUID suffix keeps both the CSV and the saved report name unique, so runs do not
            // collide with earlier leftovers.
            string name = "compliance-test-" + Guid.NewGuid().ToString("N");
            string csv = Path.Combine(Path.GetTempPath(), name + ".csv");
            var report = new ComplianceReport(ReportSite.Collection, ReportType.SURE_START_POLICY);
            Assert.True(report.IsValid);
            // Generate returns a list of DeviceComplianceInformation, and the test edits entries
            // of that list below.
            var results = (List<DeviceComplianceInformation>)report.Generate();
            try
            {
                Assert.True(report.Export(csv));
                // The header has spaces after its commas while data rows do not; sorting maps the
                // header to an empty key so it comes first and the rows follow in text order, so
                // file row order is not asserted.
                Assert.Equal(new[] { "Device ID, Name, Model, Compliance", "101,PC-101,Nimbus 840,Compliant", "102,PC-102,Cirrus 450,Non Compliant" },
                    File.ReadAllLines(csv).OrderBy(l => l.StartsWith("Device") ? "" : l).ToArray());
                // The configuration item's model name in the first result maps back to the display
                // name of the report type.
                Assert.Equal("Sure Start Policy", ReportUtils.GetCINameFromModelName(results[0].ComplianceStatus.CI_ModelName));

                // a result with extra inventory properties must not stop the report being saved
                results[0].DeviceInfo.AdditionalProperties["Processor.Name"] = new HardwareInventoryPropertyValue { Name = "Name", Value = "Intel Core i5" };
                // Save writes a .hwreport file into the report folder, which the next lines check
                // both on disk and in the saved-report listing.
                Assert.True(report.Save(name));
                Assert.True(File.Exists(Path.Combine(ReportIOUtils.GetReportFolderPath(), name + ".hwreport")));
                Assert.Contains(name, ReportIOUtils.GetSavedHardwareReportFileNames());
                Assert.Equal(name, Assert.IsType<ComplianceReport>(ReportIOUtils.LoadReport(name)).Name);
                var loaded = new ComplianceReport();
                // Load fills a blank report from the saved file, restoring name, report type and
                // query string.
                Assert.True(loaded.Load(name));
                Assert.Equal(name, loaded.Name);
                Assert.Equal(ReportType.SURE_START_POLICY, loaded.ReportType);
                Assert.Equal(report.QueryString, loaded.QueryString);
            }
            finally
            {
                File.Delete(csv);
                ReportIOUtils.DeleteReport(name);
            }
            Assert.DoesNotContain(name, ReportIOUtils.GetSavedHardwareReportFileNames());
        }

        [Fact]
        public void ComplianceReport_ExportFailingOnARow_LeavesTheFileFreeForTheNextExport()
        {
            string csv = Path.Combine(Path.GetTempPath(), "compliance-test-" + Guid.NewGuid().ToString("N") + ".csv");
            var report = new ComplianceReport(ReportSite.Collection, ReportType.SURE_START_POLICY);
            var results = (List<DeviceComplianceInformation>)report.Generate();
            // An empty DeviceComplianceInformation makes the export of that row fail; the test
            // relies on this being the list Export writes from.
            results.Add(new DeviceComplianceInformation());
            try
            {
                Assert.False(report.Export(csv));
                results.RemoveAt(results.Count - 1);
                // The second export to the same path succeeds only if the failed one released the
                // file; the file then holds a header plus the two devices, three lines.
                Assert.True(report.Export(csv));
                Assert.Equal(3, File.ReadAllLines(csv).Length);
            }
            finally
            {
                File.Delete(csv);
            }
        }

        [Fact]
        public void ReportUtils_AnswersCollectionsFromTheSite()
        {
            var collections = ReportUtils.GetAllCollectionNames();
            Assert.Contains("All Systems", collections);
            Assert.Contains(ReportSite.Collection, collections);
            Assert.True(ReportUtils.IsCollectionPresent(ReportSite.Collection));
            Assert.False(ReportUtils.IsCollectionPresent("No Such Collection"));

            // An empty class name yields an empty property list rather than an exception.
            Assert.Empty(ReportUtils.GetHardwareInventoryProperties(""));
        }

        [Fact]
        public void Reports_RejectMissingCollectionResultsAndFiles()
        {
            // An empty collection name makes the report invalid.
            Assert.False(new ComplianceReport("", ReportType.SURE_START_POLICY).IsValid);
            // A report built without a collection has no results, so Export returns false instead
            // of writing a file.
            Assert.False(new ComplianceReport().Export(Path.Combine(Path.GetTempPath(), "never.csv")));

            string missing = "missing-" + Guid.NewGuid().ToString("N");
            Assert.Null(ReportIOUtils.LoadReport(missing));
            Assert.False(new ComplianceReport().Load(missing));
        }
    }
}
