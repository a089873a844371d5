/*
 * Wraps an embedded SMS_TaskSequence_VariableConditionExpression object that compares a task
 * sequence variable with a value using an operator. Each of the three is held as a string field on
 * the object itself.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Serilog;

namespace IXVEVO.SCCM.SDK.TaskSequence.Conditions
{
    public class TaskSequenceVariableExpression
    {
        protected readonly IResultObject action;

        public string Variable { get => action["Variable"].StringValue; set => action["Variable"].StringValue = value; }
        public string Value { get => action["Value"].StringValue; set => action["Value"].StringValue = value; }
        public string Operator { get => action["Operator"].StringValue; set => action["Operator"].StringValue = value; }


        public TaskSequenceVariableExpression(WqlConnectionManager connection)
        {
            // On success the constructor returns before the error log; only a null connection
            // reaches Log.Error, and then action stays null.
            if (connection != null)
            {
                action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_VariableConditionExpression");
                return;
            }
            Log.Error("Connection Object null.");
        }

        public IResultObject GetExpression()
        {
            return action;
        }
    }
}
