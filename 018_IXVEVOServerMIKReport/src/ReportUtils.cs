/*
 * Reads site data with WQL through a connection that Initialise stores in a static field. Most
 * reads go through Query, which copies the result into a list and yields no rows while no
 * connection is set. Collection names are resolved to IDs and member sets. That member set filters
 * the hardware inventory report and drives the compliance report. DescribeDevice builds device
 * details by asking several inventory classes for one value each through FirstValue. Inventory
 * class names are mapped to the site's SMS_G_System_ classes before querying.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using WPFUserControls.Helper;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// The reports' access to the site: collections, hardware inventory classes and values, and policy compliance,
    /// all read with WQL through the console's connection.
    /// </summary>
    public static class ReportUtils
    {
        /// <summary>
        /// GetHardareInventoryClassName appends the middle part of a class ID to this prefix.
        /// </summary>
        private const string InventoryViewPrefix = "SMS_G_System_";
        /// <summary>
        /// Initialise sets this connection, and every method shares it. It stays null until then,
        /// which makes Query log an error and return no rows.
        /// </summary>
        private static ConnectionManagerBase connectionManager;

        public static void Initialise(ConnectionManagerBase connection)
        {
            connectionManager = connection;
        }

        #region collections

        public static List<string> GetAllCollectionNames()
        {
            // Collections whose Name is null or empty are left out. The rest are sorted without
            // regard to case, so "alpha" comes before "Beta".
            return Query("SELECT * FROM SMS_Collection").Select(c => c.PropertyList["Name"])
                .Where(n => !string.IsNullOrEmpty(n)).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static bool IsCollectionPresent(string collectionName)
        {
            // A name counts as present when a lookup by exact Name yields a CollectionID.
            return GetCollectionId(collectionName) != null;
        }

        /// <summary>Creates a device collection whose direct members are the given devices.</summary>
        public static bool CreateCollection(List<string> deviceIds, string collectionName)
        {
            try
            {
                // Any exception up to Put, including one from an ID that is not an integer, is
                // logged and turns into false; nothing is rethrown.
                IResultObject collection = connectionManager.CreateInstance("SMS_Collection");
                collection["Name"].StringValue = collectionName;
                collection["CollectionType"].IntegerValue = 2;
                collection["LimitToCollectionID"].StringValue = "SMS00001";
                var rules = new List<IResultObject>();
                // Distinct keeps a device listed twice from getting two rules. For example, IDs 5,
                // 5 and 7 give two rules.
                foreach (string deviceId in deviceIds.Distinct())
                {
                    IResultObject rule = connectionManager.CreateEmbeddedObjectInstance("SMS_CollectionRuleDirect");
                    rule["ResourceClassName"].StringValue = "SMS_R_System";
                    // IDs are parsed with the invariant culture. A value such as "abc" throws and
                    // ends in the catch below.
                    rule["ResourceID"].IntegerValue = int.Parse(deviceId, CultureInfo.InvariantCulture);
                    // Each rule is named after its device ID.
                    rule["RuleName"].StringValue = deviceId;
                    rules.Add(rule);
                }
                collection.SetArrayItems("CollectionRules", rules);
                collection.Put();
                return true;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Creating the device collection failed", ex);
                return false;
            }
        }

        private static string GetCollectionId(string collectionName)
        {
            // Returns the CollectionID of the first collection with that exact name, or null when
            // none matches.
            return Query(string.Format("SELECT * FROM SMS_Collection WHERE Name = '{0}'", Escape(collectionName)))
                .Select(c => c.PropertyList["CollectionID"]).FirstOrDefault();
        }

        /// <summary>The devices of a collection; every device when no collection is named.</summary>
        private static HashSet<string> GetCollectionMembers(string collectionName)
        {
            // Null means no collection filter, and callers treat it differently.
            // GenerateHardwareInventoryReport keeps every matching device, while
            // GetComputerProductsFromDeviceCollection and GetComplianceInformationList return
            // empty lists.
            if (string.IsNullOrEmpty(collectionName))
            {
                return null;
            }
            // An unknown name is queried with an empty ID instead of returning null, so it still
            // acts as a filter rather than as no filter.
            string collectionId = GetCollectionId(collectionName) ?? "";
            return new HashSet<string>(Query(string.Format("SELECT * FROM SMS_FullCollectionMembership WHERE CollectionID = '{0}'", Escape(collectionId)))
                .Select(m => m.PropertyList["ResourceID"]));
        }

        public static List<ComputerProduct> GetComputerProductsFromDeviceCollection(string collectionName)
        {
            var products = new List<ComputerProduct>();
            HashSet<string> members = GetCollectionMembers(collectionName);
            if (members == null)
            {
                return products;
            }
            foreach (string deviceId in members)
            {
                // Each device gives its BASEBOARD Product and COMPUTER_SYSTEM Model, with "" where
                // a value is missing.
                var product = new ComputerProduct(FirstValue("SMS_G_System_BASEBOARD", "Product", deviceId),
                    FirstValue("SMS_G_System_COMPUTER_SYSTEM", "Model", deviceId));
                // Contains decides what counts as a duplicate through ComputerProduct's equality.
                if (!products.Contains(product))
                {
                    products.Add(product);
                }
            }
            return products;
        }

        #endregion collections

        #region hardware inventory

        /// <summary>The site's hardware inventory classes, with their properties, from HardwareInventoryClassTable.</summary>
        private static List<HardwareInventoryClass> InventoryClasses
        {
            get
            {
                // Every access initialises the table with the current connection before reading
                // its list.
                HardwareInventoryClassTable.InitializeHardwareInventoryTable(connectionManager);
                return HardwareInventoryClassTable.HardwareInventoryClasses;
            }
        }

        private static HardwareInventoryClass FindClass(string className)
        {
            // Names are matched without regard to case.
            return InventoryClasses.FirstOrDefault(c => string.Equals(c.Name, className, StringComparison.OrdinalIgnoreCase));
        }

        public static List<string> GetHardwareInventoryClasses()
        {
            return InventoryClasses.Select(c => c.Name).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static List<HardwareInventoryProperty> GetHardwareInventoryProperties(string className)
        {
            // A null, empty or unknown class name gives an empty list rather than null.
            HardwareInventoryClass inventoryClass = string.IsNullOrEmpty(className) ? null : FindClass(className);
            return inventoryClass == null ? new List<HardwareInventoryProperty>() : inventoryClass.Properties.ToList();
        }

        /// <summary>The class the site keeps the inventory of a class in: SMS_G_System_ and the middle of its SMSClassID.</summary>
        public static string GetHardareInventoryClassName(string className)
        {
            HardwareInventoryClass inventoryClass = FindClass(className);
            // An unknown class name is returned unchanged, so queries use it as the class name.
            if (inventoryClass == null)
            {
                return className;
            }
            // An ID such as "MICROSOFT|PROCESSOR|1.0" gives SMS_G_System_PROCESSOR. An ID without
            // '|' uses the whole ID.
            string[] parts = inventoryClass.Id.Split('|');
            return InventoryViewPrefix + (parts.Length > 1 ? parts[1] : parts[0]);
        }

        /// <summary>The devices (of the collection) that have a row the query selects.</summary>
        public static List<DeviceInformation> GenerateHardwareInventoryReport(string query, string collectionName)
        {
            HashSet<string> members = GetCollectionMembers(collectionName);
            var devices = new List<DeviceInformation>();
            // The query must select a ResourceID column, and each device appears once however many
            // of its rows match.
            foreach (string deviceId in Query(query).Select(r => r.PropertyList["ResourceID"]).Distinct())
            {
                // Rows without a ResourceID are skipped. When a collection is named, only its
                // members are kept.
                if (deviceId == null || (members != null && !members.Contains(deviceId)))
                {
                    continue;
                }
                devices.Add(DescribeDevice(deviceId));
            }
            return devices;
        }

        /// <summary>
        /// One dictionary per inventory row of the statement's class for the device (one without values when it has
        /// none), keyed "class.property" in the order of the class's properties.
        /// </summary>
        public static List<Dictionary<string, HardwareInventoryProperty>> GetAllHardwareInventoryPropertyValuesForClass(HardwareInventoryConditionStatement statement, string deviceId)
        {
            List<HardwareInventoryProperty> properties = GetHardwareInventoryProperties(statement.ClassName);
            // deviceId goes into the query unquoted, as a number.
            var rows = Query(string.Format("SELECT * FROM {0} WHERE ResourceID = {1}", GetHardareInventoryClassName(statement.ClassName), deviceId)).ToList();
            var result = new List<Dictionary<string, HardwareInventoryProperty>>();
            // When there are no rows, a single null row stands in, so the device still gets one
            // dictionary whose values are all null.
            foreach (IResultObject row in rows.Count == 0 ? new IResultObject[] { null } : rows.ToArray())
            {
                var values = new Dictionary<string, HardwareInventoryProperty>();
                foreach (HardwareInventoryProperty property in properties)
                {
                    string value = null;
                    // The value stays null when the row is missing or lacks the property.
                    row?.PropertyList.TryGetValue(property.Name, out value);
                    // Keys join class and property with a dot, for example "Disk.Size". Each value
                    // is a new HardwareInventoryProperty built from the class's property and
                    // holding the found value.
                    values[statement.ClassName + "." + property.Name] = new HardwareInventoryProperty(property) { Value = value };
                }
                result.Add(values);
            }
            return result;
        }

        #endregion hardware inventory

        #region compliance

        public static string GetCINameFromModelName(string ciModelName)
        {
            // Returns the LocalizedDisplayName of the first match, or "" when none is found.
            return Query(string.Format("SELECT * FROM SMS_ConfigurationItem WHERE ModelName = '{0}'", Escape(ciModelName)))
                .Select(ci => ci.PropertyList["LocalizedDisplayName"]).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// For each device of the collection, its latest compliance state (SMS_CI_CurrentComplianceStatus) for the
        /// configuration items of the policy, whose names carry the policy's name; none when it was not evaluated.
        /// </summary>
        public static List<DeviceComplianceInformation> GetComplianceInformationList(string collectionName, ReportType reportType)
        {
            // The policy name is the description string of the report type. A latest configuration
            // item belongs to the policy when its display name contains that name, ignoring case.
            string policyName = EnumUtils.GetDescriptionString(reportType);
            var modelNames = new HashSet<string>(Query("SELECT * FROM SMS_ConfigurationItem WHERE IsLatest = 1")
                .Where(ci => (ci.PropertyList["LocalizedDisplayName"] ?? "").IndexOf(policyName, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(ci => ci.PropertyList["ModelName"]));
            var result = new List<DeviceComplianceInformation>();
            // When no collection is named, no devices are returned.
            foreach (string deviceId in GetCollectionMembers(collectionName) ?? new HashSet<string>())
            {
                // Status rows of other items are ignored. Among the rest, the row with the latest
                // ComplianceStartTime wins.
                IResultObject state = Query(string.Format("SELECT * FROM SMS_CI_CurrentComplianceStatus WHERE ResourceID = {0}", deviceId))
                    .Where(s => modelNames.Contains(s["ModelName"].StringValue))
                    .OrderByDescending(s => s["ComplianceStartTime"].DateTimeValue).FirstOrDefault();
                // A device with no such row still appears, with ComplianceStatus null. Status is
                // true only when ComplianceState is 1.
                result.Add(new DeviceComplianceInformation
                {
                    DeviceInfo = DescribeDevice(deviceId),
                    ComplianceStatus = state == null ? null : new DeviceComplianceStatus
                    {
                        Status = state["ComplianceState"].IntegerValue == 1,
                        CI_ModelName = state["ModelName"].StringValue,
                        ComplianceStartTime = state["ComplianceStartTime"].DateTimeValue,
                    },
                });
            }
            return result;
        }

        #endregion compliance

        private static DeviceInformation DescribeDevice(string deviceId)
        {
            // Each field is the first value found for the device in one inventory class, or ""
            // when absent. This means one query per field and seven per device.
            return new DeviceInformation
            {
                DeviceId = deviceId,
                DeviceName = FirstValue("SMS_G_System_COMPUTER_SYSTEM", "Name", deviceId),
                Model = FirstValue("SMS_G_System_COMPUTER_SYSTEM", "Model", deviceId),
                Processor = FirstValue("SMS_G_System_PROCESSOR", "Name", deviceId),
                SerialNumber = FirstValue("SMS_G_System_PC_BIOS", "SerialNumber", deviceId),
                OSName = FirstValue("SMS_G_System_OPERATING_SYSTEM", "Caption", deviceId),
                OSVersion = FirstValue("SMS_G_System_OPERATING_SYSTEM", "Version", deviceId),
                PhysicalMemorySize = FirstValue("SMS_G_System_X86_PC_MEMORY", "TotalPhysicalMemory", deviceId),
            };
        }

        private static string FirstValue(string className, string propertyName, string deviceId)
        {
            // Scans the device's rows in order and returns the first non-null value of the
            // property. No rows or no value give "".
            return Query(string.Format("SELECT * FROM {0} WHERE ResourceID = {1}", className, deviceId))
                .Select(r => r.PropertyList.TryGetValue(propertyName, out string value) ? value : null)
                .FirstOrDefault(v => v != null) ?? "";
        }

        private static List<IResultObject> Query(string wql)
        {
            var rows = new List<IResultObject>();
            // Without Initialise, each query is logged and answered with no rows, so callers see
            // empty results rather than an exception.
            if (connectionManager == null)
            {
                LogService.GetInstance().Error("Reports: no connection to the site for " + wql);
                return rows;
            }
            IResultObject result = connectionManager.QueryProcessor.ExecuteQuery(wql);
            if (result != null)
            {
                // The result is enumerated and its rows copied into a list, so callers can run
                // LINQ over them.
                foreach (IResultObject row in result)
                {
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static string Escape(string value)
        {
            // Backslashes are doubled first, and then each quote is prefixed with one backslash.
            // In the reverse order, the backslash added before a quote would itself be doubled.
            // For example, it's becomes it\'s and a\b becomes a\\b.
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
