/*
 * Wraps an embedded SMS_TaskSequence_RegistryConditionExpression object. Its five registry
 * comparison settings are string fields read and written directly on that object, and
 * GetExpression returns the same instance so it can be attached to a condition.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.Conditions
{
    public class RegistryExpression
    {
        readonly IResultObject action;

        public string Data { get => action["Data"].StringValue; set => action["Data"].StringValue = value; }
        public string KeyPath { get => action["KeyPath"].StringValue; set => action["KeyPath"].StringValue = value; }
        public string Operator { get => action["Operator"].StringValue; set => action["Operator"].StringValue = value; }
        public string Type { get => action["Type"].StringValue; set => action["Type"].StringValue = value; }
        public string Value { get => action["Value"].StringValue; set => action["Value"].StringValue = value; }


        public RegistryExpression(WqlConnectionManager connection)
        {
            // With a null connection action stays null and nothing is logged, unlike the variable
            // and operator wrappers, which log the null.
            if (connection != null)
            {
                action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RegistryConditionExpression");
            }
        }
        public IResultObject GetExpression()
        {
            return action;
        }
    }
}
