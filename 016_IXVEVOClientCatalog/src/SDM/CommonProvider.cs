/*
 * Builds a list of catalog updates for one OS and product and turns it into software entries.
 * GetSoftpaqUpdateList extracts the product's XML from the cached ProductCatalog.zip and reads its
 * update IDs and S flags for the chosen OS. It pulls each update's details from modelcatalog.xml
 * into the "Update" table of a shared DataSet, then marks rows as latest or superseded.
 * GetSoftwareList, and GetDriverList in the derived class, filter that table into SoftpaqObject
 * lists and reuse it when the OS and product match the cached OSId and platformID. The catalog
 * files must already be downloaded and extracted by the derived InitCatalog.
 */
using IXVEVO.Client.Catalog;
using System.Collections.Generic;
using System.Data;
using IXVEVO.Client.SccmCommon;
using Serilog;
using IXVEVO.Manageability.Compression.Interfaces;
using IXVEVO.Manageability.Compression;
using System;
using System.IO;
using System.Text;
using IXVEVO.Client.Common;

namespace IXVEVO.Client.Catalog.SDM
{
    /// <summary>
    /// This class provides common services for CreateImportProvider.
    /// </summary>
    class CommonProvider
    {
        #region Constants
        protected static readonly string ProductCatalogZip = "ProductCatalog.zip";
        protected static readonly string ModelCatalogXml = "modelcatalog.xml";
        /// <summary>
        /// All catalog paths hang off a fixed folder under the TEMP environment variable. The zip
        /// is at Cache\ProductCatalog.zip, product files extract under Cache\ProductCatalog, and
        /// the model catalog is read from Cache\ProductCatalog\modelcatalog.xml. If TEMP is unset,
        /// GetEnvironmentVariable returns null, Path.Combine throws and the type fails to
        /// initialize.
        /// </summary>
        protected static string DownloadFileDirectory = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), "HPDriverPack");
        protected static string catalogDir = Path.Combine(DownloadFileDirectory, "Cache");
        protected static string extractedCatalogDir = Path.Combine(catalogDir, "ProductCatalog");
        protected static string productCatalogArchiveFileSpec = Path.Combine(catalogDir, ProductCatalogZip);
        protected static string modelCatalogFileSpec = Path.Combine(extractedCatalogDir, ModelCatalogXml);
        #endregion
        /// <summary>
        /// Used by the derived InitCatalog to read a catalog location from the registry that
        /// overrides the built-in download bases.
        /// </summary>
        protected KitRegistryInfo kitRegInfo = new KitRegistryInfo();

        /// <summary>
        /// Must match the folder name inside the zip, because the extraction filters compare whole
        /// relative entry paths such as ProductCatalog\71c5.xml.
        /// </summary>
        protected const string ProductCatalogRelativePath = "ProductCatalog";
        protected const string CatalogFolderName = "Cache";
        /// <summary>
        /// Name of the DataTable in ds that holds updates; the create, lookup, fill and latest-tag
        /// steps all find the table by this name.
        /// </summary>
        protected const string updateTableName = "Update";
        /// <summary>
        /// Columns joined, in this order, into each row's Keyword text by AddUpdateToTable.
        /// </summary>
        protected string[] keywordColumns = { "Id", "Name", "Version", "Category" };
        /// <summary>
        /// Holds only the Update table, which is dropped and rebuilt whenever a different OS and
        /// product are loaded.
        /// </summary>
        DataSet ds = new DataSet();
        /// <summary>
        /// OSId and platformID record the OS and first product of the last list that completed.
        /// GetDriverList and GetSoftwareList compare against them to reuse softpaqTable. Both empty
        /// means no list has completed yet, which GetSoftpaqUpdateList reads as "no Update table to
        /// remove".
        /// </summary>
        protected string OSId = "";
        protected string platformID = "";
        /// <summary>
        /// Last table returned by GetSoftpaqUpdateList; the driver and software listings share it
        /// for the same OS and product.
        /// </summary>
        protected DataTable softpaqTable;
        DataTable softwareTable;
        /// <summary>
        /// Created lazily by GetSoftwareList, only in the driver-pack download workflow, so that
        /// catalog download and extraction happen before the table is read.
        /// </summary>
        CreateImportProvider pro;
        /// <summary>
        /// Rebuilds the Update table for one OS and product and returns it. On an exception it logs
        /// the error and returns softpaqTable as it stood, which may be the previous list or null.
        /// </summary>
        protected DataTable GetSoftpaqUpdateList(string selectedOSId, string selectedProduct)
        {
            try
            {
                if (OSId != "" && platformID != "")
                {
                    // Removing the old table first matters: otherwise Tables.Add in
                    // CreateUpdateTable fails on the duplicate name, that failure is only logged,
                    // and the later steps keep filling the old table.
                    ds.Tables.Remove(updateTableName); //Do this and recall the rest.
                }
                //Create a dataset to store the update catalog
                CreateUpdateTable();

                softpaqTable = GetSoftpaqForSelectedProduct(selectedOSId, selectedProduct);
                return softpaqTable;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return softpaqTable;
            }
        }

        /// <summary>
        /// Create a table structure that will hold product updates
        /// </summary>
        private void CreateUpdateTable()
        {
            try
            {
                DataTable table = ds.Tables.Add(updateTableName);
                DataColumn idColumn = table.Columns.Add("Id", typeof(string));
                table.Columns.Add("Name", typeof(string));
                table.Columns.Add("Version", typeof(string));
                table.Columns.Add("Category", typeof(string));
                table.Columns.Add("DateReleased", typeof(string));
                table.Columns.Add("Url", typeof(string));
                table.Columns.Add("Size", typeof(string));
                // MD5 is never filled by AddUpdateToTable, so it stays DBNull, and the list
                // builders turn it into an empty string.
                table.Columns.Add("MD5", typeof(string));
                table.Columns.Add("CvaFileUrl", typeof(string));
                table.Columns.Add("ReleaseNotesUrl", typeof(string));
                table.Columns.Add("SSMCompliant", typeof(string));
                table.Columns.Add("DPBCompliant", typeof(string));
                table.Columns.Add("Keyword", typeof(string));
                // Both flags default to 0, so rows that UpdateLatestTag does not match end up
                // neither latest nor superseded.
                table.Columns.Add("IsSuperseded", typeof(int)).DefaultValue = 0;
                table.Columns.Add("IsLatest", typeof(int)).DefaultValue = 0;
                table.Columns.Add("Purpose", typeof(string));
                table.Columns.Add("SilentInstall", typeof(string));
                // Id is the primary key, which lets DoesUpdateExist use Rows.Find and makes
                // Rows.Add reject a second row with the same Id.
                table.PrimaryKey = new DataColumn[] { idColumn };
            }
            catch (Exception e) { Log.Error(e.Message); }
        }

        private DataTable GetSoftpaqForSelectedProduct(string selectedOS, string selectedProduct)
        {
            try
            {
                // Returned empty, not null, when the catalog query fails; null comes back only
                // when an exception is thrown.
                DataTable nullTable = new DataTable();

                string err = string.Empty;
                List<string[]> updates = null;
                // Builds the zip entry name for the product: product 71c5 gives
                // ProductCatalog\71c5.xml, which ends up under catalogDir after extraction.
                string productModelFileName = string.Format("{0}\\{1}.xml", CommonProvider.ProductCatalogRelativePath, selectedProduct);
                Log.Debug("productModelFileName=" + productModelFileName);


                // Only the one matching entry is extracted, with names compared ignoring case. The
                // zip must already sit at productCatalogArchiveFileSpec from InitCatalog;
                // otherwise this throws and the method returns null.
                using (ICompressionUnpackStream unpack = CompressionStreamZip.Unpack(CommonProvider.productCatalogArchiveFileSpec))
                {
                    Predicate<string> filter = p => p.Equals(productModelFileName, StringComparison.OrdinalIgnoreCase);
                    Log.Debug($"Before ExtractFiles, catalogDir={CommonProvider.catalogDir}, filter={filter}");
                    unpack.ExtractFiles(CommonProvider.catalogDir, filter);
                }




                //Get the list of all update attributes from the product catalog
                string osFilter = String.Format("@Id='{0}'", selectedOS);
                Log.Debug($"OS filter={osFilter}");


                string[] attributes = { "Id", "S"};
                // Reads the Id and S attributes of every SP node under the selected OS in the
                // product file. Each result is a two-element array such as {"12345", "0"}; the S
                // value later drives the latest and superseded flags.
                updates = XMLParser.GetAllNodeAttributes(Path.Combine(CommonProvider.catalogDir, productModelFileName), string.Format("/NewDataSet/ProductCatalog/ProductModel/OS[{0}]/Lang[@Id='13']/SP", osFilter), attributes, out err);
                // A reported error or a null result ends the method with the empty table; by then
                // the Update table has already been recreated with no rows.
                if (err.Length > 0 || updates == null)
                {
                    Log.Information($"Failed to get the list of updates for product {selectedProduct}. Error = {err}");
                    return nullTable;
                }

                //Get the update list condition
                string updateFilter = GetUpdateCondition(updates);
                //Get all update properties into a datatable
                nullTable = GetUpdatesIntoDataSet(updateFilter);
                // UpdateLatestTag returns the same shared Update table after setting the flags, so
                // the filled table is what reaches the caller.
                nullTable = UpdateLatestTag(updates);
                return nullTable;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return null;
            }
        }

        private string GetUpdateCondition(List<string[]> updates)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (string[] update in updates)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" or ");
                    }
                    sb.Append("@Id='" + update[0] + "'");
                }
                return sb.ToString();
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Get the list of all updates into a DataTable
        /// </summary>
        /// <param name="updateFilter"></param>
        /// <returns></returns>
        private DataTable GetUpdatesIntoDataSet(string updateFilter)
        {
            try
            {
                // Positional list. AddUpdateToTable reads the returned values by index (0 Name, 5
                // Url, 6 Size, 10 DPBCompliant, 11 Purpose, 12 SilentInstall, and so on), so
                // reordering or removing names here shifts every column it fills.
                string[] updateAttributes = { "Name", "Version", "Category", "DateReleased", "Purpose", "Url", "Size", "CvaFileUrl", "ReleaseNotesUrl", "SSMCompliant", "DPBCompliant", "Purpose", "SilentInstall" };

                // Takes the table that CreateUpdateTable added; rows are appended to that shared
                // table in place.
                DataTable table = ds.Tables[ds.Tables.IndexOf(CommonProvider.updateTableName)];
                ModelCatalog modelCatalog = new ModelCatalog(CommonProvider.modelCatalogFileSpec);
                string err = string.Empty;
                List<string[]> updates = modelCatalog.GetDPBCompliantSoftpaqs(updateAttributes, updateFilter, out err, true);

                // On an error no rows are added, and the table is returned as it is, normally
                // empty.
                if (err.Length > 0)
                {
                    Log.Error(err);
                    return table;
                }

                // Duplicate Ids are dropped inside AddUpdateToTable, so the row count can be lower
                // than the number of updates returned.
                foreach (string[] update in updates)
                {
                    AddUpdateToTable(table, update);
                }
                Log.Debug($"The number of updates in the table={table.Rows.Count}");

                return table;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return null;
            }
        }
        /// <summary>
        /// Sets the flags from each (Id, S) pair. The row whose Id is "sp" plus the pair's Id gets
        /// IsLatest 1 and IsSuperseded 0 when S trims to "0", and the reverse for any other S. For
        /// example, {"12345", " 0 "} marks row sp12345 as latest.
        /// </summary>
        private DataTable UpdateLatestTag(List<string[]> updates)
        {
            try
            {
                DataTable table = ds.Tables[ds.Tables.IndexOf(CommonProvider.updateTableName)];

                foreach (string[] sp in updates)
                {
                    string idVal = sp[0];
                    string superseded = sp[1];
                    // Pairs with no row of that Id change nothing.
                    DataRow[] rows = table.Select("Id='sp" + sp[0] + "'");
                    if (rows != null && rows.Length != 0)
                    {

                        foreach (DataRow row in rows)
                        {
                            row["IsLatest"] = (sp[1].Trim() == "0") ? 1 : 0;
                            row["IsSuperseded"] = (sp[1].Trim() == "0") ? 0 : 1;
                            row.EndEdit();
                            Log.Debug($"{sp[0]},{sp[1]}");
                        }
                    }
                }
                return table;
            }

            catch (Exception e)
            {
                Log.Error(e.Message);
                return null;
            }
        }
        /// <summary>
        /// Adds one update as a row keyed by the file name of its Url with ".exe" removed; a Url
        /// ending in sp12345.exe gives Id sp12345. Any failure, such as an array shorter than 13
        /// values, is logged and that row is skipped.
        /// </summary>
        private void AddUpdateToTable(DataTable table, string[] updateAttributes)
        {
            //add the update data to the table here
            try
            {
                string urlVal = updateAttributes[5];

                string id = UriHelper.GetFileName(urlVal).Replace(".exe", "");
                //Do not process if this update already in the table
                if (DoesUpdateExist(id))
                {
                    // An Id already in the table is skipped, so the first update seen for a file
                    // name is kept and Rows.Add does not hit a primary-key clash.
                    return;
                }

                DataRow row = table.NewRow();

                row["Id"] = id;
                row["Name"] = updateAttributes[0];
                row["Version"] = updateAttributes[1];
                row["Category"] = updateAttributes[2];
                row["DateReleased"] = updateAttributes[3];
                row["Url"] = urlVal;
                row["Size"] = updateAttributes[6];
                row["CvaFileUrl"] = updateAttributes[7];
                row["ReleaseNotesUrl"] = updateAttributes[8];
                row["SSMCompliant"] = updateAttributes[9];
                row["DPBCompliant"] = updateAttributes[10];
                row["Purpose"] = updateAttributes[11];

                row["SilentInstall"] = updateAttributes[12]; 

                //calculate the keyword column;
                StringBuilder sb = new StringBuilder();
                // Keyword is Id, Name, Version and Category, each followed by a space, for example
                // "sp12345 Audio 1.0 Driver ".
                foreach (string col in keywordColumns)
                {
                    sb.Append(row[col].ToString() + " ");
                }
                row["Keyword"] = sb.ToString();

                //now add this row to our table
                table.Rows.Add(row);
            }
            catch (Exception e) { Log.Error(e.Message); }
        }

        /// <summary>
        /// check if an update is in the table
        /// </summary>
        /// <param name="updateId"></param>
        /// <returns></returns>
        private bool DoesUpdateExist(string updateId)
        {
            try
            {
                // Uses the primary key set in CreateUpdateTable; a lookup failure is logged and
                // treated as not present.
                DataRow row = ds.Tables[ds.Tables.IndexOf(CommonProvider.updateTableName)].Rows.Find(updateId);
                if (row != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Create a software package list for given OS and product platform
        /// The package list will be keyed by platform
        /// </summary>
        /// <param name="selectedOS"></param>
        /// <param name="selectedProduct"></param>
        /// <returns></returns>
        public Dictionary<string, List<SoftpaqObject>> GetSoftwareList(string selectedOS, List<string> selectedProduct, OSDWorkflow workflow)
        {

            // Filled by the filter loop; the catch block also returns it, so a failure partway
            // through yields the entries gathered so far under the first product's key.
            List<SoftpaqObject> softwarePackList = new List<SoftpaqObject>();
            Dictionary<string, List<SoftpaqObject>> applicationList = new Dictionary<string, List<SoftpaqObject>>();
            try
            {
                // Only the first selected product is used. An empty list throws here and again in
                // the catch block, so the exception reaches the caller.
                string platformID = selectedProduct[0];
                string OSID = selectedOS;
                // To handle the case where global drivers package will be created.
                if( pro == null && workflow == OSDWorkflow.DownloadAndImportDriverPacks)
                {
                    // Runs only in the driver-pack download workflow and at most once per
                    // instance: a new CreateImportProvider downloads and extracts the catalog
                    // before the table is read.
                    pro = new CreateImportProvider();
                    pro.InitCatalog();
                }
                // Same OS and product as the last completed list: reuse the cached table instead
                // of rebuilding the Update table from the catalog files.
                if (this.OSId == selectedOS && this.platformID == selectedProduct[0])
                {
                    softwareTable = softpaqTable;
                }
                else
                {
                    softwareTable = GetSoftpaqUpdateList(selectedOS, selectedProduct[0]);
                }
                //data is the softwarelist retrieved from selected OS and driver platform
                if (softwareTable != null)
                {
                    foreach (DataRow dr in softwareTable.Rows)
                    {
                        string dpbflag = dr["DPBCompliant"].ToString().ToUpper().Trim();
                        string ssmflag = dr["SSMCompliant"].ToString().ToUpper().Trim();


                        // Software, BIOS, firmware and "Enhancements and QFEs" categories are
                        // matched as substrings after upper-casing, and only entries whose
                        // SSMCompliant is TRUE are kept.
                        if (dr["Category"].ToString().ToUpper().Trim().Contains("SOFTWARE") ||
                            dr["Category"].ToString().ToUpper().Trim().Contains("BIOS") ||
                            dr["Category"].ToString().ToUpper().Trim().Contains("FIRMWARE") ||
                            dr["Category"].ToString().ToUpper().Trim().Contains("ENHANCEMENTS AND QFES"))
                        {
                            if (dr["SSMCompliant"].ToString().ToUpper().Trim() == "TRUE")
                            {
                                SoftpaqObject obj = new SoftpaqObject();

                                obj.Id = (string)dr["Id"];
                                obj.Name = (string)dr["Name"];
                                obj.Version = (string)dr["Version"];
                                obj.Category = (string)dr["Category"];
                                obj.DateReleased = (string)dr["DateReleased"];
                                obj.Url = (string)dr["Url"];
                                // Size becomes megabyte text through ConvertSizeBytesToMB. The
                                // direct string casts throw on a DBNull column, which ends the
                                // loop through the catch block.
                                obj.Size = ConvertSizeBytesToMB((string)dr["Size"]);

                                // MD5 always arrives as DBNull from AddUpdateToTable and so
                                // becomes an empty string.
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
                                //Setting Mandatory Flags for HotKey and Notification Tiles
                                if (!dr["Category"].ToString().ToUpper().Trim().Contains("DOCK"))
                                {
                                    // A DOCK category is never required. Otherwise BIOS or
                                    // firmware, or a name containing one of the listed phrases, is
                                    // required, and anything else keeps the default false. For
                                    // example, category "Firmware - Dock" contains DOCK, so
                                    // IsRequired is false.
                                    if (dr["Category"].ToString().ToUpper().Trim().Contains("BIOS") ||
                                    dr["Category"].ToString().ToUpper().Trim().Contains("FIRMWARE"))
                                    {
                                        obj.IsRequired = true;
                                    }

                                    else if (dr["Name"].ToString().ToUpper().Trim().Contains("HOTKEY") ||
                                            dr["Name"].ToString().ToUpper().Trim().Contains("IXVEVO NOTIFICATIONS") ||
                                            dr["Name"].ToString().ToUpper().Trim().Contains("SYSTEM DEFAULT SETTINGS") ||
                                            dr["Name"].ToString().ToUpper().Trim().Contains("ESSENTIAL SYSTEM UPDATE"))
                                    {
                                        obj.IsRequired = true;
                                    }
                                }
                                else
                                {
                                    obj.IsRequired = false;
                                }

                                softwarePackList.Add(obj);
                            }

                        }

                        else if (dr["Category"].ToString().ToUpper().Trim().Contains("DRIVER") &&
                                 dr["DPBCompliant"].ToString().ToUpper().Trim() == "FALSE" &&
                                 dr["SSMCompliant"].ToString().ToUpper().Trim() == "TRUE")
                        {
                            // Drivers that are not DPB-compliant but are SSM-compliant are listed
                            // here as software; GetDriverList takes the DPB-compliant drivers
                            // instead.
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

                            if (!dr["Category"].ToString().ToUpper().Trim().Contains("DOCK"))
                            {
                                // These drivers are required unless their category mentions DOCK.
                                obj.IsRequired = true;
                            }
                            else
                            {
                                obj.IsRequired = false;
                            }

                            softwarePackList.Add(obj);
                        }



                    }

                }
                // Recorded only after a successful build, so the next call for this OS and product
                // reuses softpaqTable; the catch path leaves the old values in place.
                this.OSId = selectedOS;
                this.platformID = selectedProduct[0];

                // Both branches key the result by the first product ID, so the dictionary holds a
                // single entry.
                if (OSID.ToUpper().Trim().Contains("WINDOWS"))
                {
                    applicationList.Add(platformID, softwarePackList);

                }
                else
                    applicationList.Add(selectedProduct[0], softwarePackList);

                return applicationList;
            }
            catch (Exception err)
            {
                Log.Error(err.Message);
                applicationList.Add(selectedProduct[0], softwarePackList);
                return applicationList;
            }
        }
        /// <summary>
        /// Returns the input unchanged when it is null, is "0", or converts to 0. Otherwise it
        /// returns the ConversionHelper result with two decimals in the current culture; a result
        /// of 12.3456 becomes "12.35".
        /// </summary>
        public string ConvertSizeBytesToMB(string sizeInBytes)
        {
            // convert from bytes to megabytes
            string fmt = "0.00";

            if ((sizeInBytes == null) || (sizeInBytes.Equals("0")))
            {
                return (sizeInBytes);
            }
            double convertSize = ConversionHelper.ByteToMegaByte(sizeInBytes, 0);

            if (convertSize == 0)
            {
                return (sizeInBytes);
            }
            else
            {
                return (convertSize.ToString(fmt));
            }
        }
    }
}
