/*
 * Turns a ManifestObject into a tree of Category view models and writes edits to that tree back
 * into the manifest. ToViewModel splits the manifest's top-level items into the item named
 * "custom" and all others, then builds each side recursively; leaf watched items pick up
 * persistence settings from the manifest's remediation list. ToObject goes the other way and
 * mutates the manifest held by HEPApplications: watch states, option selections, custom items and
 * remediation entries. PersistenceSettings reads the manifest stored in a static field by
 * ToViewModel, so ToViewModel must run before any view model is built, and concurrent conversions
 * share that field.
 */
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public sealed class ManifestViewModelResolver
    { private static ManifestObject _manifestObject;
        public static HEPApplications ToViewModel(ManifestObject manifestObject)
        {
            _manifestObject = manifestObject;
            // Every top-level item whose lower-cased name is not "custom" goes into the main tree.
            // Null is passed as the default items, so the first FindMatchingItem lookup has
            // nothing to search.
            var groups = ToCategories((manifestObject.Items.Where(i => i.Name.ToLower() != "custom").ToList()), null);
            // Only the first item named "custom" in any casing is used; when there is none the
            // null passed on yields an empty custom list.
            var customGroup = ToCustomCategories(manifestObject.Items.FirstOrDefault(i => string.Equals(i.Name, "custom", StringComparison.OrdinalIgnoreCase)));
            return new HEPApplications(manifestObject, groups,customGroup);
        }

        /// <summary>
        /// Returns at most one category: a group holding one item per WatchedItem child of the
        /// custom group. Children of other types are skipped, and a null or non-group input gives
        /// an empty list.
        /// </summary>
        private static IList<Category> ToCustomCategories(IItem customWatchedItem)
        {
            var customWatchedItems = new List<Category>();
            if (customWatchedItem is Group)
            {
                var group = customWatchedItem as Group;
                List<Category> categories = new List<Category>();
                foreach (var watchedItem in group.Items)
                {
                    if (watchedItem is WatchedItem)
                    {
                        var wItem = watchedItem as WatchedItem;

                        // Watch status 1 or 3 counts as on; FromCategories and FromCustomCategory
                        // write back 1, 3 or 2 by the same convention.
                        bool isWatchStatusOn = wItem.WatchStatus == 1 || wItem.WatchStatus == 3;
                        Persistence persistence = null;
                            // Custom items carry persistence only when they have a download URL;
                            // otherwise null is passed and the item has no persistence data.
                            if (!string.IsNullOrEmpty(wItem.DownloadUrl))
                            {
                                persistence = new Persistence()
                                {
                                    Enabled = wItem.PersistenceEnabled,
                                    DownloadUrl = wItem.DownloadUrl,
                                    InstallerCommand = wItem.InstallerCommand,
                                    InstallerFilename = wItem.InstallerFilename,
                                    InstallerPublisher = wItem.InstallerPublisher
                                };
                            }
                        var category = Category.CreateItem(wItem.Id, wItem.Name, wItem.Path,wItem.Publisher, isWatchStatusOn, null, persistence);
                        categories.Add(category);
                    }
                }
                // The group is created from the finished list, and only then does each child get
                // its Parent, because the group does not exist until all children are built.
                var groupCategory = Category.CreateGroup(group.Name, categories);
                foreach (var category1 in categories)
                {
                    category1.Parent = groupCategory;
                }
                customWatchedItems.Add(groupCategory);

            }
            return customWatchedItems;
        }
        /// <summary>
        /// Recursively maps manifest items to categories: groups and watched items with sub-items
        /// recurse, leaf watched items get persistence settings, and option items become option
        /// categories. Unknown types are logged and skipped, so the result can be shorter than the
        /// input. The default list is only used to find a matching group whose items are then
        /// passed to the next level.
        /// </summary>
        private static IList<Category> ToCategories(IEnumerable<IItem> watchedItems, IEnumerable<IItem> defaultWatchedItems)
        {
            List<Category> appItems = new List<Category>();
            foreach (IItem watchedItem in watchedItems)
            {
                Category item = null;
                if (watchedItem is Group)
                {
                    var group = watchedItem as Group;
                    if (group != null)
                    {
                        // A null match makes the cast-and-?. below pass null, so missing defaults
                        // propagate down as null rather than failing.
                        IItem group1 = FindMatchingItem(defaultWatchedItems, watchedItem);
                        IList<Category> childrenItems = ToCategories(group.Items, ((Group)group1)?.Items);
                        item = Category.CreateGroup(group.Name, childrenItems);
                    }
                }
                else if (watchedItem is WatchedItem)
                {
                    var wItem = watchedItem as WatchedItem;
                    if (wItem != null)
                    {
                        bool isWatchStatusOn = wItem.WatchStatus == 1 || wItem.WatchStatus == 3;
                        bool ifInstalled = wItem.InstallCheck == 1;
                        // A watched item with sub-items becomes a parent category without
                        // persistence; only items with no sub-items (null or empty Items) look up
                        // remediation settings.
                        if (wItem.Items?.Count > 0)
                        {
                            IList<Category> childrenItems = ToCategories(wItem.Items, null);
                            item = Category.CreateItem(wItem.Id, wItem.Name, isWatchStatusOn, ifInstalled, childrenItems, wItem.GenerationTag);
                        }
                        else
                        {
                            Persistence persistence = PersistenceSettings(wItem);
                            item = Category.CreateItem(wItem.Id, wItem.Name, isWatchStatusOn, ifInstalled, wItem.PersistenceEnabled, persistence, wItem.GenerationTag);
                        }
                    }
                }
                else if (watchedItem is OptionItem)
                {
                    var wItem = watchedItem as OptionItem;                   
                    // Any Selected value above zero counts as selected; the OptionItem itself is
                    // kept so FromCategories can later read its OptionName.
                    item= Category.CreateOptionItem(wItem.Name,wItem.Selected>0,wItem );
                }
                else
                {
                    // The item is skipped with continue, so one bad node does not stop the rest of
                    // the manifest from loading.
                    LogService.GetInstance().Error($"Invalid Type: {watchedItem.GetType()} in manifest");
                    continue;
                }
                if (item != null)
                {
                    appItems.Add(item);
                }
            }
            return appItems;
        }

        

        /// <summary>
        /// Returns null unless persistence is enabled and the remList entry named by the item's
        /// Remediation has a child with isCustom="true". In that case each attribute is copied,
        /// with an empty string for any attribute that is absent.
        /// </summary>
        private static Persistence PersistenceSettings(WatchedItem watchedItem)
        {
            Persistence persistence = null;
            if (watchedItem.PersistenceEnabled)
            {
                var remediationEntry = _manifestObject.GetElements("remList", "name", watchedItem.Remediation);
                // The isCustom comparison is exact, so "True" or "TRUE" does not match.
                XElement customItem = remediationEntry.Elements().FirstOrDefault(r => r.Attribute("isCustom")?.Value=="true");
                if (customItem != null)
                {
                    persistence = new Persistence()
                    {
                        DownloadUrl = customItem.Attribute("url") != null ? customItem.Attribute("url").Value : "",
                        Enabled = watchedItem.PersistenceEnabled,
                        InstallerCommand = customItem.Attribute("params") != null ? customItem.Attribute("params").Value : "",
                        InstallerFilename = customItem.Attribute("originalFileName") != null ? customItem.Attribute("originalFileName").Value : "",
                        InstallerPublisher = customItem.Attribute("publisher") != null ? customItem.Attribute("publisher").Value : "",
                        IsCustom = true
                    };
                }
            }
            return persistence;
        }

        /// <summary>
        /// Returns the first item with the same runtime type and the same GroupId (groups) or Id
        /// (watched items). It returns null for a null list, for no match, or for any other item
        /// type, since only those two types are compared.
        /// </summary>
        private static IItem FindMatchingItem(IEnumerable<IItem> items, IItem itemToMatch)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item.GetType() == itemToMatch.GetType())
                    {
                        if (item is Group)
                        {
                            if (((Group)item).GroupId == ((Group)itemToMatch).GroupId)
                            {
                                return item;
                            }
                        }
                        else if (item is WatchedItem)
                        {
                            if (((WatchedItem)item).Id == ((WatchedItem)itemToMatch).Id)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Applies the view model's edits to the manifest it came from and returns that same
        /// instance. The main tree is written first, then the custom items, and UpdateManifestItems
        /// is called last, after all changes.
        /// </summary>
        public static ManifestObject ToObject(HEPApplications manifestViewModel)
        {
            var manifest = manifestViewModel.ManifestObject;
            FromCategories(manifestViewModel.Children, manifest);
            // Only the first custom category is written back, matching ToCustomCategories, which
            // builds at most one.
            var customCategory = manifestViewModel.CustomCategories.FirstOrDefault();
            if (customCategory != null)
            {
                FromCustomCategory(customCategory, manifest);
            }
            manifest.UpdateManifestItems();
            return manifest;
        }

        /// <summary>
        /// Writes every child of the custom group to the manifest as an add-or-update call,
        /// collecting their ids. If any ids were collected they are passed on as the items to
        /// retain; with no children the delete-all call is used instead.
        /// </summary>
        public static void FromCustomCategory(Category customCategory, ManifestObject manifestObject)
        {
            var itemsToRetain = new List<string>();
            if (customCategory.Children.Count > 0)
            {
                foreach (var category in customCategory.Children)
                {
                    // IsSelected is compared with true, so false or null both give 2 (off).
                    // Example: selected and installed gives 3, selected only gives 1, unselected
                    // gives 2 whatever IfInstalled is.
                    int watchState = category.IsSelected == true ? 1 : 2;
                    if (category.IfInstalled && category.IsSelected == true)
                    {
                        watchState = 3;
                    }
                    manifestObject.UpdateAddCustomWatchItem(category.Id,category.Name,category.Publisher,category.Path,watchState,category.PersistenceEnabled,category.DownloadUrlForPersistence,category.InstallerFileName,category.InstallerPublisher,category.InstallCommand);
                    itemsToRetain.Add(category.Id.ToString());
                }
            }
            if (itemsToRetain.Count > 0)
            {
                manifestObject.RemoveDeleteWatchedItems(itemsToRetain);
            }
            else
            {
                manifestObject.DeleteAllCustomWatchedItems();
            }
        }
        public static  void FromCategories(IList<Category> categories,ManifestObject manifestObject)
        {
            foreach(var category in categories)
            {
                // An empty Guid marks a node with no watched-item id: a group, whose children are
                // walked, or, when childless, possibly an option.
                if (category.Id == Guid.Empty)//This is group
                {
                    if (category.Children.Count > 0)
                    {
                        FromCategories(category.GetChildren(), manifestObject);
                    }
                    else  //check if this is option,else return 
                    {
                        // A childless empty-id node counts as an option only when it has an
                        // options-group name; WatchedItemComponents then holds the OptionItem set
                        // in ToCategories.
                        if(!string.IsNullOrEmpty(category.OptionsGroupName))
                        {
                            string optioName= (category.WatchedItemComponents as OptionItem).OptionName;
                            manifestObject.UpdateOptionSelectedStatus(category.OptionsGroupName, optioName, category.IsSelected);
                        }
                    }
                }
                else
                {
                    int watchState = category.IsSelected == true ? 1 : 2;
                        if (category.IfInstalled && category.IsSelected == true )
                        {
                            watchState = 3;
                        }
                    manifestObject.UpdatedItemWatchStatus(category.Id, watchState); 

                    // The item's XML element is found by its guid attribute; persistence handling
                    // runs only when that element's enablePersistence reads "true" in any casing.
                    var watchedItem = manifestObject.GetElementFromAttribute("guid", category.Id.ToString());
                    if(!string.IsNullOrEmpty(watchedItem["enablePersistence"]) && string.Equals( watchedItem["enablePersistence"],"true", StringComparison.OrdinalIgnoreCase ) )
                    {
                        category.ShowStandardItemEditButton = true;
                        UpdatePersistenceSettings(manifestObject, category, watchedItem);

                    }

                    // A watched item with sub-items has those written too, after its own status.
                    if (category.Children.Count > 0)
                        {
                            FromCategories(category.GetChildren(), manifestObject);
                        }
                    
                }
            }
        }

        /// <summary>
        /// When the user customized persistence, the remList entry's custom child is overwritten,
        /// or a new custom entry is added when none exists, and the default child's action is set
        /// to "none". Otherwise the custom child is removed and the default child's action goes
        /// back to "download".
        /// </summary>
        private static void UpdatePersistenceSettings(ManifestObject manifestObject, Category category, DynamicXml watchedItem)
        {
            if (category.IsPersistenceCustomized )
            {
                XElement remediationEntry = manifestObject.GetElements("remList", "name", watchedItem["remediation"]);
                XElement customRemediation = remediationEntry?.Elements().FirstOrDefault(r => r.Attribute("isCustom")?.Value == "true");
                if (customRemediation != null)
                {
                    customRemediation.Attribute("action").Value = "download";
                    customRemediation.Attribute("url").Value = category.DownloadUrlForPersistence;
                    // An empty install command leaves the existing params attribute unchanged
                    // instead of clearing it.
                    if (!string.IsNullOrEmpty(category.InstallCommand))
                    {
                        customRemediation.Attribute("params").Value = category.InstallCommand;
                    }
                    customRemediation.Attribute("publisher").Value = category.InstallerPublisher;
                    customRemediation.Attribute("originalFileName").Value = category.InstallerFileName;
                    customRemediation.Attribute("isCustom").Value = "true";
                    customRemediation.Attribute("timeout_in_minutes").Value = "10";

                }
                else
                {
                    // The last argument marks the new entry as custom, the same flag the lookups
                    // above check with isCustom="true".
                    manifestObject.AddRemediationEntry(watchedItem["remediation"],
                        category.DownloadUrlForPersistence,
                        category.InstallCommand,
                        category.InstallerPublisher,
                        category.InstallerFileName
                        , true); //custom
                }
                //disable default item
                XElement defaultRemediation = remediationEntry?.Elements().FirstOrDefault(r => r.Attribute("isCustom")?.Value == "false");
                // remediationEntry was looked up before any entry was added, and the ?. checks
                // make this step a no-op when the entry or its action attribute is missing.
                if (defaultRemediation?.Attribute("action") != null)
                {
                    defaultRemediation.Attribute("action").Value = "none";
                }

            }
            else
            {
                // A missing remList entry makes every later step here a no-op through the
                // null-conditional calls.
                XElement remediationEntry = manifestObject.GetElements("remList", "name", watchedItem["remediation"]);
                var customElement = remediationEntry?.Elements().FirstOrDefault(r => r.Attribute("isCustom")?.Value == "true");
                customElement?.Remove();

                XElement defaultRemediation = remediationEntry?.Elements().FirstOrDefault(r => r.Attribute("isCustom")?.Value == "false");
                if (defaultRemediation?.Attribute("action") != null)
                {
                    // Restoring "download" reverses the "none" set when persistence was
                    // customized.
                    defaultRemediation.Attribute("action").Value = "download";
                }
            }

            
            
        }
    }
}
