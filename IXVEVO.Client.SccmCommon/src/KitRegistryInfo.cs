using System;
using Microsoft.Win32;

namespace IXVEVO.Client.SccmCommon
{
    /// <summary>
    /// Settings of the installed kit kept in the registry (HKLM\SOFTWARE\IXVEVO\MIK\Catalog, 64-bit view):
    /// string values SDMCatalogLocation and DriverPackCatalogLocation override the catalog download locations.
    /// Each value is a base URL ending with '/', to which the catalog file names are appended.
    /// </summary>
    public class KitRegistryInfo
    {
        public const string CatalogKey = "SOFTWARE\\IXVEVO\\MIK\\Catalog";
        public const string SDMCatalogLocationValue = "SDMCatalogLocation";
        public const string DriverPackCatalogLocationValue = "DriverPackCatalogLocation";

        /// <summary>The product catalog location, or the given default when none is set.</summary>
        public string GetSDMCatalogLocation(string defaultValue)
        {
            return Read(SDMCatalogLocationValue, defaultValue);
        }

        /// <summary>The driver-pack catalog location, or the given default when none is set.</summary>
        public string GetDriverPackCatalogLocation(string defaultValue)
        {
            return Read(DriverPackCatalogLocationValue, defaultValue);
        }

        private static string Read(string valueName, string defaultValue)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey(CatalogKey))
                {
                    return key?.GetValue(valueName) as string ?? defaultValue ?? string.Empty;
                }
            }
            catch (Exception)
            {
                return defaultValue ?? string.Empty;
            }
        }
    }
}
