/*
 * Wraps an SMS_TaskSequence_SetVariableAction embedded object with two string properties,
 * VariableName and VariableValue, that read and write it by key. The constructor creates the
 * object through the connection, and GetStep returns it.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    internal class SetTaskSequenceVariable : Action
    {
        #region Properties

        public string VariableName
        {
            get => action["VariableName"].StringValue;
            set => action["VariableName"].StringValue = value;
        }

        /// <summary>
        /// The value is always a string, so a number must be passed as text, such as "5".
        /// </summary>
        public string VariableValue
        {
            get => action["VariableValue"].StringValue;
            set => action["VariableValue"].StringValue = value;
        }

        #endregion Properties

        public SetTaskSequenceVariable(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_SetVariableAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetVariableAction");
                Serilog.Log.Information("\"SMS_TaskSequence_SetVariableAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Logs, then rethrows.
                Serilog.Log.Error(e.ToString());
                throw;
            }
        }

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
