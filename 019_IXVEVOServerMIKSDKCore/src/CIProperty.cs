namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Class to represent both Setting and Configuration Item compliance rule
    /// </summary>
    public class CIProperty<T> where T : CISetting<T>
    {
        public CISetting<T> ciSetting;                     // Setting - WQL/Script setting
        public CIComplianceRule ciComplianceRule;          // Setting's Compliance rule associated with Configuration item

        public CIProperty(CISetting<T> ciSetting, CIComplianceRule ciComplianceRule)
        {
            this.ciSetting = ciSetting;
            this.ciComplianceRule = ciComplianceRule;
        }
    }
}
