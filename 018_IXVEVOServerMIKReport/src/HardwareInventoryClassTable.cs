/*
 * Builds a static list of hardware inventory classes and their reportable properties from a site
 * server, and keeps it for later calls. First, PowerShell runs Get-CimInstance against the site
 * namespace to read the hardware SMS_InventoryReport; its ReportClasses fill a dictionary that
 * maps each class id to its report property names. Then a WQL query on SMS_InventoryClass through
 * the connection manager supplies each class's group name and property types, and only classes and
 * properties found in that dictionary are kept. The initialised flag is set only after both steps
 * finish, so a call that stops early can be repeated. Readers get a copy of the list through
 * HardwareInventoryClasses.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using IXVEVO.Server.MIK.Logger;
using System;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Holds the hardware inventory classes and properties available for reporting
    /// </summary>
    public static class HardwareInventoryClassTable
    {
        /// <summary>
        /// Dictionary of classid and property names
        /// </summary>
        static Dictionary<string, List<string>> hardwareInventoryDictionary = null;
        static List<HardwareInventoryClass> hardwareInventoryClasses = new List<HardwareInventoryClass>();
        static ConnectionManagerBase _connectionManager = null;
        static bool hardwareInventoryTableInitialised = false;

        /// <summary>
        /// Initializes the hardware inventory table.
        /// </summary>
        /// <param name="connectionManager">The connection manager.</param>
        public static void InitializeHardwareInventoryTable(ConnectionManagerBase connectionManager)
        {

            // Once a full load has succeeded, later calls only log and return.
            if (hardwareInventoryTableInitialised)
            {
                LogService.GetInstance().Info(string.Format($"Hardware inventory table already initialised."));
                return;
            }


            _connectionManager = connectionManager;

            // The site code and server name come from the connection manager's named values and
            // are cast to string.
            string siteCode = (string)connectionManager.NamedValueDictionary["ConnectedSiteCode"];
            string serverName = (string)connectionManager.NamedValueDictionary["ServerName"];
            // Keeps the part before the first dot as the host name, so "srv01.example.local"
            // becomes "srv01"; a name without dots is used unchanged.
            string[] arr = serverName.Split('.');
            string hostname = serverName;
            if (arr.Count() > 0)
                hostname = arr[0];
            // Starting with a new dictionary and an empty list lets a repeated call after an
            // earlier failure avoid duplicate entries; Dictionary.Add throws on a repeated class
            // id.
            hardwareInventoryDictionary = new Dictionary<string, List<string>>();
            hardwareInventoryClasses.Clear();
            PowerShell power = PowerShell.Create();
            try
            {

            // This text is built only for the log; the pipeline that actually runs is composed
            // below with the same arguments.
            String script = String.Format($"Get-CimInstance -ComputerName {hostname} -NameSpace ROOT\\SMS\\site_{siteCode}  -ClassName SMS_InventoryReport -Filter ('Description = \"Hardware\"') | Get-CimInstance");
            LogService.GetInstance().Info(string.Format(script));
            // Two Get-CimInstance commands are chained. The first finds the report instance whose
            // Description is Hardware, and the second re-reads the piped instance so its full
            // property set, including ReportClasses, is loaded.
            power.AddCommand("Get-CimInstance")
                .AddParameter("ComputerName", hostname)
                .AddParameter("Namespace", $"ROOT\\SMS\\site_{siteCode}")
                .AddParameter("ClassName", "SMS_InventoryReport")
                .AddParameter("Filter", "Description = \"Hardware\"")
                .AddCommand("Get-CimInstance");
            // The invocation is repeated every 500 ms while it yields no classes. A null or empty
            // result returns at once, leaving the flag false.
            do
            {
                var psObjectRes = power.Invoke();

                if (psObjectRes != null && psObjectRes.Count > 0)
                {
                    // Only the first returned object is read.
                    var reportClasses = psObjectRes[0].Properties["ReportClasses"].Value as Microsoft.Management.Infrastructure.CimInstance[];

                    foreach (var scriptResult in reportClasses)
                    {
                        string classId = scriptResult.CimInstanceProperties["SMSClassID"].Value as string;
                        LogService.GetInstance().Info($"Retrieve hardware inventory class {classId}");
                        string[] arr1 = scriptResult.CimInstanceProperties["ReportProperties"].Value as string[];
                        // These lists are what IsClassPresent and IsPropertyPresent check against
                        // in the second phase.
                        hardwareInventoryDictionary.Add(classId, arr1.ToList());
                    }

                }
                else
                {
                    LogService.GetInstance().Error(string.Format($"Script did not return valid result."));
                    return;
                }

                if (hardwareInventoryDictionary.Count == 0)
                {
                    LogService.GetInstance().Error(string.Format($"Hardware inventory table not initialised, retrying ...."));
                    System.Threading.Thread.Sleep(500);
                }
                else
                    break;

            } while (true);
            }
            finally
            {
                // The PowerShell instance is disposed whether the loop ends by break, by return or
                // by an exception.
                power.Dispose();
            }


            try
            {
                string wql = String.Format($"SELECT * FROM SMS_InventoryClass");

                // The second phase queries through the connection manager's query processor rather
                // than PowerShell.
                IResultObject hardwareInventoryClassList = connectionManager.QueryProcessor.ExecuteQuery(wql);
                LogService.GetInstance().Info($"Executed query {wql}: ");
                if (hardwareInventoryClassList == null)
                {
                    LogService.GetInstance().Error(string.Format($"Query did not return any object."));
                    return;
                }

                foreach (IResultObject obj in hardwareInventoryClassList)
                {
                    string classId = obj.PropertyList["SMSClassID"];
                    // Classes that are absent from the report dictionary are skipped entirely.
                    if (IsClassPresent(classId))
                    {
                        string className = obj.PropertyList["SMSGroupName"];
                        LogService.GetInstance().Info($"ClassName: {className}");
                        object[] properties = (object[])obj["Properties"].ObjectArrayValue;

                        List<HardwareInventoryProperty> hardwareInventoryProperties = new List<HardwareInventoryProperty>();
                        foreach (var prop in properties)
                        {
                            System.Management.ManagementBaseObject mngProp = prop as System.Management.ManagementBaseObject;
                            string propName = mngProp["PropertyName"].ToString();
                            if (IsPropertyPresent(classId, propName))
                            {
                                // Type codes "8" and "8200" map to String and "101" maps to
                                // DateTime; any other code, for example "19", stays Number.
                                string type = mngProp["Type"].ToString();
                                HardwareInventoryPropertyDataType propType = HardwareInventoryPropertyDataType.Number;
                                if (type == "8" || type == "8200") //8200= array type
                                {
                                    propType = HardwareInventoryPropertyDataType.String;
                                }
                                else if (type == "101")
                                {
                                    propType = HardwareInventoryPropertyDataType.DateTime;
                                }
                                LogService.GetInstance().Info(string.Format($"PropertyName: {propName} Type: {type} DataType: {propType.ToString()}"));
                                hardwareInventoryProperties.Add(new HardwareInventoryProperty(propName, propType));
                            }
                        }

                        // A class is added even when none of its properties passed the filter; in
                        // that case it has an empty property list.
                        hardwareInventoryClasses.Add(new HardwareInventoryClass(classId, className, hardwareInventoryProperties));
                    }
                }
                // Reached only when the query returned an object and no exception occurred;
                // otherwise the flag stays false and the next call reloads from scratch.
                hardwareInventoryTableInitialised = true;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Exception encountered: ", ex);
            }
        }

        private static bool IsClassPresent(string classId)
        {
            return hardwareInventoryDictionary.Keys.Contains(classId);
        }

        private static bool IsPropertyPresent(string classId, string propertyName)
        {
            // Both the class id and the property name must match; List.Contains compares the
            // strings with default, case-sensitive equality.
            return hardwareInventoryDictionary.Keys.Contains(classId) && hardwareInventoryDictionary[classId].Contains(propertyName);
        }

        public static List<HardwareInventoryClass> HardwareInventoryClasses
        {
            // ToList returns a new list on each read, so callers cannot add or remove entries in
            // the static list, though the class objects themselves are the same references.
            get { return hardwareInventoryClasses.ToList(); }
        }
    }
}
