/*
 * Runs WQL queries against a Configuration Manager site through the connection's query processor
 * and returns the rows as name-to-value dictionaries or as Device objects. Every public method
 * goes through RunQuery, which flattens each result object and drops the class qualifiers from
 * joined columns. GetDeviceDetail and GetDeviceId build their query text themselves, quoting and
 * escaping the values they insert, while the other two methods pass the caller's query on
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Manageability.ConfigurationManager.Entities;
using IXVEVO.Manageability.ConfigurationManager.Interfaces;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Manageability.ConfigurationManager
{
    /// <summary>
    /// Reads the hardware inventory of the site through the SMS provider's WQL query processor.
    /// </summary>
    public class HardwareInventory : IHardwareInventory
    {
        private readonly IConfigurationManager _configurationManager;

        public HardwareInventory(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public List<Dictionary<string, string>> GetJoinedResults(string query)
        {
            return RunQuery(query);
        }

        public List<Dictionary<string, string>> GetDeviceSummary(string query)
        {
            return RunQuery(query);
        }

        public List<Device> GetDeviceDetail(string deviceIds)
        {
            // An empty or blank ID list returns an empty list without running a query.
            if (string.IsNullOrWhiteSpace(deviceIds))
            {
                return new List<Device>();
            }

            // Callers pass either one bare ID or a comma separated list of quoted IDs.
            var idList = deviceIds.TrimStart().StartsWith("'") ? deviceIds : "'" + EscapeWqlString(deviceIds.Trim()) + "'";
            // For example, 16777220 becomes '16777220', while '1','2' is passed on unchanged. The
            // left joins keep a system row that lacks BIOS, operating system or baseboard data;
            // its missing fields come back null or empty.
            var rows = RunQuery("SELECT system.ResourceID, system.Name, system.Model, system.Manufacturer, system.SystemType, " +
                                "bios.SerialNumber, bios.SMBIOSBIOSVersion, os.BuildNumber, os.Caption, board.Product " +
                                "FROM SMS_G_System_COMPUTER_SYSTEM system " +
                                "LEFT JOIN SMS_G_System_PC_BIOS bios ON bios.ResourceID = system.ResourceID " +
                                "LEFT JOIN SMS_G_System_OPERATING_SYSTEM os ON os.ResourceID = system.ResourceID " +
                                "LEFT JOIN SMS_G_System_BASEBOARD board ON board.ResourceID = system.ResourceID " +
                                "WHERE system.ResourceID IN (" + idList + ")");

            return rows.Select(row => new Device
            {
                DeviceId = Value(row, "ResourceID"),
                Name = Value(row, "Name"),
                Model = Value(row, "Model"),
                Manufacturer = Value(row, "Manufacturer"),
                SystemType = Value(row, "SystemType"),
                SerialNumber = Value(row, "SerialNumber"),
                BiosVersion = Value(row, "SMBIOSBIOSVersion"),
                BuildNumber = Value(row, "BuildNumber"),
                Caption = Value(row, "Caption"),
                SystemId = Value(row, "Product")
            }).ToList();
        }

        public string GetDeviceId(string deviceName)
        {
            // Takes the first non-empty ResourceID among the matching rows, or null when no row
            // matches.
            var rows = RunQuery("SELECT ResourceID FROM SMS_G_System_COMPUTER_SYSTEM WHERE Name = '" + EscapeWqlString(deviceName) + "'");
            return rows.Select(row => Value(row, "ResourceID")).FirstOrDefault(id => !string.IsNullOrEmpty(id));
        }

        /// <summary>
        /// Runs the query and turns each result into a dictionary. Columns of joined classes come qualified
        /// ("alias.Property"); they are keyed by the bare property name, as a single-class query keys them.
        /// </summary>
        private List<Dictionary<string, string>> RunQuery(string query)
        {
            var rows = new List<Dictionary<string, string>>();
            var results = _configurationManager.ConnectionManager.QueryProcessor.ExecuteQuery(query);
            // A null result set gives an empty list.
            if (results == null)
            {
                return rows;
            }

            foreach (IResultObject result in results)
            {
                var row = new Dictionary<string, string>();
                foreach (var property in result.PropertyList)
                {
                    // Keeps the text after the last dot, so bios.SerialNumber becomes
                    // SerialNumber; a name with no dot stays whole because LastIndexOf gives -1.
                    var name = property.Key.Substring(property.Key.LastIndexOf('.') + 1);
                    // When two columns reduce to the same name, the first non-empty value stays,
                    // and a later empty one does not overwrite it.
                    if (!row.ContainsKey(name) || string.IsNullOrEmpty(row[name]))
                    {
                        row[name] = property.Value;
                    }
                }
                rows.Add(row);
            }
            return rows;
        }

        private static string Value(Dictionary<string, string> row, string name)
        {
            return row.TryGetValue(name, out var value) ? value : null;
        }

        private static string EscapeWqlString(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again: O'Brien becomes O\'Brien. A null value stays null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
