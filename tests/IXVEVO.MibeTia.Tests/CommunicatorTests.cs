/*
 * Drives the dashboard's script object through callbacks, against the inventory InventorySite
 * saves, and checks the JSON each call hands back. Call and CallTable turn a callback into parsed
 * JObjects, and Names sorts device names so comparisons ignore row order. Some calls build on
 * earlier ones on the same instance: the search filters the list a preceding collection load
 * built, and the drill-downs follow a count call. The last test covers an unknown collection, a
 * device with no summary, and a communicator with no connection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Manageability.ConfigurationManager;
using Newtonsoft.Json.Linq;
using Plugin.MibeTia;
using Xunit;

namespace IXVEVO.MibeTia.Tests
{
    /// <summary>
    /// The dashboard page's calls, as it makes them through the script object, on inventory saved in the SDK stand-in.
    /// </summary>
    public class CommunicatorTests
    {
        /// <summary>
        /// Builds a communicator for one named collection; by default that is the pilots' display
        /// name, as the table labels show it.
        /// </summary>
        private static ScriptAndServerCommunicator Dashboard(string collectionName = "Image Assist Pilots")
        {
            return new ScriptAndServerCommunicator(collectionName, InventorySite.Connection);
        }

        /// <summary>
        /// The result is read only after the returned task completes, so the callback must have run
        /// by then; otherwise json is still null when parsed.
        /// </summary>
        private static async Task<JObject> Call(Func<Action<string>, Task> call)
        {
            string json = null;
            await call(result => json = result);
            return JObject.Parse(json);
        }

        private static async Task<(JObject Devices, JObject Labels)> CallTable(Func<Action<string, string>, Task> call)
        {
            string devices = null, labels = null;
            await call((deviceJson, labelJson) => { devices = deviceJson; labels = labelJson; });
            // The device JSON may be absent and is then returned as null, while the label JSON is
            // always parsed.
            return (devices == null ? null : JObject.Parse(devices), JObject.Parse(labels));
        }

        private static string[] Names(JObject devices) => devices["DeviceList"].Select(d => (string)d["Name"]).OrderBy(n => n).ToArray();

        [Fact]
        public async Task SiteSummary_CountsClientDevicesOnceEachAndDrillsIntoAHealthBucket()
        {
            // The plug-in dashboard node's script object once a collection is configured (DashboardController).
            var dashboard = new ScriptAndServerCommunicator(InventorySite.Connection);

            var labels = await Call(cb => dashboard.GetConfiguredPluginDashboardLabels(cb));
            Assert.Equal("Devices Health Status", (string)labels["HealthStatus"]);
            var counts = await Call(cb => dashboard.GetAllDeviceCount(cb));
            Assert.Null(counts["Error"]);
            // Each of the four client devices is saved in two collections yet counted once. Health
            // codes 1, 6 and 7 plus one device with no summary give one device per bucket, in the
            // order good, fair, poor, no data.
            Assert.Equal(new[] { 1, 1, 1, 1 }, counts["DeviceHealthCounts"].ToObject<int[]>()); // good, fair, poor, no data
            // These count devices, not installations. The device with a critical success count of
            // 2 adds 1 to the first entry, and the one with a recommended success count of 1 fills
            // the second.
            Assert.Equal(new[] { 1, 1 }, counts["DeviceInstallationsSuccessCounts"].ToObject<int[]>());
            Assert.Equal(new[] { 1, 0 }, counts["DeviceInstallationsFailureCounts"].ToObject<int[]>());
            // Likewise, the recommended action-required count of 3 on one device shows as 1.
            Assert.Equal(new[] { 0, 1 }, counts["DeviceActionRequiredCounts"].ToObject<int[]>());
            Assert.Equal(new[] { "Good", "Fair", "Poor", "No Data" }, counts["DeviceHealthLabels"].ToObject<string[]>());

            // The page's drill-down on the "Poor" bucket: a device of a collection no dashboard is open for.
            var (poor, tableLabels) = await CallTable(cb => dashboard.CreateDeviceList("\"7\"", "\"DeviceHealthCounts\"", cb));
            Assert.Equal(new[] { "KIOSK-01" }, Names(poor));
            Assert.Equal("Lumen AiO 24", (string)poor["DeviceList"][0]["Model"]);
            Assert.Equal("Devices", (string)tableLabels["SelectedContainer"]);
            Assert.Equal(JTokenType.Null, tableLabels["CollectionName"].Type);
        }

        [Fact]
        public async Task CollectionTable_ListsItsClientMembersWithInventoryDetails()
        {
            var (devices, labels) = await CallTable(cb => Dashboard().CreateDeviceListBasedOnCollectionId("\"" + InventorySite.Pilots + "\"", "\"Image Assist Pilots\"", cb));

            Assert.Equal("Image Assist Pilots", (string)labels["CollectionName"]);
            Assert.Equal(new[] { "PC-ALPHA", "PC-BRAVO", "PC-CHARLIE" }, Names(devices));
            var alpha = devices["DeviceList"].Single(d => (string)d["Name"] == "PC-ALPHA");
            Assert.Equal("Aster 14", (string)alpha["Model"]);
            Assert.Equal("Q78 Ver. 01.10", (string)alpha["BiosVersion"]);
            Assert.Equal("SN-ALPHA", (string)alpha["SerialNumber"]);
            Assert.Equal("Good", (string)alpha["DeviceHealthLabel"]);
            Assert.Equal("Success", (string)alpha["LastOperationStatus"]);
            var charlie = devices["DeviceList"].Single(d => (string)d["Name"] == "PC-CHARLIE");
            // PC-CHARLIE has inventory rows but no summary row, so it shows as No Data with status
            // Not Applicable.
            Assert.Equal("No Data", (string)charlie["DeviceHealthLabel"]);
            Assert.Equal("Not Applicable", (string)charlie["LastOperationStatus"]);
        }

        [Fact]
        public async Task DrillDown_OnACountBucketRepeatsWithoutDuplicates()
        {
            var dashboard = new ScriptAndServerCommunicator(InventorySite.Connection);
            await Call(cb => dashboard.GetAllDeviceCount(cb));

            // Here the bucket arguments are bare names, not JSON-quoted. Only PC-BRAVO has a
            // nonzero critical failure count.
            var (failed, _) = await CallTable(cb => dashboard.CreateDeviceList("CriticalInstallationsFailureCount", "DeviceInstallationsFailureCounts", cb));
            // The same drill-down must still return one row, so repeated calls do not pile up
            // earlier results.
            var (failedAgain, _) = await CallTable(cb => dashboard.CreateDeviceList("CriticalInstallationsFailureCount", "DeviceInstallationsFailureCounts", cb));
            Assert.Equal(new[] { "PC-BRAVO" }, Names(failed));
            Assert.Equal(new[] { "PC-BRAVO" }, Names(failedAgain));
        }

        [Fact]
        public async Task Search_KeepsOnlyMatchingDevicesAndComparesWholeIds()
        {
            var dashboard = Dashboard();
            // Loads the pilots' list on this instance first, with the ID unquoted; the filter
            // below searches that list.
            await CallTable(cb => dashboard.CreateDeviceListBasedOnCollectionId(InventorySite.Pilots, "Image Assist Pilots", cb));

            // PC-BRAVO is 16777220; PC-ALPHA's 6777220 is a substring of it and must not match.
            var found = await Call(cb => dashboard.CreateFilterDeviceDataList("Vireo", cb));
            // "Vireo" matches PC-BRAVO's model name. PC-ALPHA must not match through its resource
            // ID being a substring of BRAVO's.
            Assert.Equal(new[] { "PC-BRAVO" }, Names(found));

            var cleared = await Call(cb => dashboard.CreateFilterDeviceDataList("", cb));
            Assert.Equal(3, cleared["DeviceList"].Count());
        }

        [Fact]
        public void DeviceDetail_ReportsPlatformRecommendationsAndRemediations()
        {
            var inventory = new HardwareInventory(InventorySite.Connection);
            var detail = JObject.Parse(new DeviceDetailScriptCommunicator("PC-ALPHA", inventory.GetDeviceId("PC-ALPHA"), inventory).GetDeviceData());

            var platform = detail["PlatformDetailObject"];
            Assert.Equal("PC-ALPHA", (string)platform["Name"]);
            // Expected values follow from the saved rows: SystemId is the baseboard product, the
            // OS text joins caption and build number, the architecture comes from the system type,
            // and the BIOS security code becomes readable text.
            Assert.Equal("8723", (string)platform["SystemId"]);
            Assert.Equal("Windows 10 Enterprise, Version 19045", (string)platform["OsDescription"]);
            Assert.Equal("x64", (string)platform["OsArchitecture"]);
            Assert.Equal("Protected by BEAM", (string)platform["BiosSetupSecurity"]);
            Assert.Equal("Good", (string)platform["DeviceHealthLabel"]);

            // Sorted by ID so recommendation 11 comes first; its severity and comment codes are
            // expected in readable form.
            var recommendations = detail["RecommendationsList"].OrderBy(r => (string)r["RecommendationId"]).ToArray();
            Assert.Equal(new[] { "Critical", "Recommended" }, recommendations.Select(r => (string)r["Severity"]));
            Assert.Equal("Update (critical)", (string)recommendations[0]["Comments"]);

            var remediations = detail["RemediationList"].OrderBy(r => (string)r["RemediationId"]).ToArray();
            // Component names and package IDs are expected to match the recommendations with the
            // same IDs. Remediation 11's description carries success and a reboot marker and
            // yields Success, Yes and the text after the equals sign; 12 has no description and
            // yields Failure, No and Error.
            Assert.Equal(new[] { "System BIOS", "Audio Driver" }, remediations.Select(r => (string)r["ComponentName"]));
            Assert.Equal(new[] { "sp150001", "sp150002" }, remediations.Select(r => (string)r["SoftPaqId"]));
            Assert.Equal(new[] { "Success", "Failure" }, remediations.Select(r => (string)r["Result"]));
            Assert.Equal(new[] { "Yes", "No" }, remediations.Select(r => (string)r["RebootRequired"]));
            Assert.Equal(new[] { "Installed, restart pending", "Error" }, remediations.Select(r => (string)r["ReturnDescription"]));
            Assert.Equal(new[] { "Install completed", "Install timed out" }, remediations.Select(r => (string)r["Status"]));
        }

        [Fact]
        public async Task ErrorPaths_UnknownCollectionNoInventoryAndNoConnection()
        {
            var (unknown, labels) = await CallTable(cb => Dashboard().CreateDeviceListBasedOnCollectionId("LAB09999", "Gone", cb));
            Assert.Empty(unknown["DeviceList"]);
            Assert.Null(labels["Error"]);

            var inventory = new HardwareInventory(InventorySite.Connection);
            Assert.Null(inventory.GetDeviceId("NO-SUCH-PC"));
            // PC-CHARLIE has a resource ID but no summary, recommendations or remediations, so the
            // detail has a null platform object and empty lists.
            var detail = JObject.Parse(new DeviceDetailScriptCommunicator("PC-CHARLIE", inventory.GetDeviceId("PC-CHARLIE"), inventory).GetDeviceData());
            Assert.Equal(JTokenType.Null, detail["PlatformDetailObject"].Type);
            Assert.Empty(detail["RecommendationsList"]);
            Assert.Empty(detail["RemediationList"]);

            // A collection that is not configured has no inventory connection: the dashboard reports the error.
            var notConfigured = new ScriptAndServerCommunicator("Kiosks");
            Assert.Equal("MibeTia is not configured for the collection Kiosks", (string)JObject.Parse(notConfigured.GetNoConfiguredDashboardLabels())["MELDANORNotConfiguredForAnyCollection"]);
            var counts = await Call(cb => notConfigured.GetAllDeviceCount(cb));
            Assert.NotNull(counts["Error"]);
            Assert.Equal("An error occurred while loading the MELDANOR dashboard.", (string)JObject.Parse(notConfigured.GetErrorDashboardLabels())["Error"]);
        }
    }
}
