/*
 * Wraps an embedded SMS_TaskSequence_ConditionOperator object. Its OperatorType and Operands array
 * are read and written directly on that object, so several expressions can be grouped under one
 * operator.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Serilog;
using System.Collections.Generic;

namespace IXVEVO.SCCM.SDK.TaskSequence.Conditions
{
    public class IfConditionExpression
    {
        /// <summary>
        /// Protected, so derived classes work on the same embedded object.
        /// </summary>
        protected readonly IResultObject action;

        public List<IResultObject> Operands { get => action.GetArrayItems("Operands"); set => action.SetArrayItems("Operands", value); }
        public string OperatorType { get => action["OperatorType"].StringValue; set => action["OperatorType"].StringValue = value; }





        public IfConditionExpression(WqlConnectionManager connection)
        {
            // A null connection is logged through Serilog and the constructor returns early,
            // leaving action null.
            if (connection == null)
            {
                Log.Error("Connection object null");
                return;
            }

            action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ConditionOperator");

        }
        public IResultObject GetExpression()
        {
            return action;
        }
    }
}
