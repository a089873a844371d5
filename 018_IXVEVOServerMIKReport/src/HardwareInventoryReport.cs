/*
 * Builds a hardware inventory of devices whose system enclosure manufacturer is one of two listed
 * values by running WQL queries against the SMS site WMI namespace through Get-WmiObject in a
 * PowerShell runspace. Generate calls UpdateCMInventoryDataFromQuery, which turns each row of a
 * listing query into a DeviceInformation, re-reads the same devices by ResourceID, and then runs
 * three more queries per device for clock speed, enclosure and BIOS fields. The cancel event given
 * to Generate is kept in a field and checked between devices. Failures are reported in message
 * boxes and return false; on success the result is stored in ResultObject for the view named by
 * ReportUIControlType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Management.Infrastructure;
using System.Linq;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Collections.Concurrent;
namespace IXVEVO.Server.MIK.Report
{
    public partial class HardwareInventoryReport : IMIKReport
    {
        /// <summary>
        /// Cancel event handed to Generate, kept here so the per-device loop in
        /// UpdateCMInventoryDataFromQuery can poll it with WaitOne(0) without blocking.
        /// </summary>
        ManualResetEvent powerShellRunSpaceClosedFlag;
        const string reportName = "Hardware Inventory";
        const string parentFrameDescription = "<b>This report will show BIOS and drivers from local Task Sequence packages.</b>";
        public static readonly string DefaultReportKey = string.Empty;
        public static readonly string _biosVersionReqKey = "HP_BiosVersionRequirement";
        public static readonly string _driverReqPropertyKey = "HP_DriverVersionRequirement";
        public static readonly string _wmicReqPropertyKey = "HP_WmiVersionRequirement";
        /// <summary>
        /// Read from settings when the report object is created; it is split on ';' to build the
        /// column map and, when non-empty, inserted into the SELECT list of the extended listing
        /// query.
        /// </summary>
        string additionalHardwareInventoryProperties = Helpers.GetSettings("AdditionalHardwareInventoryProperties");

        /// <summary>
        /// Backing store for HardwareInventoryPropertyColumns; stays null until the getter first
        /// runs.
        /// </summary>
        public Dictionary<string, bool> _hardwareInventoryPropertyColumns = null;
        public Dictionary<string, bool> HardwareInventoryPropertyColumns
        {
            // Built lazily once: each distinct ';'-separated entry of the setting becomes a column
            // marked visible, so "A;B;A" yields two keys, A and B, both true.
            get
            {
                if (_hardwareInventoryPropertyColumns == null)
                {
                    _hardwareInventoryPropertyColumns = new Dictionary<string, bool>();
                    string[] additionalProps = additionalHardwareInventoryProperties.Split(';');
                    foreach (string prop in additionalProps)
                    {
                        if (!_hardwareInventoryPropertyColumns.ContainsKey(prop))
                            _hardwareInventoryPropertyColumns.Add(prop, true);
                    }
                }
                return _hardwareInventoryPropertyColumns;
            }
        }

        public string Name
        {
            get { return reportName; }
        }
        public string Description
        {
            get { return parentFrameDescription; }
        }

        public IMIKReportResult ResultObject { get; set; }
        public IMIKReportOptions Options { get; set; }

        /// <summary>
        /// Type of the WPF control that displays this report's result.
        /// </summary>
        public Type ReportUIControlType
        {
            get
            {
                return typeof(HardwareInventoryResultView);
            }
        }

        /// <summary>
        /// Returns true only when the queries succeed, return at least one device and leave no
        /// error message; on cancellation it returns false without showing anything. The error out
        /// parameter is left empty on every path.
        /// </summary>
        public bool Generate(ManualResetEvent cancelFlag, out string error)
        {
            error = "";
            try
            {
                powerShellRunSpaceClosedFlag = cancelFlag;

                HardwareInventoryReportResult hardwareReport = new HardwareInventoryReportResult();
                // Fills hardwareReport in place; errorMessage holds whatever the last query it ran
                // left there.
                bool ConfigMgrQuerySuccess = UpdateCMInventoryDataFromQuery(out string errorMessage, hardwareReport);
                // Checked after the query work so a cancellation made during it discards the
                // partial result.
                if (cancelFlag != null && cancelFlag.WaitOne(0))
                    return false;
                // Column visibility comes from the settings-based map, not from the returned rows.
                hardwareReport.AdditionalColumnVisibilityMap = HardwareInventoryPropertyColumns;
                // An empty list counts as failure only when the query method succeeded; a failed
                // query falls through to the error-message check below.
                if (ConfigMgrQuerySuccess && hardwareReport.DeviceInfoList.Count == 0)
                {
                    Logger.LogService.GetInstance().Error("The query returned no data");
                    MessageBox.Show("Failed to generate report. The query returned no data.");
                    return false;
                }

                // A non-empty message fails the report even if the query method returned true,
                // since the per-device queries also write to it.
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    Logger.LogService.GetInstance().Info("Failed to generate report : " + errorMessage);
                    MessageBox.Show("Failed to generate report : " + errorMessage);
                    return false;
                }

                // When the result carries per-device timestamps, they are shown in one message,
                // one "device : time" line per key, before the result is accepted.
                if (hardwareReport.ZTILogFilesLastUpdated != null && hardwareReport.ZTILogFilesLastUpdated.Keys.Count > 0)
                {
                    string lastUpdatedString = $"Last Updated at: \r\n";
                    foreach (string deviceKey in hardwareReport.ZTILogFilesLastUpdated.Keys)
                    {
                        lastUpdatedString += $"{deviceKey} : {hardwareReport.ZTILogFilesLastUpdated[deviceKey]} \r\n"; 
                    }
                    MessageBox.Show(lastUpdatedString);
                }

                // Only a successful run replaces ResultObject; every failure path leaves the
                // previous result in place.
                ResultObject = hardwareReport;
                return true;
            }
            catch (ManagementException ex)
            {
                // WMI and PowerShell invocation errors are shown without logging; any other
                // exception is logged as well as shown.
                MessageBox.Show(ex.Message);
                return false;

            }
            catch (CmdletInvocationException ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogService.GetInstance().Error(ex);
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns false when a listing query reports an error or the cancel event is set;
        /// per-device query errors do not change the return value but stay in ErrorMessage if the
        /// last call set one. Enrichment stops at the first listed device missing from idDeviceMap.
        /// </summary>
        private bool UpdateCMInventoryDataFromQuery(out string ErrorMessage, HardwareInventoryReportResult hardwareReport)
        {
            ErrorMessage = "";
            // The list is replaced, so devices from any earlier call are dropped.
            hardwareReport.DeviceInfoList = new List<DeviceInformation>();
            // Default listing: distinct system rows for devices that have both an enclosure and a
            // computer system product record, filtered by manufacturer and ordered by name.
            string queryString = @" select distinct SMS_R_SYSTEM.ResourceID, SMS_R_SYSTEM.ResourceType, SMS_R_SYSTEM.Name, SMS_R_SYSTEM.SMSUniqueIdentifier, SMS_R_SYSTEM.ResourceDomainORWorkgroup, SMS_R_SYSTEM.Client
                            from  SMS_R_System  inner join SMS_G_System_SYstemEnclosure on SMS_G_System_SystemEnclosure.ResourceID = SMS_R_System.ResourceID 
                            inner join SMS_G_System_COMPUTER_SYSTEM_PRODUCT on SMS_G_System_COMPUTER_SYSTEM_PRODUCT.ResourceID= SMS_R_System.ResourceID
                            where SMS_G_System_SYSTEMENCLOSURE.Manufacturer in ('Hewlett-Packard', 'IXVEVO')
                            order by SMS_R_SYSTEM.Name";
            // With extra properties configured, the listing selects those columns and left-joins
            // the latest hardware inventory, logical disks, operating system, BIOS and processor;
            // without DISTINCT, a device with two logical disks can come back as two rows.
            if (!String.IsNullOrEmpty(additionalHardwareInventoryProperties))
            {
                queryString = $@" Select {additionalHardwareInventoryProperties}
                            from  SMS_R_System
             inner join SMS_G_System_COMPUTER_SYSTEM_PRODUCT on SMS_G_System_COMPUTER_SYSTEM_PRODUCT.ResourceID= SMS_R_System.ResourceID
             inner join SMS_G_System_SYSTEMENCLOSURE on SMS_G_System_SystemEnclosure.ResourceID = SMS_R_System.ResourceID
             left join SMS_P_HardwareInventory on SMS_P_HardwareInventory.InvDate =(select max(invdate) from sms_p_hardwareinventory where resourceID = SMS_R_System.resourceID)
             left join SMS_G_System_LogicalDisk on SMS_G_System_LogicalDisk.resourceID = SMS_R_System.resourceID
             left join SMS_G_System_OPERATING_SYSTEM on SMS_G_System_OPERATING_SYSTEM.ResourceID = SMS_R_System.ResourceID
             left join SMS_G_System_BIOS on SMS_G_System_BIOS.ResourceID = SMS_R_System.ResourceID
             left join SMS_G_System_PROCESSOR on SMS_G_System_PROCESSOR.ResourceID = SMS_R_System.ResourceID
            where SMS_G_System_SYSTEMENCLOSURE.Manufacturer in ('Hewlett-Packard', 'IXVEVO')
            ORDER BY SMS_G_System_SYSTEMENCLOSURE.Manufacturer DESC";
            }
            List<string> deviceIdsToSearch = new List<string>();
            // One runspace serves every query in this call and is disposed when the method
            // returns, early returns included.
            using (var powerShellRunSpace = RunspaceFactory.CreateRunspace())
            {
                powerShellRunSpace.Open();

                string resultHeader;
                // The query text is wrapped in double quotes inside the PowerShell command, and
                // the namespace is root/sms/site_ followed by the site code.
                List<PSObject> results = Helpers.ExecuteCommandWithPowerShellSDK("Get-WmiObject -Query \"" + queryString + "\" -Namespace root/sms/site_" + Helpers.GetSiteCode(), out ErrorMessage, powerShellRunSpace, out resultHeader);
                if (!String.IsNullOrEmpty(ErrorMessage))
                    return false;
                Dictionary<string, DeviceInformation> idDeviceMap = new Dictionary<string, DeviceInformation>();


               
                // Each row becomes its own DeviceInformation in DeviceInfoList, but idDeviceMap
                // keeps only the first object per ResourceID, so the enrichment below reaches only
                // that one.
                foreach(PSObject resultItem in results)
                {
                    DeviceInformation deviceInformation = new DeviceInformation();
                    Dictionary<string, HardwareInventoryPropertyValue> additionalProperties = new Dictionary<string, HardwareInventoryPropertyValue>();
                    foreach (PSPropertyInfo prop in resultItem.Properties)
                    {
                        // Null values are skipped, so a row's AdditionalProperties holds only its
                        // non-null columns, in the order the row lists them.
                        if (prop.Value != null)
                        {
                            // Property names are compared lower-cased with trailing spaces
                            // trimmed.
                            if (prop.Name.ToLower().TrimEnd() == "resourceid")
                            {
                                // DeviceName takes the ResourceID value; the system name column
                                // goes to NetBiosName.
                                deviceIdsToSearch.Add(prop.Value.ToString());
                                deviceInformation.ResourceID = prop.Value.ToString();
                                deviceInformation.DeviceName = prop.Value.ToString();
                                if (!idDeviceMap.ContainsKey(prop.Value.ToString()))
                                    idDeviceMap.Add(prop.Value.ToString(), deviceInformation);
                            }
                            else
                            {
                                switch (prop.Name.ToLower().TrimEnd())
                                {
                                    case "name":
                                        deviceInformation.NetBiosName = prop.Value.ToString();
                                        break;
                                    case "smsuniqueidentifier":
                                        deviceInformation.SmsUniqueIdentifier = prop.Value.ToString();
                                        break;
                                    case "resourcedomainorworkgroup":
                                        deviceInformation.ResourceDomainOrWorkgroup = prop.Value.ToString();
                                        break;
                                    case "client":
                                        // A value that does not parse as an integer leaves Client
                                        // at 0.
                                        Int32.TryParse(prop.Value.ToString(), out int IsClient);
                                        deviceInformation.Client = IsClient;
                                        break;
                                    default:
                                        // Any other column is kept under its original name, the
                                        // first value winning if a name repeats; IsVisible is set
                                        // true regardless of the column map.
                                        HardwareInventoryPropertyValue hardwareInventoryPropertyValue = new HardwareInventoryPropertyValue();
                                        hardwareInventoryPropertyValue.Value = prop.Value.ToString();
                                        hardwareInventoryPropertyValue.IsVisible = true;
                                        if (!additionalProperties.ContainsKey(prop.Name))
                                            additionalProperties.Add(prop.Name, hardwareInventoryPropertyValue);
                                        break;
                                }
                            }
                        }
                    }
                    deviceInformation.AdditionalProperties = additionalProperties;
                    hardwareReport.DeviceInfoList.Add(deviceInformation);
                }
                Logger.LogService.GetInstance().Info("Obtained device names");
                // Re-reads the listed devices in one query; IDs 101 and 102 give "ResourceId in
                // ('101', '102')".
                string query1 = string.Format("SELECT SMS_R_SYSTEM.ResourceID, SMS_R_SYSTEM.ResourceType, SMS_R_SYSTEM.Name, SMS_R_SYSTEM.SMSUniqueIdentifier, SMS_R_SYSTEM.ResourceDomainORWorkgroup, SMS_R_SYSTEM.Client FROM SMS_R_System WHERE ResourceId in ('{0}');", string.Join("', '", deviceIdsToSearch));

                // Per-device queries: the ResourceID and a ';' are appended at each call.
                string query2 = "select CLOCKSPEED  from  sms_g_system_PROCESSOR where resourceid = ";
                string query3 = "select  Manufacturer,Product,SKUNumber, Name, Description from  sms_g_system_systemenclosure where resourceid = ";
                string query4 = "select   BIOSVersion, SMBIOSBIOSVersion, ReleaseDate from  sms_g_system_BIOS where resourceid = ";
                List<PSObject> tasks1 = Helpers.ExecuteCommandWithPowerShellSDK("Get-WmiObject -Query \"" + query1 + "\" -Namespace root/sms/site_" + Helpers.GetSiteCode(), out ErrorMessage, powerShellRunSpace, out resultHeader);
                if (!String.IsNullOrEmpty(ErrorMessage))
                    return false;

                foreach (PSObject obj in tasks1)
                {
                    // Cancellation is polled once per device, before its three queries.
                    if (powerShellRunSpaceClosedFlag != null && powerShellRunSpaceClosedFlag.WaitOne(0))
                        return false;
                    Logger.LogService.GetInstance().Info("Obtaining specific device information for " + obj.Properties["Name"].Value.ToString());
                    string resourceID = obj.Properties["ResourceID"].Value.ToString();
                    DeviceInformation deviceInfo;
                    // A ResourceID absent from the map ends the loop for all remaining devices,
                    // not just this one.
                    if (idDeviceMap.ContainsKey(resourceID))
                        deviceInfo = idDeviceMap[resourceID];
                    else
                        break;
                    PSObject result;
                    if (deviceInfo == null)
                        break;
                    List<PSObject> task2 = Helpers.ExecuteCommandWithPowerShellSDK("Get-WmiObject -Query \"" + query2 + resourceID + ";\" -Namespace root/sms/site_" + Helpers.GetSiteCode(), out ErrorMessage, powerShellRunSpace, out resultHeader);
                    result = task2.FirstOrDefault();
                    // A device with no processor row skips its enclosure and BIOS queries as well,
                    // leaving those fields unset.
                    if (result == null)
                        continue;
                    foreach (PSPropertyInfo prop in result.Properties)
                    {
                        // Unlike the listing rows, property names here are matched exactly, case
                        // included.
                        if (prop.Value != null)
                            if (prop.Name == "ClockSpeed")
                            {
                                deviceInfo.ClockSpeed = prop.Value.ToString();
                                break;
                            }
                    }
                    List<PSObject> task3 = Helpers.ExecuteCommandWithPowerShellSDK("Get-WmiObject -Query \"" + query3 + resourceID + ";\" -Namespace root/sms/site_" + Helpers.GetSiteCode(), out ErrorMessage, powerShellRunSpace, out resultHeader);
                    result = task3.FirstOrDefault();
                    // Without an enclosure row the BIOS query is skipped.
                    if (result == null)
                        continue;
                    foreach (PSPropertyInfo prop in result.Properties)
                    {
                        if (prop.Value != null)
                            switch (prop.Name)
                            {
                                case "Manufacturer":
                                    deviceInfo.Manufacturer = prop.Value.ToString();
                                    break;
                                case "Product":
                                    deviceInfo.Product = prop.Value.ToString();
                                    break;
                                case "SKUNumber":
                                    deviceInfo.SKUNumber = prop.Value.ToString();
                                    break;
                                case "Name":
                                    deviceInfo.Name = prop.Value.ToString();
                                    break;
                                case "Description":
                                    deviceInfo.Description = prop.Value.ToString();
                                    break;
                            }
                    }
                    List<PSObject> task4 = Helpers.ExecuteCommandWithPowerShellSDK("Get-WmiObject -Query \"" + query4 + resourceID + ";\" -Namespace root/sms/site_" + Helpers.GetSiteCode(), out ErrorMessage, powerShellRunSpace, out resultHeader);
                    result = task4.FirstOrDefault();
                    if (result == null)
                        continue;
                    foreach (PSPropertyInfo prop in result.Properties)
                    {
                        if (prop.Value != null)
                            switch (prop.Name)
                            {
                                case "BIOSVersion":
                                    deviceInfo.ReleaseVersion = prop.Value.ToString();
                                    break;
                                case "SMBIOSBIOSVersion":
                                    deviceInfo.FamVer = prop.Value.ToString();
                                    break;
                                case "ReleaseDate":
                                    // The helper's DateTime is formatted day/month/two-digit year,
                                    // so 15 March 2021 becomes 15/03/21; '/' is the current
                                    // culture's date separator, so some cultures print dots
                                    // instead.
                                    DateTime RawDate = Helpers.ConvertDateTimeToUTCFormat(prop.Value.ToString());
                                    deviceInfo.ReleaseDate = String.Format("{0:dd/MM/yy}", RawDate);
                                    break;
                            }
                    }
                }
                Logger.LogService.GetInstance().Info("Additional information on devices determined");
            }
            // Reached even when per-device queries failed; ErrorMessage then holds what the last
            // of them set.
            return true;
        }
    }

    /// <summary>
    /// Returns the result to display
    /// </summary>
    public class HardwareInventoryReportResult : IMIKReportResult
    {
        /// <summary>
        /// Cell lookup for a device and column name: a null device gives null, "Name" maps to
        /// NetBiosName rather than the enclosure Name field, "SmsUniqueIdentifier" to its field,
        /// and every other name goes to DeviceInformation's own indexer. Names are compared
        /// case-sensitively.
        /// </summary>
        public object this[DeviceInformation data, string columnName]
        {
            get
            {
                if (data == null)
                {
                    return null;
                }

                if (columnName.Equals("Name"))
                {
                    return data.NetBiosName;
                }
                else if (columnName.Equals("SmsUniqueIdentifier"))
                {
                    return data.SmsUniqueIdentifier;
                }

                return data[columnName];
            }
        }
        /// <summary>
        /// Filled by the report's query method, one entry per listing row.
        /// </summary>
        public List<DeviceInformation> DeviceInfoList { get; set; }
        /// <summary>
        /// Column name to visibility, copied from the report's settings-based map.
        /// </summary>
        public Dictionary<string, bool> AdditionalColumnVisibilityMap { get; set; }
        /// <summary>
        /// Device key to last-update text; Generate lists these in a message when present.
        /// </summary>
        public Dictionary<string, string> ZTILogFilesLastUpdated { get; set; }
        public Dictionary<string, string> ADRSettings { get; set; }
        public Dictionary<string, string> VisibilitySettings { get; set; }

    }
}
