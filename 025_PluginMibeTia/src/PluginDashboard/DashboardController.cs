/*
 * When the console view finishes initializing, starts the log once, reads the site's collections
 * into the shared ConfiguredCollections.SiteCollections list, works out which collection the node
 * stands for and whether it is configured, and shows Dashboard.html with that information
 * injected. The page talks back through a ScriptAndServerCommunicator chosen to match. ReadPage
 * serves the embedded pages here and in DeviceDetailPopup.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using IXVEVO.Manageability.ConfigurationManager;
using Microsoft.ConfigurationManagement.AdminConsole.Views.Common;
using Newtonsoft.Json;
using Plugin.MibeTia.CollectionDashboard;
using Plugin.MibeTia.Entities;

namespace Plugin.MibeTia.PluginDashboard
{
    /// <summary>
    /// Shows the dashboard page of the selected collection (or the summary of all, on the plug-in dashboard node) in a browser whose script object is a ScriptAndServerCommunicator.
    /// </summary>
    public class DashboardController : OverviewControllerBase
    {
        /// <summary>
        /// A node named "MELDANOR: Workstations" stands for the collection "Workstations"; a name
        /// without the prefix is the plug-in dashboard node.
        /// </summary>
        private const string NodePrefix = "MELDANOR: ";

        public override void EndInit()
        {
            base.EndInit();
            if (!SerilogInitialize.IsLogExist()) { SerilogInitialize.SerilogInit("PatchAssistantLog.log"); }

            var collectionName = ScopeNode.DisplayName.StartsWith(NodePrefix) ? ScopeNode.DisplayName.Substring(NodePrefix.Length) : null; // null: the plug-in dashboard node
            var configurationManager = new ConfigurationManagerConnection(ConnectionManager);
            // Replaced on each view initialization; the configure form reads this list.
            ConfiguredCollections.SiteCollections = new HardwareInventory(configurationManager)
                .GetDeviceSummary("SELECT CollectionID, Name FROM SMS_Collection")
                .Select(row => new DeviceCollection { CollectionId = row["CollectionID"], CollectionName = row["Name"] })
                .ToList();
            // Matched by name, the first of equally named collections wins; no match leaves the id
            // null and the collection unconfigured.
            var collectionId = ConfiguredCollections.SiteCollections.FirstOrDefault(c => c.CollectionName == collectionName)?.CollectionId;

            // the plug-in dashboard node: configured once any collection is
            var configured = collectionName == null ? ConfiguredCollections.Load().Count > 0 : collectionId != null && ConfiguredCollections.IsConfigured(collectionId);
            // Four communicator constructors cover node kind times configured state. The quoted
            // placeholder becomes a JSON object, e.g. {"id":null,"name":null,"configured":false}
            // on an unconfigured dashboard node.
            var browser = new WebBrowser
            {
                Dock = DockStyle.Fill,
                ObjectForScripting = collectionName == null
                    ? (configured ? new ScriptAndServerCommunicator(configurationManager) : new ScriptAndServerCommunicator())
                    : configured
                        ? new ScriptAndServerCommunicator(collectionName, configurationManager)
                        : new ScriptAndServerCommunicator(collectionName),
                DocumentText = ReadPage("Dashboard.html")
                    .Replace("\"##COLLECTION##\"", JsonConvert.SerializeObject(new { id = configured ? collectionId : null, name = collectionName, configured }))
            };
            Content = new WindowsFormsHost { Child = browser };
        }

        /// <summary>Reads a page embedded under Pages/.</summary>
        public static string ReadPage(string name)
        {
            // A name with no embedded resource gives a null stream, and the StreamReader
            // constructor then throws.
            using (var reader = new StreamReader(typeof(DashboardController).Assembly.GetManifestResourceStream("Plugin.MibeTia.Pages." + name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
