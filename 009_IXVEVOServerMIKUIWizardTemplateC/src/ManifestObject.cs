/*
 * Wraps the HEP manifest, held as a DynamicXml, exposing it to the UI as a tree of IItem objects
 * and editing the XML in place. The constructor and UpdateManifestItems build Items from the XML.
 * The editing methods change only the XML, so Items is stale after an edit until
 * UpdateManifestItems runs again. A watched item is linked to its reinstall settings by a shared
 * key: its remediation attribute, which for custom items is its guid, matches the name of a rem
 * element under remList. ToString delegates to the wrapped DynamicXml.
 */
using   System;
using   System.Collections.Generic;
using   System.Linq;
using   System.Xml.Linq;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public sealed class ManifestObject
    {
        private readonly DynamicXml m_Xml;
        /// <summary>
        /// RemoveDeleteWatchedItems and DeleteAllCustomWatchedItems find the custom group by this
        /// name, ignoring case. AddCustomItem instead locates the group by its groupId attribute.
        /// </summary>
        private const   string      CustomManifestName = "custom";

        public ManifestObject(DynamicXml xml)
        {
            m_Xml = xml;
            // Items is built once here from the wrapped XML.
            Items = UpdateItems(m_Xml);
        }

        public IList<IItem> Items { get; set; }

        /// <summary>
        /// Update Manifest item from the CSS client to manifest XML file which reside at Agent location
        /// </summary>
        /// <param name="id">Item id</param>
        /// <param name="watchStatus">Item watch status</param>
        public void UpdatedItemWatchStatus(Guid id, int watchStatus)
        {
            // The element is looked up by its guid attribute. When no element has that guid,
            // nothing changes and no error is reported.
            var xElement = m_Xml.GetElementFromAttribute("guid", id.ToString());
            if (xElement != null)
                xElement["watchStatus"] = watchStatus.ToString();
        }

        /// <summary>
        /// Update Items in manifest UI from Manifest xml
        /// </summary>
        public void UpdateManifestItems()
        {
            // Replaces Items with a freshly built tree, so references to the previous list do not
            // see later changes.
            Items = UpdateItems(m_Xml);
        }

        /// <summary>
        /// Checks if the persistence is enabled in the manifest file
        /// </summary>
        public bool IsPersistenceEnabled()
        {
            // Reads info/enablePersistence from the manifest root; a missing info element or
            // attribute gives false. Convert.ToBoolean accepts "true" or "false" in any case and
            // throws FormatException on other text.
            if (m_Xml.ManifestXml.Element("info")?.Attribute("enablePersistence") != null)
                return Convert.ToBoolean(m_Xml.ManifestXml.Element("info")?.Attribute("enablePersistence")?.Value);
            else
                return false;
        }

        /// <summary>
        /// Enable or Disable Persistence flag in the manifest xml
        /// </summary>
        public void EnableDisablePersistence(bool enablePersistence)
        {
            // Only an existing attribute is updated. When info or enablePersistence is absent, the
            // call does nothing and creates neither. bool.ToString gives "True" or "False", so
            // ToLower stores the lower-case form that SetHepSummary compares with.
            if (m_Xml.ManifestXml.Element("info")?.Attribute("enablePersistence") != null)
                m_Xml.ManifestXml.Element("info")
                     .Attribute("enablePersistence")
                     .Value = Convert.ToString(enablePersistence)
                                     .ToLower();
        }

        /// <summary>
        /// Add Remediation Entry to the manifest xml
        /// </summary>
        public bool AddRemediationEntry(string remediationEntryName, string downloadUrl, string commandLine, string publisher, string originalFileName, bool isCustom)
        {
            // Finds the rem entry under remList whose name equals remediationEntryName. A missing
            // remList or entry leaves the XML unchanged and makes the method return false.
            var xrems    = m_Xml.ManifestXml.Element("remList");
            var xrem     = xrems?.Elements()
                                .FirstOrDefault(el => el.Attribute("name") != null && el.Attribute("name")
                                                                                        ?.Value == remediationEntryName);
            // Appends a new remediation child with a fixed download action and a timeout of "10";
            // an entry that already has one gets a second. When commandLine is empty the params
            // argument is null, and XElement skips null content, so the attribute is left out.
            xrem?.Add(new XElement("remediation",
                                   new XAttribute("action", "download"),
                                   new XAttribute("url", downloadUrl),
                                   !string.IsNullOrEmpty(commandLine) ? new XAttribute("params", commandLine) : null,
                                   new XAttribute("publisher", publisher),
                                   new XAttribute("timeout_in_minutes", "10"),
                                   new XAttribute("originalFileName", originalFileName),
                                   new XAttribute("isCustom", isCustom.ToString().ToLower())));
            return xrem != null;
        }

        /// <summary>
        /// Returns the first child of elementName whose attributeName equals attributeValue. Only
        /// direct children of the manifest root are searched for elementName. Null is returned when
        /// the element or a match is missing.
        /// </summary>
        public XElement GetElements(string elementName, string attributeName, string attributeValue)
        {
            var xElements  = m_Xml.ManifestXml.Element(elementName);
            var xresult    = xElements?.Elements()
                           .Where(el => el.Attribute(attributeName) != null && el.Attribute(attributeName).Value == attributeValue)
                           .FirstOrDefault();
            return xresult;
        }

        /// <summary>
        /// Delegates the lookup to DynamicXml, the same search UpdatedItemWatchStatus and
        /// UpdateAddCustomWatchItem use to find items by guid.
        /// </summary>
        public DynamicXml GetElementFromAttribute(string attributeName, string attributeValue)
        {
            return m_Xml.GetElementFromAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// Updates the watched item with this guid, or adds it to the custom group when no element
        /// has that guid. For an existing item it rewrites status, description, path, publisher and
        /// exe name. It then updates the reinstall settings in the rem entry named after the guid.
        /// </summary>
        public void UpdateAddCustomWatchItem(Guid id, string description, string publisher, string path, int watchStatus, bool persistenceEnabled,
                                             string downloadUrl, string installerFilename, string installerPublisher, string installerCommand)
        {
            // Find manifest item and update only the xml property. If it does not exist then it will add custom watched item to the xml file.
            var xItem = m_Xml.GetElementFromAttribute("guid", id.ToString());

            if (xItem != null)
            {
                xItem["watchStatus"] = watchStatus.ToString();
                xItem["description"] = description;

                // An item without a minAgentVersion gets "3.0", the same value AddCustomItem
                // writes for new items.
                if (string.IsNullOrEmpty(xItem["minAgentVersion"]))
                    xItem["minAgentVersion"] = "3.0";

                // An existing item must already contain a path element with a publisher attribute
                // and an exe element with a name attribute. Otherwise FirstOrDefault returns null,
                // and setting Value throws NullReferenceException.
                xItem.ManifestXml.Descendants("path")
                     .FirstOrDefault().Value = path;

                xItem.ManifestXml.Descendants("path")
                     .Attributes()
                     .FirstOrDefault(a => a.Name.ToString() == "publisher").Value = publisher;

                // The exe name is the text after the last backslash, so "C:\Tools\app.exe" gives
                // "app.exe". A path with no backslash gives LastIndexOf -1, so the whole path is
                // used.
                xItem.ManifestXml.Descendants("exe")
                     .Attributes()
                     .FirstOrDefault(a => a.Name.ToString() == "name").Value = path.Substring(path.LastIndexOf("\\") + 1);

                // If persistence was enabled earlier or if persistence is being enabled now then only update values
                if (!string.IsNullOrEmpty(xItem["enablePersistence"]) | persistenceEnabled)
                {
                    // Reached when the item already has an enablePersistence value or persistence
                    // is being turned on now. Turning persistence off for an item that had it
                    // writes "false" and still updates the rem entry below; the entry is not
                    // removed.
                    xItem["enablePersistence"] = persistenceEnabled ? "true" : "false";
                    // The item's remediation attribute is set to its own guid, which is the key
                    // CreateGroup uses to find the rem entry.
                    xItem["remediation"] = id.ToString();

                    var xmlManifest = m_Xml.ManifestXml;
                    // Looks for a rem entry named after the guid. A missing remList makes this
                    // null, and the null-conditional Add below then does nothing.
                    var xremEntries = xmlManifest.Element("remList")
                                                 ?.Elements()
                                                 .FirstOrDefault(el => el.Attribute("name") != null && el.Attribute("name")
                                                                                                         ?.Value == id.ToString());
                    // If the rem entry for this item does not exist in RemList then create rem and remediation tag
                    // else update the remediation element under the existing rem entry
                    if (xremEntries == null)
                    {
                        // New rem entries follow the same shape as in AddCustomItem: a download
                        // action, a timeout of "10", and params only when a command is given.
                        xmlManifest.Element("remList")
                                   ?.Add(new XElement("rem",
                                                      new XAttribute("name", id.ToString()),
                                                      new XElement("remediation",
                                                                   new XAttribute("action", "download"),
                                                                   new XAttribute("url", downloadUrl),
                                                                   new XAttribute("originalFileName",
                                                                                  installerFilename),
                                                                   !string.IsNullOrEmpty(installerCommand) ? new XAttribute("params", installerCommand) : null,
                                                                   new XAttribute("timeout_in_minutes", "10"),
                                                                   new XAttribute("publisher", installerPublisher))));
                    }
                    else
                    {
                        // An existing rem entry without a remediation child is left as it is.
                        var xremediation = xremEntries.Element("remediation");

                        if (xremediation != null)
                        {
                            // The publisher, url and originalFileName attributes must already
                            // exist. Attribute returns null for a missing one, and setting Value
                            // on it throws.
                            xremediation.Attribute("publisher")
                                        .Value = installerPublisher;

                            xremediation.Attribute("url")
                                        .Value = downloadUrl;

                            xremediation.Attribute("originalFileName")
                                        .Value = installerFilename;

                            // An empty command leaves any earlier params attribute unchanged
                            // instead of removing it.
                            if (!string.IsNullOrEmpty(installerCommand))
                            {
                                if (xremediation.Attribute("params") != null)
                                {
                                    xremediation.Attribute("params")
                                                .Value = installerCommand;
                                }
                                else
                                {
                                    xremediation.Add(new XAttribute("params", installerCommand));
                                }
                            }

                            // The timeout attribute must also already exist; it is reset to "10"
                            // on every update.
                            xremediation.Attribute("timeout_in_minutes")
                                        .Value = "10";
                        }
                    }
                }
            }
            else
                AddCustomItem(id.ToString(), description, publisher, path, watchStatus, persistenceEnabled,
                              downloadUrl, installerFilename, installerPublisher, installerCommand);
        }

        /// <summary>
        /// Deletes the custom watched items whose guids are not in activeWatchedItemIds, together
        /// with their rem entries. For example, if the custom group holds A, B and C and the list
        /// holds A and C, then B's watchedItem and the rem named B are removed.
        /// </summary>
        public void RemoveDeleteWatchedItems(List<string> activeWatchedItemIds)
        {
            // Takes the first group named "custom", in any case, at any depth under watchedItems,
            // and collects the guid of each watched item in it. An item without a guid contributes
            // null.
            var watchedItemIds = m_Xml.ManifestXml
                                      .Descendants("watchedItems")
                                      .Descendants("group")
                                      .FirstOrDefault(g => string.Equals((string) g.Attribute("name"), CustomManifestName, StringComparison.OrdinalIgnoreCase))
                                      ?.Descendants("watchedItem")
                                      .Select(x => x.Attributes().FirstOrDefault(a => a.Name == "guid")
                                                    ?.Value)
                                      .ToList();

            // With no custom group there is nothing to compare, so the XML is left unchanged.
            if (watchedItemIds == null)
                return;

            foreach (var id in activeWatchedItemIds)
            {
                // List.Remove takes out one matching entry and ignores ids that are not present,
                // so active ids from outside the custom group have no effect.
                watchedItemIds.Remove(id);
            }

            foreach (var deleted in watchedItemIds)
            {
                var group = m_Xml.ManifestXml
                                 .Descendants("watchedItems")
                                 .Descendants("group")
                                 .FirstOrDefault(g => string.Equals((string) g.Attribute("name"), CustomManifestName, 
                                                                    StringComparison.OrdinalIgnoreCase));
                // Watched item guids are compared case-sensitively here, while the rem lookup
                // below ignores case.
                group?.Descendants("watchedItem")
                      .FirstOrDefault(w => (string) w.Attribute("guid") == deleted)
                      ?.Remove();

                // Every rem element checked before a match must have a name attribute, since its
                // Value is read without a null check.
                m_Xml.ManifestXml
                     .Descendants("remList")
                     .Descendants("rem")
                     .FirstOrDefault(r => string.Equals(r.Attribute("name").Value, deleted, StringComparison.OrdinalIgnoreCase))
                     ?.Remove();
            }
        }

        /// <summary>
        /// Removes every watched item in the custom group but leaves their rem entries under
        /// remList. With no custom group or no items, nothing happens.
        /// </summary>
        public void DeleteAllCustomWatchedItems()
        {
            var items = m_Xml.ManifestXml
                             .Descendants("watchedItems")
                             .Descendants("group")
                             .FirstOrDefault(g => string.Equals((string) g.Attribute("name"), CustomManifestName, 
                                                                StringComparison.OrdinalIgnoreCase))
                             ?.Descendants("watchedItem");

            if (items != null && items.Any())
                items.Remove();
        }

        private void AddCustomItem(string guid, string description, string publisher, string path, int watchStatus, 
                                   bool persistenceEnabled, string downloadUrl, string installerFilename, string installerPublisher, 
                                   string installerCommand)
        {
            var xmlManifest = m_Xml.ManifestXml;
            var xElements   = xmlManifest.Descendants("watchedItems");
            XElement xgroup = null;
            // The custom group is a direct child of a watchedItems element with groupId "9999".
            // The loop does not stop at a match, so if several match, the last one is used.
            foreach (var element in xElements.Elements())
                if (element.Attributes().FirstOrDefault(a => a.Name.ToString() == "groupId" && a.Value.ToString() == "9999") != null) { xgroup = element; }

            // Without that group the item is not added. The error is only logged, and the caller
            // gets no signal.
            if (xgroup == null)
            {
                Logger.LogService.GetInstance().Error("Custom group not found in HEPManifest xml");
                return;
            }

            // The remediation and enablePersistence attributes are written only when persistence
            // is on, because XElement skips null content. The path element holds the full path,
            // and the exe name is its file-name part.
            xgroup.Add(new XElement("watchedItem",
                                    new XAttribute("guid", guid),
                                    new XAttribute("watchStatus", watchStatus),
                                    new XAttribute("description", description),
                                    persistenceEnabled ? new XAttribute("remediation", guid) : null,
                                    persistenceEnabled ? new XAttribute("enablePersistence", "true") : null,
                                    new XAttribute("minAgentVersion", "3.0"),
                                    new XElement("exe",
                                                 new XAttribute("name",
                                                                path.Substring(path.LastIndexOf("\\", StringComparison.Ordinal) 
                                                                             + 1)),
                                                 new XElement("path", new XAttribute("publisher", publisher)) { Value = path })));

            // The rem entry is named with the guid, matching the item's remediation attribute.
            // Unlike AddRemediationEntry, it carries no isCustom attribute, so CreateGroup later
            // reads IsCustom as false for it.
            if (persistenceEnabled)
            {
                var xremItems = xmlManifest.Element("remList");
                xremItems?.Add(new XElement("rem",
                                            new XAttribute("name", guid),
                                            new XElement("remediation",
                                                         new XAttribute("action", "download"),
                                                         new XAttribute("url", downloadUrl),
                                                         new   XAttribute("originalFileName", installerFilename),
                                                         !string.IsNullOrEmpty(installerCommand) ? new XAttribute("params", installerCommand) : null,
                                                         new XAttribute("timeout_in_minutes", "10"),
                                                         new   XAttribute("publisher", installerPublisher))));
            }
        }

        /// <summary>
        /// Update Manifest item Option Selected from the CSS client to manifest XML file which reside at Agent location
        /// </summary>
        /// <param name="groupName">Manifest group name</param>
        /// <param name="optionName">Manifest Option Item name</param>
        /// <param name="isSelected">Selected Status</param>
        public void UpdateOptionSelectedStatus(string groupName, string optionName, bool? isSelected)
        {
            // The option is found by both its groupName and its optionName attribute.
            var optionElement = m_Xml.GetOptionElement("groupName", groupName, "optionName", optionName);

            // A value of true writes "1"; false and null both write "0".
            if (optionElement != null)
                optionElement["selected"] = isSelected == true ? "1" : "0";
            else
            {
                Logger.LogService.GetInstance()
                      .Error($"Item not found. Cannot update Group:{groupName}, Name:{optionName}, Selection:{isSelected.ToString()}");
            }
        }

        public override string ToString()
        {
            return m_Xml.ToString();
        }

        #region Private Methods

        /// <summary>
        /// Builds the top-level list: one Group per group under watchedItems, each built
        /// recursively, followed by WatchedItem objects for the watchedItem elements returned from
        /// the root itself. The root XElement is passed down because rem entries live under remList
        /// at the root, outside the groups.
        /// </summary>
        private static IList<IItem> UpdateItems(DynamicXml parent)
        {
            var list = new List<IItem>();
            var watchedItemsParentXML = parent.ManifestXml;
            foreach (var group in parent.GetElement("watchedItems")
                                        .GetElements("group"))
                list.Add(CreateGroup(group, watchedItemsParentXML));
            foreach (var watchedItem in parent.GetElements("watchedItem"))
                list.Add(CreateWatchedItem(watchedItem));
            return list;
        }

        /// <summary>
        /// Collects the distinct rule names under info/repetitionRule in the order they first
        /// appear; a repeated name is kept only once.
        /// </summary>
        public List<string> GetThresholdValues()
        {
            var result = new List<string>();
            foreach (var rule in m_Xml.GetElement("info")
                                      .GetElement("repetitionRule")
                                      .GetElements("rule"))
            {
                string ruleName = rule["name"];
                if (!result.Contains(ruleName)) result.Add(ruleName);
            }

            return result;
        }

        /// <summary>
        /// Builds one Group, adding nested groups first and then its watched items. An item gets a
        /// Persistence object only when it has a non-empty enablePersistence attribute and the rem
        /// entry named by its remediation attribute has a child with action="download". Otherwise
        /// the item's persistence is null.
        /// </summary>
        private static Group CreateGroup(DynamicXml parent, XElement manifestXml)
        {
            var list = new List<IItem>();
            foreach (var group in parent.GetElements("group"))
                list.Add(CreateGroup(group, manifestXml));
            foreach (var watchedItem in parent.GetElements("watchedItem"))
            {
                Entities.Persistence persistenceItem = null;

                // Only create the remediation item if persistence is enabled. This will also contain the
                // remediation details to download package and install the package.
                if (!string.IsNullOrEmpty(watchedItem["enablePersistence"]))
                {
                    var xremediation = manifestXml.Element("remList")
                                                  ?.Elements();

                    var xremitem = xremediation?.FirstOrDefault(r => r.Attribute("name") != null &&
                                                                    r.Attribute("name")?.Value == watchedItem["remediation"]);

                    // If there is a remediation item then create the remediation request to add it to the item
                    var xaction = xremitem != null ? xremitem.Elements().FirstOrDefault(e => e.Attribute("action") != null &&
                                                                                             e.Attribute("action")?.Value == "download") : null;

                    if (xaction != null)
                    {
                        // Missing url, originalFileName, params or publisher attributes become
                        // empty strings. IsCustom is true only when isCustom is present and parses
                        // as true. Convert.ToBoolean on enablePersistence throws for text other
                        // than true or false.
                        persistenceItem = new Entities.Persistence
                                          {
                                              Enabled           = Convert.ToBoolean(watchedItem["enablePersistence"]),
                                              DownloadUrl       = xaction.Attribute("url") != null ? xaction.Attribute("url")
                                                                                                            ?.Value : "",
                                              InstallerFilename = xaction.Attribute("originalFileName") != null
                                                                      ? xaction.Attribute("originalFileName")
                                                                               ?.Value
                                                                      : "",
                                              InstallerCommand   = xaction.Attribute("params") != null ? xaction.Attribute("params")
                                                                                                               ?.Value : "",
                                              InstallerPublisher = xaction.Attribute("publisher") != null ? xaction.Attribute("publisher")
                                                                                                                ?.Value : "",
                                              IsCustom = xaction.Attribute("isCustom") != null && Convert.ToBoolean(xaction.Attribute("isCustom")
                                                                                                                           ?.Value)
                                          };
                    }
                }

                // An item counts as custom when its own direct group is named "Custom", ignoring
                // case; a nested group decides for its items by its own name.
                list.Add(CreateWatchedItem(watchedItem,
                                           string.Equals(parent["name"], "Custom", StringComparison.OrdinalIgnoreCase),
                                           persistenceItem));
            }

            // The group's name and groupId are taken from its attributes through the DynamicXml
            // indexer.
            return new Group(parent["name"], parent["groupId"], list);
        }

        /// <summary>
        /// Turns one watchedItem element into a WatchedItem. An unparseable guid, watchStatus or
        /// installCheck falls back to Guid.Empty or 0 instead of failing. Options from every
        /// optionGroup are merged into one flat list.
        /// </summary>
        private static WatchedItem CreateWatchedItem(DynamicXml item, bool customWatchedItem=false,
                                                     Entities.Persistence persistence = null)
        {
            if (!Guid.TryParse(item["guid"], out var guid))
                guid = Guid.Empty;

            var desc = item["description"];
            if (!int.TryParse(item["watchStatus"], out var status))
                status = 0;
            if (!int.TryParse(item["installCheck"], out var installCheck))
                installCheck = 0;

            var options = new List<IItem>();
            foreach (var optionGroup in item.GetElements("optionGroup"))
            foreach (var option in optionGroup.GetElements("option"))
                options.Add(CreateOptionItem(option));

            string minGeneration = null;
            string publisher = null;
            string filePath = null;
            // Custom items carry their publisher and file path and never a generation tag. Other
            // items get a generation text built from minAgentVersion and maxAgentVersion, and
            // never a path or publisher.
            if (customWatchedItem)
            {
                var xmlPath = item.ManifestXml.Descendants("path");
                publisher = xmlPath.Attributes()
                                   .FirstOrDefault(a => a.Name.ToString() == "publisher")?.Value;
                // A custom item must contain a path element; otherwise FirstOrDefault returns null
                // and reading Value throws.
                filePath = xmlPath.FirstOrDefault().Value;
            }
            else
            {
                string minAgentVersion = item["minAgentVersion"];
                string maxAgentVersion = item["maxAgentVersion"];
                // With no minAgentVersion, no tag is produced even if maxAgentVersion is set. With
                // only a minimum, the no-maximum format is used.
                if (!string.IsNullOrEmpty(minAgentVersion))
                {
                    if (!string.IsNullOrEmpty(maxAgentVersion))
                    {
                        minGeneration = string.Format(Properties.Resources.genTagWithMinAndMaxVersion, minAgentVersion, maxAgentVersion);
                    }
                    else
                    {
                        minGeneration = string.Format(Properties.Resources.genTagWithNoMaxVersion, minAgentVersion);
                    }
                }
            }

            return new WatchedItem(guid, desc, status, installCheck, options, publisher, filePath, item["remediation"], persistence,
                                   minGeneration);
        }

        private static OptionItem CreateOptionItem(DynamicXml item)
        {
            var desc = item["description"];
            var groupName = item["groupName"];
            var optionName = item["optionName"];
            // A missing or non-numeric selected value counts as 0.
            if (!int.TryParse(item["selected"], out var selected))
                selected = 0;
            return new OptionItem(optionName, desc, selected, groupName);
        }

        #endregion

        #region Settings

        /// <summary>
        /// Auto update is on exactly when info/update has updateFrequencyInHours="24". Any other
        /// value, or any exception while reading, gives false. The setter writes "24" or "-1" and
        /// swallows any failure, so a missing element leaves the XML unchanged.
        /// </summary>
        public bool EnableAutomaticUpdate
        {
            get
            {
                try
                {
                    var xElement  = m_Xml.GetElement("info")
                                        .GetElement("update");
                    var frequency = xElement["updateFrequencyInHours"];
                    if (frequency == "24")
                        return true;
                    return false;
                }
                catch { return false; }
            }
            set
            {
                try
                {
                    var xElement = m_Xml.GetElement("info")
                                        .GetElement("update");
                    if (value)
                        xElement["updateFrequencyInHours"] = "24";
                    else
                        xElement["updateFrequencyInHours"] = "-1";
                }
                catch { }
            }
        }

        /// <summary>
        /// Network isolation maps to operationMode selected="medium" when on and "low" when off. As
        /// with EnableAutomaticUpdate, read failures give false and write failures are swallowed.
        /// </summary>
        public bool EnableNetworkIsolation
        {
            get
            {
                try
                {
                    var xElement = m_Xml.GetElement("info")
                                        .GetElement("operationMode");
                    var option = xElement["selected"];
                    if (option == "medium")
                        return true;
                    return false;
                }
                catch { return false; }
            }
            set
            {
                try
                {
                    var xElement = m_Xml.GetElement("info")
                                        .GetElement("operationMode");
                    if (value)
                        xElement["selected"] = "medium";
                    else
                        xElement["selected"] = "low";
                }
                catch { }
            }
        }

        /// <summary>
        /// Unlike the two toggles, these getters have no try block, so any exception thrown while
        /// looking up info or operationMode reaches the caller.
        /// </summary>
        public string NetworkIsolationMinGeneration
        {
            get
            {
                var xElement = m_Xml.GetElement("info")
                                    .GetElement("operationMode");
                return xElement["minAgentVersion"];
            }
        }

        public string NetworkIsolationMaxGeneration
        {
            get
            {
                var xElement = m_Xml.GetElement("info")
                                    .GetElement("operationMode");
                return xElement["maxAgentVersion"];
            }
        }

        #endregion
    }

    /// <summary>
    /// A group node of the Items tree, whose children may be further groups or watched items. It
    /// keeps a reference to the list it is given, not a copy.
    /// </summary>
    public sealed class Group : IItem
    {
        public Group(string name, string groupId, IList<IItem> items)
        {
            Name     = name;
            GroupId  = groupId;
            Items    = items;
        }

        public string        Name    { get; }
        public string        GroupId { get; }
        public IList<IItem> Items { get; }
    }
}
