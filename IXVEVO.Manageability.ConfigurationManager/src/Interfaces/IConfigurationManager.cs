using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Manageability.ConfigurationManager.Interfaces
{
    /// <summary>
    /// A connection to a Configuration Manager site.
    /// </summary>
    public interface IConfigurationManager
    {
        ConnectionManagerBase ConnectionManager { get; }
    }
}
