/*
 * Holds a setting name and value as strings and returns each as a newly encoded UTF-16
 * little-endian byte array. ToString gives only the name.
 */
using System.Text;

namespace IXVEVO.Server.MIK.SDKCore
{
    class BCUSetting
    {
        string settingName;
        string settingValue;
        /// <summary>
        /// A null name or value makes the matching getter throw.
        /// </summary>
        public byte[] SettingName { get { return Encoding.Unicode.GetBytes(settingName); } }
        public byte[] SettingValue { get { return Encoding.Unicode.GetBytes(settingValue); } }
        public BCUSetting(string SettingName, string SettingValue)
        {
            settingName = SettingName;
            settingValue = SettingValue;
        }
         
        public override string ToString()
        {
            return settingName;
        }
    }
}
