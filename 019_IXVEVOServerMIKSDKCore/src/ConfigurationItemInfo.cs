using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Class to represent a full blown Configuration Item information
    /// </summary>
    public class ConfigurationItemInfo
    {
        public string configurationItemName;                // Configuration Item name
        public string featureType;                          // Configuration Item type - Ex: OPERATING_SYSTEM, BIOS_SETINGS, etc.,
        public ConfigurationItem configurationItem;         // Configuration Item object created

        public ConfigurationItemInfo(string configurationItemName, string featureType, ConfigurationItem configurationItem)
        {
            this.configurationItemName = configurationItemName;
            this.featureType = featureType;
            this.configurationItem = configurationItem;
        }
    }
}
