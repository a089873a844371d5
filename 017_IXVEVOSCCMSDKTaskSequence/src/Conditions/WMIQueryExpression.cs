/*
 * Wraps an embedded SMS_TaskSequence_WMIConditionExpression object holding a query and a namespace
 * as string fields, read and written directly on the object that GetExpression returns.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.Conditions
{
    public class WMIQueryExpression
    {
        /// <summary>
        /// Protected, so derived classes share the same embedded object.
        /// </summary>
        protected readonly IResultObject action;

        public string Query { get => action["Query"].StringValue; set => action["Query"].StringValue = value; }
        public string Namespace { get => action["Namespace"].StringValue; set => action["Namespace"].StringValue = value; }

        public WMIQueryExpression(WqlConnectionManager connection)
        {
            // A null connection is skipped silently and action stays null.
            if (connection != null)
            {
                action = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_WMIConditionExpression");
            }
        }
        public IResultObject GetExpression()
        {
            return action;
        }
    }

}
