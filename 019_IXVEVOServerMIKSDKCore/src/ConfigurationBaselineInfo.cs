using System.Collections.Generic;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Class to represent a full blown Configuration Baseline information
    /// </summary>
    public class ConfigurationBaselineInfo
    {
        public BaselineConfigurationItem configurationBaseline;         // Configuration Baseline object created
        public List<ConfigurationItemInfo> configurationItemInfoList;   // List of CIs to be associated within the baseline

        public ConfigurationBaselineInfo(BaselineConfigurationItem configurationBaseline, List<ConfigurationItemInfo> configurationItemInfoList)
        {
            this.configurationBaseline = configurationBaseline;
            this.configurationItemInfoList = configurationItemInfoList;
        }
    }
}
