/*
 * Builds lookup tables of watched executables for the client security wizard.
 * GetWatchedItemDetails indexes the user's custom categories by lowercased file name.
 * GetUniqueStandardExecutableWatchedItems reads HEPManifest.xml from the application base
 * directory, deserializes it into root_t and walks every group with the recursive FindExecutables.
 * The results go into one static dictionary shared by all callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using WPFUserControls;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public static class Common
    {
        /// <summary>
        /// Hashtable.Add throws if two categories share a file name, whatever the case. For
        /// example, "C:\Tools\App.EXE" becomes the key "app.exe". itemNames lists the category
        /// names in input order.
        /// </summary>
        public static Hashtable GetWatchedItemDetails(ActualObservableCollection<Category> customItems, out List<string> itemNames)
        {
            Hashtable items = new Hashtable();
            itemNames = new List<string>();
            foreach (var item in customItems)
            {
                items.Add(Path.GetFileName(item.Path).ToLower(), item.Name);
                itemNames.Add(item.Name);
            }
            return items;
        }

        /// <summary>
        /// Maps a lowercased exe name to "group-&gt;description" and acts as a cache for the whole
        /// process.
        /// </summary>
        private static Dictionary<string, string> _standardExecutables = new Dictionary<string, string>();

        public static Dictionary<string, string> GetUniqueStandardExecutableWatchedItems()
        {
            // Only a non-empty cache counts as loaded. A failed read, or a manifest with no exe
            // entries, leaves the cache empty, so the file is read again on the next call.
            if (_standardExecutables.Count != 0)
                return _standardExecutables;

            root_t root = null;
            try
            {
                StringReader reader = new StringReader(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml")));
                XmlSerializer serializer = new XmlSerializer(typeof(root_t));
                root = (root_t)serializer.Deserialize(reader);
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error("Failed to read manifest file." + e.Message,"GetUniqueStandardExecutableWatchedItems");
            }

            // If reading or parsing failed, root is still null and the caller gets the empty
            // dictionary.
            if (null == root || null == root.watchedItems)
                return _standardExecutables;

            foreach (var watchedItemsGroup in root.watchedItems)
            {
                FindExecutables(watchedItemsGroup);
            }

            return _standardExecutables;
        }

        /// <summary>
        /// Nested groups are visited before this group's own items, and the first occurrence of a
        /// name is kept. An exe listed in both a child and its parent group is therefore labelled
        /// with the child group's name.
        /// </summary>
        static private void FindExecutables(root_watcheditems_group_t watchedItemsGroup)
        {
            if (null != watchedItemsGroup.group && watchedItemsGroup.group.Length > 0)
            {
                foreach (var item in watchedItemsGroup.group)
                {
                    FindExecutables(item);
                }
            }

            if (null == watchedItemsGroup.watchedItem || watchedItemsGroup.watchedItem.Length == 0)
                return;

            foreach (var item in watchedItemsGroup.watchedItem)
            {
                // Items can hold several kinds of child element, and only the exe entries are
                // collected.
                if (item.ItemsElementName.Length == 0)
                    continue;

                foreach (var subitem in item.Items)
                {
                    if (subitem.GetType() == typeof(root_watcheditem_t_exe_t))
                    {
                        var exe = (root_watcheditem_t_exe_t)subitem;
                        if (!_standardExecutables.ContainsKey(exe.name.ToLower()))
                        {
                            // A group named "Browsers" with an item described as "Web" stores the
                            // value "Browsers->Web".
                            _standardExecutables.Add(exe.name.ToLower(), watchedItemsGroup.name + "->" + item.description);
                        }
                    }
                }
            }
        }
    }
}
