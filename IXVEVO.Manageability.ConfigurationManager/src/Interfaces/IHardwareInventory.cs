using System.Collections.Generic;
using IXVEVO.Manageability.ConfigurationManager.Entities;

namespace IXVEVO.Manageability.ConfigurationManager.Interfaces
{
    /// <summary>
    /// Reads the hardware inventory that the site's clients report.
    /// </summary>
    public interface IHardwareInventory
    {
        /// <summary>Runs a WQL query that may join several classes; each row maps property name to value.</summary>
        List<Dictionary<string, string>> GetJoinedResults(string query);

        /// <summary>Runs a WQL query; each row maps property name to value.</summary>
        List<Dictionary<string, string>> GetDeviceSummary(string query);

        /// <summary>Gets system, BIOS and operating system details for one device ID or a list of quoted IDs ('1','2').</summary>
        List<Device> GetDeviceDetail(string deviceIds);

        /// <summary>Gets the resource ID of the device with the given name, or null.</summary>
        string GetDeviceId(string deviceName);
    }
}
