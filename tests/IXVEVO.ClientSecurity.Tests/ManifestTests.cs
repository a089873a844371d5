/*
 * Round-trips the protection manifest. XMLHelper loads HEPManifest.xml from the test output folder
 * into a ManifestObject, and ManifestViewModelResolver.ToViewModel turns it into HEPApplications
 * with groups, items and custom categories. ToObject turns the model back, and its ToString output
 * is checked with LINQ to XML and against HEPManifest.xsd. LoadObjectFromXML also brings a
 * manifest with an older "ver" up to the shipped layout, keeping the admin's watchStatus choices
 * and custom items. The last test shows that this load needs the shipped file beside the tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity;
using Xunit;

namespace IXVEVO.ClientSecurity.Tests
{
    /// <summary>
    /// The Sure Run manifest: read into the page's model, changed and written back; an older policy manifest
    /// brought to the shipped layout. One class, so the tests that move HEPManifest.xml away run alone.
    /// </summary>
    public class ManifestTests
    {
        /// <summary>
        /// Watched-item guid attributes that the tests expect to find in the shipped manifest.
        /// </summary>
        private const string AgentGuid = "6f1c2b9e-3a41-4c7d-9e0b-2d8f5a7c1e01";
        private const string ProtectionGuid = "6f1c2b9e-3a41-4c7d-9e0b-2d8f5a7c1e02";
        private const string ConfigMgrGuid = "6f1c2b9e-3a41-4c7d-9e0b-2d8f5a7c1e03";

        private static string ManifestPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml");

        /// <summary>
        /// Compares guid strings exactly, and Single throws if the guid is missing or repeated.
        /// custom.Id.ToString() gives the lowercase hyphenated form, so the custom lookup only
        /// matches if ToObject writes the guid that way.
        /// </summary>
        private static XElement Item(XDocument manifest, string guid) =>
            manifest.Descendants("watchedItem").Single(item => (string)item.Attribute("guid") == guid);

        [Fact]
        public void Manifest_ReadChangedAndWrittenBack_KeepsTheChangesAndTheSchema()
        {
            ManifestObject manifest = XMLHelper.LoadObjectFromFile(ManifestPath);
            HEPApplications applications = ManifestViewModelResolver.ToViewModel(manifest);

            // Searches the items of every group by Id. Custom categories are reached separately,
            // through CustomCategories.
            Category agent = applications.Children.SelectMany(group => group.Children).Single(item => item.Id == Guid.Parse(AgentGuid));
            Category protection = applications.Children.SelectMany(group => group.Children).Single(item => item.Id == Guid.Parse(ProtectionGuid));
            // The agent item is selected in the shipped file, so deselecting it below is a real
            // change.
            Assert.True(agent.IsSelected);
            agent.IsSelected = false;
            protection.IsSelected = true;
            Category custom = Category.CreateItem(Guid.NewGuid(), "Line of business app", @"C:\Apps\lob.exe", "Contoso", true, applications.CustomCategories[0]);
            applications.CustomCategories[0].Children.Add(custom);

            ManifestObject saved = ManifestViewModelResolver.ToObject(applications);
            // Set on the converted object directly, before it is written out.
            saved.EnableNetworkIsolation = true;
            XDocument written = XDocument.Parse(saved.ToString());

            // The deselected agent item is written with watchStatus "2".
            Assert.Equal("2", (string)Item(written, AgentGuid).Attribute("watchStatus"));
            Assert.Equal("3", (string)Item(written, ProtectionGuid).Attribute("watchStatus")); // selected and installed
            XElement customItem = Item(written, custom.Id.ToString());
            // The exe element keeps only the file name taken from the item's path.
            Assert.Equal("lob.exe", (string)customItem.Element("exe").Attribute("name"));
            Assert.Equal("medium", (string)written.Root.Element("info").Element("operationMode").Attribute("selected"));

            var schemas = new XmlSchemaSet();
            schemas.Add("", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xsd"));
            string errors = "";
            // Collects every validation message into one string, so an empty result means the
            // document is valid.
            written.Validate(schemas, (sender, e) => errors += e.Message);
            Assert.Equal("", errors);

            // read back as a policy value: the custom item comes back in the custom group
            HEPApplications reloaded = ManifestViewModelResolver.ToViewModel(XMLHelper.LoadObjectFromXML(saved.ToString()));
            Assert.Equal(new[] { "Line of business app" }, reloaded.CustomCategories[0].Children.Select(item => item.Name));
        }

        [Fact]
        public void OlderPolicyManifest_IsBroughtToTheShippedLayout_KeepingItsChoicesAndCustomItems()
        {
            XDocument older = XDocument.Load(ManifestPath);
            // Makes the document look older: a lower version, one item removed, a changed choice
            // and an added custom item.
            older.Root.SetAttributeValue("ver", "M0.9");
            Item(older, ConfigMgrGuid).Remove();                                       // added by the newer manifest
            Item(older, AgentGuid).SetAttributeValue("watchStatus", "2");               // the admin turned it off
            // The group with groupId "9999" receives a custom watched item, built by hand in the
            // manifest's element layout.
            older.Descendants("group").Single(group => (string)group.Attribute("groupId") == "9999").Add(
                new XElement("watchedItem", new XAttribute("guid", "0a0b0c0d-0000-0000-0000-000000000001"), new XAttribute("watchStatus", "1"),
                    new XAttribute("description", "Old custom app"),
                    new XElement("exe", new XAttribute("name", "old.exe"), new XElement("path", new XAttribute("publisher", "Contoso"), @"C:\old.exe"))));

            // Parsed back from the upgraded object's ToString, so the checks see the XML it would
            // write.
            XDocument upgraded = XDocument.Parse(XMLHelper.LoadObjectFromXML(older.ToString()).ToString());

            // The version becomes "M1.0", the removed item returns, the agent keeps "2", and the
            // custom item appears exactly once.
            Assert.Equal("M1.0", (string)upgraded.Root.Attribute("ver"));
            Assert.NotNull(Item(upgraded, ConfigMgrGuid));
            Assert.Equal("2", (string)Item(upgraded, AgentGuid).Attribute("watchStatus"));
            Assert.Single(upgraded.Descendants("watchedItem"), item => (string)item.Attribute("description") == "Old custom app");
        }

        [Fact]
        public void Manifest_WithoutACustomGroup_IsSaved()
        {
            XDocument manifest = XDocument.Load(ManifestPath);
            // Removes the "9999" group, so the conversions must run without any custom group.
            manifest.Descendants("group").Single(group => (string)group.Attribute("groupId") == "9999").Remove();

            HEPApplications applications = ManifestViewModelResolver.ToViewModel(XMLHelper.LoadObjectFromXML(manifest.ToString()));
            applications.Children.SelectMany(group => group.Children).Single(item => item.Id == Guid.Parse(ConfigMgrGuid)).IsSelected = true;
            XDocument saved = XDocument.Parse(ManifestViewModelResolver.ToObject(applications).ToString());

            // A selected item in this manifest is written with watchStatus "1".
            Assert.Equal("1", (string)Item(saved, ConfigMgrGuid).Attribute("watchStatus"));
        }

        [Fact]
        public void Manifest_WithAPersistentItemButNoRemediationList_IsReadAndSaved()
        {
            XDocument manifest = XDocument.Load(ManifestPath);
            // Drops remList while one item turns on persistence and names its own guid as its
            // remediation.
            manifest.Root.Element("remList").Remove();
            Item(manifest, ConfigMgrGuid).SetAttributeValue("enablePersistence", "true");
            Item(manifest, ConfigMgrGuid).SetAttributeValue("remediation", ConfigMgrGuid);

            HEPApplications applications = ManifestViewModelResolver.ToViewModel(XMLHelper.LoadObjectFromXML(manifest.ToString()));
            applications.Children.SelectMany(group => group.Children).Single(item => item.Id == Guid.Parse(ConfigMgrGuid)).IsSelected = true;
            XDocument saved = XDocument.Parse(ManifestViewModelResolver.ToObject(applications).ToString());

            Assert.Equal("1", (string)Item(saved, ConfigMgrGuid).Attribute("watchStatus"));
            Assert.Equal("true", (string)Item(saved, ConfigMgrGuid).Attribute("enablePersistence"));
        }

        [Fact]
        public void StandardExecutables_AreCollectedFromEveryGroup()
        {
            // Keyed by exe name. Each value joins the group and item names with "->".
            var executables = Common.GetUniqueStandardExecutableWatchedItems();

            Assert.Equal("Security agents->Client security agent", executables["csagent.exe"]);
            // Exactly three unique names are expected across all groups.
            Assert.Equal(new[] { "ccmexec.exe", "csagent.exe", "epsvc.exe" }, executables.Keys.OrderBy(name => name));
        }

        [Fact]
        public void PolicyManifest_WithoutTheShippedManifest_CannotBeRead()
        {
            // The text is read before the move, so the input stays available once the file is
            // gone.
            string policyManifest = File.ReadAllText(ManifestPath);
            string moved = ManifestPath + ".moved";
            File.Move(ManifestPath, moved);
            try
            {
                Assert.Throws<FileNotFoundException>(() => XMLHelper.LoadObjectFromXML(policyManifest));
            }
            finally
            {
                // Moved back in finally, so the other tests in this class still find
                // HEPManifest.xml.
                File.Move(moved, ManifestPath);
            }
        }
    }
}
