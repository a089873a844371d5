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
        public ReportTests()
        {
            Assert.NotNull(ReportSite.Connection);
        }

        private static HardwareInventoryConditionStatement Criterion(LogicalOperator op, string className, string field, HardwareInventoryCondition condition, string text)
        {
            var property = ReportUtils.GetHardwareInventoryProperties(className).Single(p => p.Name == field);
            return new HardwareInventoryConditionStatement(ConditionSelectionGroup.None, op, className, property, condition, text);
        }

        private static List<string> Run(List<HardwareInventoryConditionStatement> criteria)
        {
            var report = new HardwareInventoryReport(ReportSite.Collection, criteria);
            var result = (HardwareInventoryReportResult)report.Generate();
            return result.DeviceInfoList.Select(d => d.DeviceId).OrderBy(id => id).ToList();
        }

        [Fact]
        public void HardwareReport_CombinesCriteriaWithAndOrAndGroupsWithinTheCollection()
        {
            var intel = Criterion(LogicalOperator.And, "Processor", "Name", HardwareInventoryCondition.Contain, "Intel");
            var serialB = Criterion(LogicalOperator.And, "PC BIOS", "SerialNumber", HardwareInventoryCondition.Equal, "SN-B");
            var fast = Criterion(LogicalOperator.Or, "Processor", "MaxClockSpeed", HardwareInventoryCondition.Equal, "3000");
            Assert.Equal("SELECT * FROM SMS_G_System_PROCESSOR WHERE Name LIKE '%Intel%'", intel.Query);
            Assert.Equal("SELECT * FROM SMS_G_System_PC_BIOS WHERE SerialNumber = 'SN-B'", serialB.Query);
            Assert.Equal("SELECT * FROM SMS_G_System_PROCESSOR WHERE MaxClockSpeed = 3000", fast.Query);

            // Intel AND SN-B OR 3000 MHz: And binds first; 103 is Intel but outside the collection
            Assert.Equal(new[] { "101", "102" }, Run(new List<HardwareInventoryConditionStatement> { intel, serialB, fast }));

            // Intel AND (SN-B OR 3000 MHz), grouped as the editor groups the selected rows
            var criteria = new List<IReportConditionStatement> { intel, serialB, fast };
            serialB.IsSelected = true;
            fast.IsSelected = true;
            Assert.True(ConditionStatementGroups.GroupSelected(criteria));
            var report = new HardwareInventoryReport { CollectionName = ReportSite.Collection, CriteriaList = criteria };
            var result = (HardwareInventoryReportResult)report.Generate();
            DeviceInformation device = Assert.Single(result.DeviceInfoList);
            Assert.Equal("101", device.DeviceId);
            Assert.Equal("PC-101", device.DeviceName);
            Assert.Equal("Nimbus 840", device.Model);
            Assert.Equal("Intel Core i5", device.AdditionalProperties["Processor.Name"].Value);
            Assert.Equal("SN-A", device.AdditionalProperties["PC BIOS.SerialNumber"].Value);
            Assert.True(result.AdditionalColumnVisibilityMap["Processor.Name"]);
            Assert.False(result.AdditionalColumnVisibilityMap["PC BIOS.ReleaseDate"]);

            // NOT LIKE reaches the site too: the non-Intel member
            var notIntel = Criterion(LogicalOperator.And, "Processor", "Name", HardwareInventoryCondition.NotContain, "Intel");
            Assert.Equal(new[] { "102" }, Run(new List<HardwareInventoryConditionStatement> { notIntel }));
        }

        [Fact]
        public void HardwareReport_SavedIsListedAndLoadsBackWithItsCriteria()
        {
            string name = "report-test-" + Guid.NewGuid().ToString("N");
            var criteria = new List<HardwareInventoryConditionStatement>
            {
                Criterion(LogicalOperator.And, "Processor", "Name", HardwareInventoryCondition.Contain, "Intel"),
                Criterion(LogicalOperator.Or, "PC BIOS", "SerialNumber", HardwareInventoryCondition.NotEqual, "SN-B"),
            };
            var report = new HardwareInventoryReport(ReportSite.Collection, criteria);
            try
            {
                Assert.True(report.Save(name));
                Assert.True(File.Exists(Path.Combine(ReportIOUtils.GetReportFolderPath(), name + ".hwreport")));
                Assert.Contains(name, ReportIOUtils.GetSavedHardwareReportFileNames());

                var listed = Assert.IsType<HardwareInventoryReport>(ReportIOUtils.LoadReport(name));
                Assert.Equal(name, listed.Name);

                var loaded = new HardwareInventoryReport();
                Assert.True(loaded.Load(name));
                Assert.Equal(name, loaded.Name);
                Assert.Equal(ReportSite.Collection, loaded.CollectionName);
                Assert.Equal(report.QueryString, loaded.QueryString);
                Assert.True(loaded.IsValid);
                Assert.Equal(new[] { "101" }, ((HardwareInventoryReportResult)loaded.Generate()).DeviceInfoList.Select(d => d.DeviceId).ToArray());
            }
            finally
            {
                ReportIOUtils.DeleteReport(name);
            }
            Assert.DoesNotContain(name, ReportIOUtils.GetSavedHardwareReportFileNames());
        }

        [Fact]
        public void ComplianceReport_ExportsResultsToCsvAndSavesWithThem()
        {
            string name = "compliance-test-" + Guid.NewGuid().ToString("N");
            string csv = Path.Combine(Path.GetTempPath(), name + ".csv");
            var report = new ComplianceReport(ReportSite.Collection, ReportType.SURE_START_POLICY);
            Assert.True(report.IsValid);
            var results = (List<DeviceComplianceInformation>)report.Generate();
            try
            {
                Assert.True(report.Export(csv));
                Assert.Equal(new[] { "Device ID, Name, Model, Compliance", "101,PC-101,Nimbus 840,Compliant", "102,PC-102,Cirrus 450,Non Compliant" },
                    File.ReadAllLines(csv).OrderBy(l => l.StartsWith("Device") ? "" : l).ToArray());
                Assert.Equal("Sure Start Policy", ReportUtils.GetCINameFromModelName(results[0].ComplianceStatus.CI_ModelName));

                // a result with extra inventory properties must not stop the report being saved
                results[0].DeviceInfo.AdditionalProperties["Processor.Name"] = new HardwareInventoryPropertyValue { Name = "Name", Value = "Intel Core i5" };
                Assert.True(report.Save(name));
                var loaded = new ComplianceReport();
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
        }

        [Fact]
        public void ReportUtils_AnswersCollectionsAndInventoryClassesFromTheSite()
        {
            var collections = ReportUtils.GetAllCollectionNames();
            Assert.Contains("All Systems", collections);
            Assert.Contains(ReportSite.Collection, collections);
            Assert.True(ReportUtils.IsCollectionPresent(ReportSite.Collection));
            Assert.False(ReportUtils.IsCollectionPresent("No Such Collection"));

            Assert.Equal(new[] { "PC BIOS", "Processor" }, ReportUtils.GetHardwareInventoryClasses().ToArray());
            var bios = ReportUtils.GetHardwareInventoryProperties("PC BIOS");
            Assert.Equal(new[] { "SerialNumber", "ReleaseDate" }, bios.Select(p => p.Name).ToArray());
            Assert.Equal(new[] { HardwareInventoryPropertyDataType.String, HardwareInventoryPropertyDataType.DateTime }, bios.Select(p => p.DataType).ToArray());
            Assert.Equal(HardwareInventoryPropertyDataType.Number, ReportUtils.GetHardwareInventoryProperties("Processor")[1].DataType);
            Assert.Equal("SMS_G_System_PC_BIOS", ReportUtils.GetHardareInventoryClassName("PC BIOS"));
            Assert.Empty(ReportUtils.GetHardwareInventoryProperties(""));
        }

        [Fact]
        public void Reports_RejectEmptyCriteriaAndMissingFiles()
        {
            Assert.Null(new HardwareInventoryReport(ReportSite.Collection, new List<HardwareInventoryConditionStatement>()).Generate());
            var unfinished = new HardwareInventoryConditionStatement(ConditionSelectionGroup.None, LogicalOperator.And, "", null, HardwareInventoryCondition.Equal, "");
            Assert.False(new HardwareInventoryReport(ReportSite.Collection, new List<HardwareInventoryConditionStatement> { unfinished }).IsValid);
            Assert.False(new ComplianceReport("", ReportType.SURE_START_POLICY).IsValid);
            Assert.False(new ComplianceReport().Export(Path.Combine(Path.GetTempPath(), "never.csv")));

            string missing = "missing-" + Guid.NewGuid().ToString("N");
            Assert.Null(ReportIOUtils.LoadReport(missing));
            Assert.False(new HardwareInventoryReport().Load(missing));
            Assert.False(new ComplianceReport().Load(missing));
        }
    }
}
