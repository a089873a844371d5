using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using ExpressionOperator = Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators.ExpressionOperator;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Class to represent compliance rule associated with a Configuration Item Setting
    /// </summary>
    public class CIComplianceRule
    {
        public string complianceName;                       // Compliance name
        public ExpressionOperator expressionOperator;       // Operator to use in compliance rule - Ex: ExpressionOperator.IsEquals
        public object propertyValue;                        // Value to check as compliant

        public CIComplianceRule(string complianceName, ExpressionOperator expressionOperator, object propertyValue)
        {
            this.complianceName = complianceName;
            this.expressionOperator = expressionOperator;
            this.propertyValue = propertyValue;
        }

        // Form some callers use with a leading Type argument, which carries nothing.
        public CIComplianceRule(System.Type ownerType, string complianceName, ExpressionOperator expressionOperator, object propertyValue)
            : this(complianceName, expressionOperator, propertyValue)
        {
        }
    }
}
