/*
 * Downloads the product catalog and builds the OS, platform and driver lists the catalog front end
 * asks for. InitCatalog fetches ProductCatalogUpdate.xml and ProductCatalog.zip into the shared
 * cache folder and extracts modelcatalog.xml. It uses a registry-configured location if one is
 * set, otherwise the default base, then the fallback base. GetOSList and GetPlatformList query
 * that model catalog. GetDriverList, like the inherited GetSoftwareList, builds or reuses
 * CommonProvider's Update table and keeps the DPB-compliant drivers. InitCatalog has to succeed
 * before any list call, because every query reads files it leaves in the cache.
 */
using IXVEVO.Client.Catalog;
using IXVEVO.Client.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using Serilog;
using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Compression.Interfaces;

namespace IXVEVO.Client.Catalog.SDM
{
    /// <summary>
    /// This class provides all services that used for creating and importing driver or software packages
    /// </summary>
    internal class CreateImportProvider : CommonProvider, IProvider
    {
        #region constants
        /// <summary>
        /// Base locations must end with a separator, because file names are appended to them
        /// directly; the fallback is tried only when the default attempt fails.
        /// </summary>
        protected readonly string DefaultCatalogLocation = "https://catalog.vendor.example/productcatalog/";
        protected readonly string FallbackCatalogLocation = "https://ftp.vendor.example/pub/softpaq/";

        protected static readonly string ProductCatalogUpdateXml = "ProductCatalogUpdate.xml";

        /// <summary>
        /// Filled by GetOSList from the model catalog; within this class it is only logged.
        /// </summary>
        protected string SDMSchemaVersion = string.Empty;


        /// <summary>
        /// Hold the last OS, platform and driver tables read; each list call replaces its own
        /// table.
        /// </summary>
        DataTable osTable;
        DataTable platformTable;
        DataTable driverTable;

        #endregion
        /// <summary>
        /// Initialize catalog service
        /// It downloads both the latest ProductCatalog.zip and ProductCatalogUpdate.xml from catalog service server
        /// </summary>
        /// <returns></returns>
        private bool InitCatalog(string catalogLocation)
        {
            // Stays false if the loop stops on a failed download, so extraction is skipped and the
            // caller sees failure.
            bool downloadSuccess = false;
            try
            {
                // Get catalog location from registry
                string catalogPath = kitRegInfo.GetSDMCatalogLocation(string.Empty);
                string catalogSourceLocation;
                string catalogUpdateSource;

                // A non-blank registry location overrides the argument, so when it is set both the
                // default and the fallback attempts use that same location.
                if (catalogPath.Trim().Length != 0)
                {
                    Log.Information("SDM Catalog Location=" + catalogPath);
                    catalogSourceLocation = catalogPath + CommonProvider.ProductCatalogZip;
                    catalogUpdateSource = catalogPath + ProductCatalogUpdateXml;
                }
                else
                {
                    Log.Information("Attempting to use SDM Catalog Location=" + catalogLocation);
                    catalogSourceLocation = catalogLocation + CommonProvider.ProductCatalogZip;
                    catalogUpdateSource = catalogLocation + ProductCatalogUpdateXml;
                }


                Log.Information("Downloading Catalog " + catalogSourceLocation);
                Log.Information("Downloading Catalog Update " + catalogUpdateSource);

                // CreateDirectory also creates the parent folder under TEMP when it is missing.
                if (!Directory.Exists(CommonProvider.catalogDir))
                {
                    Directory.CreateDirectory(CommonProvider.catalogDir);
                }

                // The update XML is fetched before the zip; if it fails, the zip is not tried.
                List<string> sourceCatalogList = new List<string>();
                sourceCatalogList.Add(catalogUpdateSource);
                sourceCatalogList.Add(catalogSourceLocation);


                /* Example file and file with path is archived in ProductCatalog.zip
                 * example file spec=ProductCatalogUpdate.xml
                 * example file with path spec=ProductCatalog\71c5.xml
                 */
                string fileAndRelativePathName = CommonProvider.ProductCatalogRelativePath + "\\" + CommonProvider.ModelCatalogXml;

                foreach (string sourceCatalogFileSpec in sourceCatalogList)
                {
                    string destFileName = Path.GetFileName(sourceCatalogFileSpec);
                    // Each file is saved in catalogDir under its source file name, so the zip
                    // lands at productCatalogArchiveFileSpec; the asynchronous download is waited
                    // on until it finishes.
                    downloadSuccess = new IXVEVO.Common.Utilities.DownloadHelper().DownloadFileAsync(new System.Uri(sourceCatalogFileSpec), catalogDir + "\\" + destFileName).GetAwaiter().GetResult();
                    if (!downloadSuccess)
                    {
                        Log.Error("Failed to download catalog");
                        break;
                    }
                }
                if(downloadSuccess)
                {
                    Log.Information("Successfully downloaded catalog");
                    // Only ProductCatalog\modelcatalog.xml is extracted here, with names compared
                    // ignoring case; per-product XML files are extracted later, on demand, by
                    // GetSoftpaqForSelectedProduct.
                    using (ICompressionUnpackStream unpack = CompressionStreamZip.Unpack(CommonProvider.productCatalogArchiveFileSpec))
                    {
                        Predicate<string> filter = p => p.Equals(fileAndRelativePathName, StringComparison.OrdinalIgnoreCase);
                        unpack.ExtractFiles(CommonProvider.catalogDir, filter);
                    }
                }
                return downloadSuccess;
            }
            catch (Exception e) { 
                Log.Error(e.Message); 
                return false; 
            }

        }
        /// <summary>
        /// Short-circuit OR: the fallback attempt runs only when the default attempt returns false,
        /// including after an exception inside it.
        /// </summary>
        public bool InitCatalog()
        {
            return InitCatalog(DefaultCatalogLocation)  || InitCatalog(FallbackCatalogLocation);
        }
        /// <summary>
        /// Get all OS versions supported by SDM catalog
        /// </summary>
        /// <returns></returns>
        public List<OperatingSystem> GetOSList(bool excludeARM64 = false)
        {
            List<OperatingSystem> osList = new List<OperatingSystem>();
            try
            {
                ModelCatalog modelCatalog = new ModelCatalog(CommonProvider.modelCatalogFileSpec);
                string err = string.Empty;

                SDMSchemaVersion = modelCatalog.GetSchemaVersion(out err);
                if (err.Length > 0)
                {
                    Log.Error(err);
                }
                Log.Debug($"SDM catalog schema version={SDMSchemaVersion}");

                // Filter that keeps OS entries whose SSMName starts with WT64, WTIOT64 or W11;
                // with excludeARM64, names starting with W11A are removed as well.
                string filter = "(starts-with(./SSMName, 'WT64') or starts-with(./SSMName, 'WTIOT64') or starts-with(./SSMName, 'W11'))";
                if (excludeARM64)
                {
                    filter += " and not(starts-with(./SSMName, 'W11A'))";
                }

                // Rows are copied with direct string casts, so a null column throws and the catch
                // block returns the OS entries added so far.
                osTable = modelCatalog.GetOSList(filter, out err, true);


                //Add OS to list
                foreach (DataRow row in osTable.Rows)
                {
                    OperatingSystem os = new OperatingSystem();
                    os.ID = (string)row["Id"];
                    os.Name = (string)row["Name"];
                    os.MSName = (string)row["MSName"];
                    os.SSMName = (string)row["SSMName"];
                    os.OSBase = (string)row["OSBase"];
                    osList.Add(os);
                }

                if (err.Length > 0)
                {
                    Log.Error(err);
                }

                // Sorted by ID with the default string comparison and then reversed, giving
                // descending text order: IDs "10" and "9" come out as "9", then "10".
                return osList.OrderBy(x => x.ID).Reverse().ToList();

            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return osList;
            }
        }

        /// <summary>
        /// Get platforms (product) list by the given OS ID
        /// The return list is keyed by OS ID
        /// </summary>
        /// <param name="selectedOS"></param>
        /// <returns></returns>
        public Dictionary<string, List<Platform>> GetPlatformList(string selectedOS)
        {
            // The result has one key, the selected OS, and its list holds every platform read
            // before any failure.
            Dictionary<string, List<Platform>> os_platformList = new Dictionary<string, List<Platform>>();
            List<Platform> platformlist = new List<Platform>();
            try
            {
                ModelCatalog modelCatalog = new ModelCatalog(CommonProvider.modelCatalogFileSpec);
                string err = string.Empty;

                platformTable = modelCatalog.GetDPBPlatformList(selectedOS, out err, true);

                foreach (DataRow row in platformTable.Rows)
                {
                    Platform platform = new Platform();
                    platform.Name = (string)row["Name"];
                    platform.ID = (string)row["ID"];
                    platform.ShortName = (string)row["ShortName"];
                    platform.SystemID = (string)row["SystemID"];
                    // bool.Parse accepts only true or false text, in any case and with surrounding
                    // spaces; any other value throws and stops the loop, and the platforms parsed
                    // so far are returned.
                    platform.DPBCompliant = bool.Parse((string)row["DPBCompliant"]);
                    platform.SupportedOSID = (string)row["SupportedOSID"];


                    platformlist.Add(platform);
                }

                if (err.Length > 0)
                {
                    Log.Error(err);
                }

                os_platformList.Add(selectedOS, platformlist);
                return os_platformList;
            }
            catch (Exception e) { Log.Error(e.Message); os_platformList.Add(selectedOS, platformlist); return os_platformList; }
        }

        #region Driver related

        /// <summary>
        /// Create a driver package list for given OS and product platform
        /// The driver pack list will be keyed by platform
        /// </summary>
        /// <param name="selectedOS"></param>
        /// <param name="selectedProduct"></param>
        /// <returns></returns>
        public Dictionary<string, List<SoftpaqObject>> GetDriverList(string selectedOS, List<string> selectedProduct)
        {
            Dictionary<string, List<SoftpaqObject>> driverPackList = new Dictionary<string, List<SoftpaqObject>>();
            List<SoftpaqObject> driverList = new List<SoftpaqObject>();
            try
            {

                // Same OS and product as the last completed list call, from this method or from
                // GetSoftwareList: reuse the cached table.
                if (this.OSId == selectedOS && this.platformID == selectedProduct[0])
                {
                    driverTable = softpaqTable;
                }

                else
                {
                    driverTable = GetSoftpaqUpdateList(selectedOS, selectedProduct[0]);
                }

                //data is the driverlist retrieved from selected OS and driver platform
                if (driverTable != null)
                {

                    foreach (DataRow dr in driverTable.Rows)
                    {
                        // Keeps driver categories flagged DPB-compliant. IsRequired is not set
                        // here and stays false.
                        if (dr["Category"].ToString().ToUpper().Trim().Contains("DRIVER") &&
                            dr["DPBCompliant"].ToString().ToUpper().Trim() == "TRUE")
                        {
                            SoftpaqObject obj = new SoftpaqObject();

                            obj.Id = (string)dr["Id"];
                            obj.Name = (string)dr["Name"];
                            obj.Version = (string)dr["Version"];
                            obj.Category = (string)dr["Category"];
                            obj.DateReleased = (string)dr["DateReleased"];
                            obj.Url = (string)dr["Url"];
                            obj.Size = ConvertSizeBytesToMB((string)dr["Size"]);

                            if (dr["MD5"] == System.DBNull.Value)
                            {
                                obj.MD5 = string.Empty;
                            }
                            else
                            {
                                obj.MD5 = (string)dr["MD5"];
                            }

                            obj.CvaFileUrl = (string)dr["CvaFileUrl"];
                            obj.ReleaseNotesUrl = (string)dr["ReleaseNotesUrl"];
                            obj.SSMCompliant = (string)dr["SSMCompliant"];
                            obj.DPBCompliant = (string)dr["DPBCompliant"];
                            obj.Keyword = (string)dr["Keyword"];
                            obj.IsSuperseded = (int)dr["IsSuperseded"];
                            obj.IsLatest = (int)dr["IsLatest"];
                            obj.Purpose = (string)dr["Purpose"];
                            obj.SilentInstall = (string)dr["SilentInstall"];

                            driverList.Add(obj);
                        }
                    }

                }
                // The cache keys are updated only on success, so the next call for the same OS and
                // product uses softpaqTable.
                this.OSId = selectedOS;
                this.platformID = selectedProduct[0];

                // Keyed by the first product only; an empty selectedProduct throws in both the try
                // and the catch block.
                driverPackList.Add(selectedProduct[0], driverList);
                return driverPackList;
            }
            catch (Exception err)
            {
                Log.Error(err.Message);
                driverPackList.Add(selectedProduct[0], driverList);
                return driverPackList;
            }
        }

        #endregion


    }
}
