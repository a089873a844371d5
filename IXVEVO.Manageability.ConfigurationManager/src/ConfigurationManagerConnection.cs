using IXVEVO.Manageability.ConfigurationManager.Interfaces;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Manageability.ConfigurationManager
{
    /// <summary>
    /// The site connection that the console hands to a view.
    /// </summary>
    public class ConfigurationManagerConnection : IConfigurationManager
    {
        public ConfigurationManagerConnection(ConnectionManagerBase connectionManager)
        {
            ConnectionManager = connectionManager;
        }

        public ConnectionManagerBase ConnectionManager { get; }
    }
}
