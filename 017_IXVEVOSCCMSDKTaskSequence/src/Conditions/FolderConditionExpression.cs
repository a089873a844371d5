/*
 * Wraps an embedded SMS_TaskSequence_FolderConditionExpression object. Its path and date-time
 * comparison are read and written directly on the object's fields, and GetExpression hands out
 * that same object.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;

namespace IXVEVO.SCCM.SDK.TaskSequence.Conditions
{
    public class FolderConditionExpression
    {
        readonly IResultObject action;

        public DateTime DateTime { get => action["DateTime"].DateTimeValue; set => action["DateTime"].DateTimeValue = value; }
        public string DateTimeOperator { get => action["DateTimeOperator"].StringValue; set => action["DateTimeOperator"].StringValue = value; }

        public string Path { get => action["Path"].StringValue; set => action["Path"].StringValue = value; }


        public FolderConditionExpression(WqlConnectionManager connection)
        {
            // A null connection is skipped without logging, leaving action null, so GetExpression
            // then returns null.
            if (connection != null)
            {
                action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_FolderConditionExpression");
            }
        }
        public IResultObject GetExpression()
        {
            return action;
        }
    }
}
