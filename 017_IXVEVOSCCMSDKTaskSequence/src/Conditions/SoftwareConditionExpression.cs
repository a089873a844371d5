/*
 * Wraps an embedded SMS_TaskSequence_SoftwareConditionExpression object. Its product
 * identification and version comparison settings are string fields read and written straight on
 * that object, and GetExpression returns the same instance so it can be added to a condition's
 * operands.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.Conditions
{
    public class SoftwareConditionExpression
    {
        readonly IResultObject action;

        public string Operator { get => action["Operator"].StringValue; set => action["Operator"].StringValue = value; }
        public string ProductCode { get => action["ProductCode"].StringValue; set => action["ProductCode"].StringValue = value; }
        public string ProductName { get => action["ProductName"].StringValue; set => action["ProductName"].StringValue = value; }
        public string UpgradeCode { get => action["UpgradeCode"].StringValue; set => action["UpgradeCode"].StringValue = value; }
        public string Version { get => action["Version"].StringValue; set => action["Version"].StringValue = value; }

        public SoftwareConditionExpression(WqlConnectionManager connection)
        {
            // A null connection creates nothing and is not logged, leaving action null so
            // GetExpression returns null.
            if (connection != null)
            {
                action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SoftwareConditionExpression");
            }
        }
        public IResultObject GetExpression()
        {
            return action;
        }
    }
}
