/*
 * Creates an SMS_TaskSequence_SetDynamicVariablesAction embedded object and exposes only its Rules
 * array, read and written as a whole through ObjectArrayValue. GetStep returns the same object, so
 * the rules set here are the ones the step carries.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    internal class SetDynamicVariables : Action
    {
        #region Properties

        /// <summary>
        /// The elements are plain objects and are not checked by this class, so their shape is the
        /// caller's concern.
        /// </summary>
        public object[] Rules
        {
            get => action["Rules"].ObjectArrayValue;
            set => action["Rules"].ObjectArrayValue = value;
        }

        #endregion Properties

        public SetDynamicVariables(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_SetDynamicVariablesAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetDynamicVariablesAction");
                Serilog.Log.Information("\"SMS_TaskSequence_SetDynamicVariablesAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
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
