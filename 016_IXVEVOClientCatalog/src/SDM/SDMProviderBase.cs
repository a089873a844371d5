/*
 * A base constructor that downloads and unpacks a catalog as soon as a derived provider is built,
 * choosing one of two flows by a selection string. The 'create and import' flow downloads a
 * product catalog zip and its update XML into a Cache folder and extracts only the model catalog
 * entry. The 'download and import' flow downloads the driver pack cab and its update info, checks
 * the cab's signature after each download, and extracts only the catalog XML. The paths are
 * static, so every instance reads and writes the same files. Errors are logged and not rethrown,
 * so callers cannot tell from construction whether the catalog arrived.
 */
using IXVEVO.Common.Utilities;
using IXVEVO.Common.Utilities.DigitalSignature;
using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Compression.Interfaces;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;

namespace IXVEVO.Client.Catalog.SDM
{
    abstract class SDMProviderBase
    {
        static readonly string ProductCatalogZip = "ProductCatalog.zip";
        static readonly string ProductCatalogUpdateXml = "ProductCatalogUpdate.xml";
        static readonly string ModelCatalogXml = "modelcatalog.xml";
        /// <summary>
        /// Base URL for the create-and-import downloads; file names are appended to it by plain
        /// concatenation.
        /// </summary>
        readonly string baseUrl = "https://ftp.example/pub/caps-softpaq/";

        const string ProductCatalogRelativePath = "ProductCatalog";
        const string CatalogFolderName = "Cache";

        /// <summary>
        /// Shared TEMP subfolder. The download-and-import flow saves its files here, and the
        /// create-and-import flow uses the Cache child folder below it.
        /// </summary>
        static string DownloadFileDirectory = Path.Combine(
                       Environment.GetEnvironmentVariable("TEMP"),
                       "HPDriverPack"
                       );

        static string catalogDir = Path.Combine(DownloadFileDirectory, CatalogFolderName);
        static string productCatalogArchiveFileSpec = Path.Combine(catalogDir, ProductCatalogZip);

        #region Catalog

        // Catalog File
        static string driverPackDownloadPath = DownloadFileDirectory;
        static string catalogFileName = "HPClientDriverPackCatalog.xml";
        static string catalogArchiveFileName = "HPClientDriverPackCatalog.cab";
        static string catalogUpdateFileName = "HPClientDriverPackCatalogUpdateInfo.xml";

        /// <summary>
        /// The cab path that the signature check verifies in the download-and-import flow.
        /// </summary>
        static string catalogArchiveFileSpec = Path.Combine(driverPackDownloadPath, catalogArchiveFileName);
        static string defaultCatalogFtpLocation = @"http://ftp.example/pub/caps-softpaq/cmit/";
        private string catalogArchiveUrl = defaultCatalogFtpLocation + catalogArchiveFileName;
        private string catalogUpdateUrl = defaultCatalogFtpLocation + catalogUpdateFileName;

        public Dictionary<string, object> SelectionType { get; set; }

        /// <summary>
        /// selectionType must exactly match one of the two lowercase strings. Any other value
        /// leaves the URL list empty, so no download runs.
        /// </summary>
        public SDMProviderBase(string selectionType)
        {
            try
            {
                List<string> urlList = new List<string>();
                string driverPackCatalogArchive = string.Empty;
                string driverPackCatalogName = string.Empty;
                string destinationPath = string.Empty;

                switch (selectionType)
                {
                    case "create and import":
                        {
                            // The update XML is downloaded first and the zip second, and both are
                            // saved into catalogDir.
                            urlList.Add(baseUrl + ProductCatalogUpdateXml);
                            urlList.Add(baseUrl + ProductCatalogZip);

                            if (!Directory.Exists(catalogDir))
                            {
                                Directory.CreateDirectory(catalogDir);
                            }

                            // This name is compared with archive entry names, so it includes the
                            // folder inside the zip with a backslash separator:
                            // ProductCatalog\modelcatalog.xml.
                            string FileRelativePath = $"{ProductCatalogRelativePath}\\{ModelCatalogXml}";
                            driverPackCatalogArchive = productCatalogArchiveFileSpec;
                            driverPackCatalogName = FileRelativePath;
                            destinationPath = catalogDir;

                            break;
                        }
                    case "download and import":
                        {
                            if (!Directory.Exists(driverPackDownloadPath))
                            {
                                Directory.CreateDirectory(driverPackDownloadPath);
                            }

                            urlList.Add(catalogArchiveUrl);
                            urlList.Add(catalogUpdateUrl);
                            driverPackCatalogArchive = catalogArchiveFileSpec;
                            driverPackCatalogName = catalogFileName;
                            destinationPath = driverPackDownloadPath;
                            break;
                        }
                }

                // Starts true so an empty URL list goes straight to extraction. Each download
                // overwrites it, and the first false ends the loop.
                bool bSuccess = true;
                DownloadHelper helper = new DownloadHelper();
                // download DriverPack Catalog
                foreach (string url in urlList)
                {
                    switch (selectionType)
                    {
                        case "create and import":
                            {
                                bSuccess = helper.DownloadFileAsync(new Uri(url), catalogDir + "\\" + Path.GetFileName(url)).GetAwaiter().GetResult();
                                break;
                            }
                        case "download and import":
                            {
                                bSuccess = helper.DownloadFileAsync(new Uri(url), driverPackDownloadPath + "\\" + Path.GetFileName(url)).GetAwaiter().GetResult();
                                
                                PeEmbeddedSignature peVerifier = new PeEmbeddedSignature();
                                // The cab is verified after each of the two downloads, so the
                                // check also runs after the update file arrives.
                                if (!peVerifier.ValidSignedByHp(driverPackCatalogArchive, false))
                                {
                                    bSuccess = false;
                                }

                                break;
                            }
                    }

                    if (!bSuccess)
                    {
                        break;
                    }
                }
                if (bSuccess)
                {
                    // The create-and-import flow unpacks a zip; every other selection is unpacked
                    // as a cab.
                    using (ICompressionUnpackStream stream = selectionType == "create and import" ? CompressionStreamZip.Unpack(driverPackCatalogArchive) : CompressionStreamCab.Unpack(driverPackCatalogArchive))
                    {
                        #region Nested/Local Method

                        // Inner local method
                        bool FileHeaderFilter(string catalog)
                        {
                            // Keeps only the entry whose name equals the chosen catalog name,
                            // compared without regard to case.
                            bool compliedWithFilter = catalog.Equals(driverPackCatalogName, StringComparison.OrdinalIgnoreCase);
                            return compliedWithFilter;
                        }

                        // Assigning inner filter method
                        Predicate<string> headerFilter = FileHeaderFilter;
                        #endregion

                        // Extracting files
                        stream.ExtractFiles(destinationPath, headerFilter);
                    }

                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the constructor finishes normally.
                Log.Error(e.Message);
            }
        }
        #endregion
    }

}
