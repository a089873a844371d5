/*
 * Downloads a driver pack catalog archive and its update info, checks the archive's signature,
 * extracts the catalog XML, and answers OS, platform and driver pack queries from that XML.
 * InitCatalog must succeed first, because every query reads the extracted XML from a fixed folder
 * under TEMP. GetPlatformList and GetDriverList share one cached DataSet of OS, platform and
 * driver pack rows. GetOSPlatformDriverPackDataSet loads that DataSet the first time it is needed
 * and keeps it once loaded. Per-pack details come from DriverPackCatalog lookups by SoftPaq id.
 * Failures are logged and returned as empty or null results instead of being thrown.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using IXVEVO.Client.Common;
using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Compression.Interfaces;
using IXVEVO.Common.Utilities;
using IXVEVO.Common.Utilities.DigitalSignature;

namespace IXVEVO.Client.Catalog.SDM
{
    internal class DownloadImportProvider : CommonProvider, IProvider
    {
        /// <summary>
        /// Column names in the platform rows: SystemName is the product model and becomes the key
        /// of GetDriverList results, and SoftPaqId links a row to its pack details.
        /// </summary>
        const string productModelColumnName = "SystemName";
        const string osColumnName = "OSName";
        const string driverPackIdColumnName = "SoftPaqId";

        /// <summary>
        /// Cached OS-platform-driver-pack tables. The field stays null until a load succeeds, so
        /// each query that finds it null tries the load again.
        /// </summary>
        private DataSet dsOSPlatformDriverPackList;
        #region Catalog

        // Catalog File
        private static string driverPackDownloadPath = Path.Combine(
            Environment.GetEnvironmentVariable("TEMP"),
            "HPDriverPack"
            );
        private static string catalogArchiveFileName = "HPClientDriverPackCatalog.cab";
        private static string catalogFileName = "HPClientDriverPackCatalog.xml";
        private static string catalogUpdateFileName = "HPClientDriverPackCatalogUpdateInfo.xml";

        /// <summary>
        /// Local paths of the downloaded archive and of the XML extracted from it. The queries read
        /// catalogFileSpec, and the signature check reads catalogArchiveFileSpec.
        /// </summary>
        private static string catalogArchiveFileSpec = Path.Combine(driverPackDownloadPath, catalogArchiveFileName);
        private static string catalogFileSpec = Path.Combine(driverPackDownloadPath, catalogFileName);
        private static string defaultCatalogLocation = @"https://catalog.example/downloads/driverpackcatalog/";
        private static string fallbackCatalogLocation = @"https://ftp.example/pub/caps-softpaq/cmit/";
        /// <summary>
        /// InitCatalog(string) overwrites both URLs before it downloads anything.
        /// </summary>
        private string catalogArchiveUrl = defaultCatalogLocation + catalogArchiveFileName;
        private string catalogUpdateUrl = defaultCatalogLocation + catalogUpdateFileName;

        // 1 Get Catalog
        private bool InitCatalog(string catalogLocation)
        {
            // This value is returned, and it stays false unless every download and check passes.
            bool ret = false;
            try
            {
                // Attempt to get DriverPack Catalog Location from KitRegInformation
                string driverpackLocation = kitRegInfo.GetDriverPackCatalogLocation(string.Empty);
                // A non-blank location from the kit registration info takes priority over the
                // passed-in location, so when it is set the default and fallback attempts both use
                // it. File names are joined by plain concatenation, so the location must end with
                // '/'.
                if(driverpackLocation.Trim().Length != 0)
                {
                    Log.Information("DriverPack Catalog Location=" + driverpackLocation);
                    catalogArchiveUrl = driverpackLocation + catalogArchiveFileName;
                    catalogUpdateUrl = driverpackLocation + catalogUpdateFileName;
                }
                else
                { 
                    Log.Information("Attempting to use DriverPack Catalog Location=" + catalogLocation);
                    catalogArchiveUrl = catalogLocation + catalogArchiveFileName;
                    catalogUpdateUrl = catalogLocation + catalogUpdateFileName;
                }

                Log.Information("Downloading Catalog " + catalogArchiveUrl);
                Log.Information("Downloading Catalog Update " + catalogUpdateUrl);

                // The archive is downloaded first and the update info second. Each file is saved
                // under its URL file name in the download folder.
                List<string> urlList = new List<string>();
                urlList.Add(catalogArchiveUrl);
                urlList.Add(catalogUpdateUrl);

                // Creates the TEMP subfolder on first use so the downloads have somewhere to land.
                if (!Directory.Exists(driverPackDownloadPath))
                {
                    Directory.CreateDirectory(driverPackDownloadPath);
                }

                PeEmbeddedSignature peVerifier = new PeEmbeddedSignature();
                // download DriverPack Catalog
                foreach (string url in urlList)
                {
                    string fileName = Path.GetFileName(url);
                    DownloadHelper helper = new DownloadHelper();

                    // A download counts only if its URL has a file name, the download returns
                    // true, and the catalog archive at its fixed path passes the signature check.
                    ret = string.IsNullOrEmpty(fileName)
                            ? false
                            : helper.DownloadFileAsync(new Uri(url), Path.Combine(driverPackDownloadPath, fileName)).GetAwaiter().GetResult()
                            && peVerifier.ValidSignedByHp(catalogArchiveFileSpec, false);

                    // The first failure stops the loop, so ret stays false and extraction is
                    // skipped.
                    if (!ret)
                    {
                        Log.Error("Failed to download catalog");
                        break;
                    }
                }
                if (ret)
                {
					
                    Log.Information("Successfully downloaded catalog");
                    // Unpacks the cab into the download folder, extracting only the entry whose
                    // name equals the catalog XML file name, compared without regard to case.
                    using (ICompressionUnpackStream stream = CompressionStreamCab.Unpack(catalogArchiveFileSpec))
                    {
                        #region Nested/Local Method

                        // Inner local method
                        bool FileHeaderFilter(string catalog)
                        {
                            bool compliedWithFilter = catalog.Equals(catalogFileName, StringComparison.OrdinalIgnoreCase);
                            return compliedWithFilter;
                        }

                        // Assigning inner filter method
                        Predicate<string> headerFilter = FileHeaderFilter;
                        #endregion

                        // Extracting files
                        stream.ExtractFiles(driverPackDownloadPath, headerFilter);
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and ret is returned as it stood when the exception was
                // raised.
                Log.Error(e.Message);
            }
            return ret;
        }

        public bool InitCatalog()
        {
            // Because || short-circuits, the fallback location is tried only when the attempt with
            // the default location returns false.
            return InitCatalog(defaultCatalogLocation) || InitCatalog(fallbackCatalogLocation);
        }
        #endregion

        #region Operating System
        // 2 Get OS List
        public List<OperatingSystem> GetOSList(bool excludeARM64 = false)
        {
            // Each dictionary entry becomes an OperatingSystem, with the key as Name and the value
            // as ID. An error reported by the lookup is only logged, and the entries already read
            // are still returned.
            List<OperatingSystem> osList = new List<OperatingSystem>();
            try
            {
                DriverPackCatalog driverPackCatalog = new DriverPackCatalog(catalogFileSpec);
                string error = string.Empty;
                Dictionary<string, string> osDictionary = driverPackCatalog.GetOSDictionary(out error);
                foreach (KeyValuePair<string, string> os in osDictionary)
                {
                    var operatingSystem = new OperatingSystem();
                    operatingSystem.Name = os.Key;
                    operatingSystem.ID = os.Value;
                    osList.Add(operatingSystem);
                }
                if (error.Length > 0)
                {
                    Log.Error(error);
                    return osList;
                }

                return osList;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return osList;
            }
        }

        #endregion

        #region Product Platform

        /// <summary>
        /// Fills dsOSPlatformDriverPackList from the ProductOSDriverPackList section. On a null
        /// result or an exception the error is logged, and callers detect the failure by checking
        /// the field.
        /// </summary>
        private void GetOSPlatformDriverPackDataSet()
        {
            try
            {
                string error = string.Empty;
                DriverPackCatalog driverPackCatalog = new DriverPackCatalog(catalogFileSpec);
                dsOSPlatformDriverPackList = driverPackCatalog.GetOSPlatformDriverPackList(out error);
                if(dsOSPlatformDriverPackList == null)
                {
                    Log.Error(error);
                    return;
                }
            }
            catch(Exception e)
            {
                Log.Error(e.Message);
            }
        }
        // 3 Get Platform List
        public Dictionary<string, List<Platform>> GetPlatformList(string selectedOS)
        {
            List<Platform> platformList = new List<Platform>();
            Dictionary<string, List<Platform>> osPlatformDictionary = new Dictionary<string, List<Platform>>();
            try
            {
                // If the tables still cannot be loaded, the caller gets the OS key with an empty
                // list instead of null.
                if (dsOSPlatformDriverPackList == null)
                {
                    GetOSPlatformDriverPackDataSet();
                    if (dsOSPlatformDriverPackList == null)
                    {
                        osPlatformDictionary.Add(selectedOS, platformList);
                        return osPlatformDictionary;
                    }
                }
                // Quotes are doubled for the filter syntax, so OS "A'1" becomes OSId='A''1'. Rows
                // are sorted by model name ascending, then by SoftPaq id descending.
                foreach (DataRowView platform in new DataView(dsOSPlatformDriverPackList.Tables[0],"OSId='" + selectedOS?.Replace("'", "''") + "'",$"{productModelColumnName} ASC, {driverPackIdColumnName} DESC", DataViewRowState.CurrentRows))
                {
                    var platformObject = new Platform();
                    // Each cast needs a string cell. A DBNull cell throws, and the catch then
                    // returns the platforms collected before it.
                    platformObject.ProductType = (string)platform.Row["ProductType"];
                    platformObject.ID = (string)platform.Row["ProductId"];
                    platformObject.SystemID = (string)platform.Row["SystemId"];
                    platformObject.Name = (string)platform.Row[productModelColumnName];
                    platformObject.OSName = (string)platform.Row[osColumnName];
                    platformObject.SoftPaqId = (string)platform.Row[driverPackIdColumnName];

                    platformList.Add(platformObject);
                }
                // The result always has exactly one key, the OS that was asked for.
                osPlatformDictionary.Add(selectedOS, platformList);

                return osPlatformDictionary;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                osPlatformDictionary.Add(selectedOS, platformList);
                return osPlatformDictionary;
            }
        }

        #endregion

        #region Driver
        // 4 Get Driver Pack List
        public Dictionary<string, List<SoftpaqObject>> GetDriverList(
            string selectedOS,
            List<string> selectedProductList)
        {
            // Each product model maps to a list holding one driver pack. A lookup error or an
            // exception returns null instead of a partial dictionary.
            Dictionary<string, List<SoftpaqObject>> driverPackDictionary = new Dictionary<string, List<SoftpaqObject>>();
            try
            {
                // The tables are loaded once here if they are missing, and the result is not
                // checked before the DataView below is built.
                if (dsOSPlatformDriverPackList == null)
                {
                    GetOSPlatformDriverPackDataSet();
                }
                // A null or empty product list gives an empty filter, and an empty RowFilter puts
                // no condition on the DataView, so every row of every OS is processed.
                string productOSfilter = GetOSProductFilterString(selectedOS, selectedProductList);
                // Rows are sorted by SoftPaq id ascending. When a model appears more than once,
                // the indexer assignment below overwrites its entry, so the pack with the highest
                // id in string order is kept.
                DataView models = new DataView(dsOSPlatformDriverPackList.Tables[0], productOSfilter, $"{driverPackIdColumnName} ASC", DataViewRowState.CurrentRows);
                DriverPackCatalog driverPackCatalog = new DriverPackCatalog(catalogFileSpec);
                string error = string.Empty;
                for (int index = 0; index < models.Count; index++)
                {
                    List<SoftpaqObject> driverPackObjList = new List<SoftpaqObject>();
                    SoftpaqObject driverPackObject = new SoftpaqObject();
                    string driverPackId = models[index][driverPackIdColumnName].ToString();
                    // The details come back as a two-row array: row 0 holds child element names
                    // and row 1 their values, with one column per child of the matching SoftPaq
                    // node.
                    string[,] driverPackResults = driverPackCatalog.GetDriverPackDetails(driverPackId, out error);
                    var upperbound1 = driverPackResults.GetUpperBound(1);
                    // An upper bound above 0 means there are at least two name/value columns. With
                    // fewer, the SoftpaqObject is added with no fields set.
                    if (upperbound1 > 0)
                    {
                        for (int i = 0; i <= upperbound1; i++)
                        {
                            string name = driverPackResults[0, i];
                            string value = driverPackResults[1, i];
                            // Names not listed below are ignored.
                            switch (name)
                            {
                                case "Id":
                                    driverPackObject.Id = value;
                                    break;
                                case "Name":
                                    driverPackObject.Name = value;
                                    break;
                                case "Version":
                                    // Spaces in the catalog version are turned into dots.
                                    driverPackObject.Version = driverPackCatalog.GetDriverPackCIKVersionString(value);
                                    break;
                                case "Category":
                                    driverPackObject.Category = value;
                                    break;
                                case "DateReleased":
                                    driverPackObject.DateReleased = value;
                                    break;
                                case "Url":
                                    driverPackObject.Url = value;
                                    break;
                                case "Size":
                                    driverPackObject.Size = value;
                                    break;
                                case "MD5":
                                    driverPackObject.MD5 = value;
                                    break;
                                case "SHA256":
                                    driverPackObject.SHA256 = value;
                                    break;
                                case "CvaFileUrl":
                                    driverPackObject.CvaFileUrl = value;
                                    break;
                                case "ReleaseNotesUrl":
                                    driverPackObject.ReleaseNotesUrl = value;
                                    break;
                                case "CvaTitle":
                                    driverPackObject.CvaTitle = value;
                                    break;
                                case "SilentInstall":
                                    driverPackObject.SilentInstall = value;
                                    break;
                            }
                        }
                    }

                    // A lookup error for any one pack discards all packs collected so far and
                    // returns null.
                    if (error.Length > 0 || driverPackObject == null)
                    {
                        Log.Error(error);
                        return null;
                    }
                    driverPackObjList.Add(driverPackObject);
                    // The model name from the same row is the key, and each list holds exactly one
                    // pack.
                    driverPackDictionary[(string)models[index][productModelColumnName]] = driverPackObjList;
                }

                return driverPackDictionary;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return null;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Builds a DataView filter for one OS and a set of models. For example, OS "W10" with
        /// models A and B'x gives: OSId = 'W10' AND SystemName in('A','B''x').
        /// </summary>
        private string GetOSProductFilterString(string selectedOS, List<string> productNameList)
        {
            try
            {
                // Null or empty input returns an empty filter, which callers use as "no filter".
                if (productNameList == null)
                {
                    return string.Empty;
                }
                if (productNameList.Count == 0)
                {
                    return string.Empty;
                }
                var productdisplayNamesB = new StringBuilder();
                foreach (string productName in productNameList)
                {
                    // Each name is quoted with its inner quotes doubled and followed by a comma;
                    // the trailing comma is removed when the filter is returned.
                    productdisplayNamesB.Append("'" + productName?.Replace("'", "''") + "',");
                }
                string productSDisplayNames = productdisplayNamesB.ToString();
                if (productSDisplayNames.Length == 0)
                {
                    return string.Empty;
                }
                Log.Information($"filter='{productSDisplayNames}'");
                return $"OSId = '{selectedOS?.Replace("'", "''")}' AND {productModelColumnName} in({productSDisplayNames.Substring(0, productSDisplayNames.Length - 1)})";
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                // An exception gives null instead of an empty filter.
                return null;
            }
        }

        #endregion
    }
}
