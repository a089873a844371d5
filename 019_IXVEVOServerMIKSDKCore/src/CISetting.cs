using System.Linq;
using DataType = Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Abstract class to define CISetting
    /// </summary>
    public abstract class CISetting<T> where T : CISetting<T>
    {
        public T GetCISetting { get { return (T)this; } }
        public string settingName = null;                   // Setting name corresponding to either WQL/Script setting
        public CISettingType settingType = CISettingType.SCRIPT;
        public DataType dataType = null;

    }

    /// <summary>
    /// Class to represent WQL setting
    /// </summary>
    public class WQLCISetting : CISetting<WQLCISetting>
    {
        public string providerNamespace;                    // Provider namespace (or) More Options > WQL root namespace from the Configuration Settings 
        public string providerClassName;                    // Class name 
        public string providerProperty;                     // Property name

        public WQLCISetting(string name, CISettingType settingType, DataType dataType, string providerNamespace, string providerClassName, string providerProperty)
        {
            this.settingName = name;
            this.settingType = settingType;
            this.dataType = dataType;
            this.providerNamespace = providerNamespace;
            this.providerClassName = providerClassName;
            this.providerProperty = providerProperty;
        }
    }

    /// <summary>
    /// Class to represent Script setting
    /// </summary>
    public class ScriptCISetting : CISetting<ScriptCISetting>
    {
        public string discoveryScriptContents;              // Discovery script contents
        public string remediationScriptContents;            // Remediation script contents

        public ScriptCISetting(string settingName, CISettingType settingType, DataType dataType, string discoveryScriptContents, string remediationScriptContents)
        {
            this.settingName = settingName;
            this.settingType = settingType;
            this.dataType = dataType;
            this.discoveryScriptContents = discoveryScriptContents;
            this.remediationScriptContents = remediationScriptContents;
        }
    }
}
