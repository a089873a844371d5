using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.MibeTia.Entities;

namespace Plugin.MibeTia.CollectionDashboard
{
    /// <summary>
    /// The device collections MibeTia is configured for, kept in a JSON file of the user's profile,
    /// and the collections of the site the console is connected to.
    /// </summary>
    public static class ConfiguredCollections
    {
        /// <summary>Collections of the connected site; filled by the dashboard view when it connects.</summary>
        public static List<DeviceCollection> SiteCollections { get; set; } = new List<DeviceCollection>();

        public static string FilePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MibeTia", "ConfiguredCollections.json");

        public static List<DeviceCollection> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<List<DeviceCollection>>(File.ReadAllText(FilePath)) ?? new List<DeviceCollection>()
                : new List<DeviceCollection>();
        }

        public static void Save(List<DeviceCollection> collections)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(collections, Formatting.Indented));
        }

        public static bool IsConfigured(string collectionId)
        {
            return Load().Exists(collection => collection.CollectionId == collectionId);
        }
    }
}
