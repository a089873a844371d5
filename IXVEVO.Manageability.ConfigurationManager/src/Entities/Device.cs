/*
 * Holds one device's inventory values as strings; HardwareInventory.GetDeviceDetail fills it from
 * a joined WQL row, taking DeviceId from the resource ID and SystemId from the baseboard product.
 */
namespace IXVEVO.Manageability.ConfigurationManager.Entities
{
    /// <summary>
    /// A device as the site's hardware inventory describes it.
    /// </summary>
    public class Device
    {
        public string DeviceId { get; set; }

        public string Name { get; set; }

        public string Model { get; set; }

        public string Manufacturer { get; set; }

        public string SystemType { get; set; }

        public string SystemId { get; set; }

        public string SerialNumber { get; set; }

        public string BiosVersion { get; set; }

        public string BuildNumber { get; set; }

        public string Caption { get; set; }

        public string OsDescription { get; set; }

        public string OsArchitecture { get; set; }
    }
}
