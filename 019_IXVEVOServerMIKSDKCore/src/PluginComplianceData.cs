/*
 * Holds one property's name and value together with the discovery and remediation content that go
 * with it. All four fields are public and set by the constructor.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    public class PluginComplianceData
    {
        public string propertyName;

        /// <summary>
        /// Typed as object, so a value type is boxed when stored.
        /// </summary>
        public object propertyValue;

        public string discoveryContent;

        public string remediationContent;

        public PluginComplianceData(
            string propertyName, object propertyValue, string discoveryContent, string remediationContent)
        {
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;

            this.discoveryContent = discoveryContent;
            this.remediationContent = remediationContent;
        }
    }
}
