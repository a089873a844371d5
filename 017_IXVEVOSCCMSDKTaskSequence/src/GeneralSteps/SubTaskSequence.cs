/*
 * Creates an SMS_TaskSequence_SubTasksequence embedded object through the inherited connection and
 * returns it from GetStep. It offers no property that writes into the object, so the returned
 * object holds whatever the creation call gave it.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    internal class SubTaskSequence : Action
    {
        #region Properties

        private int Timeout { get; set; }

        #endregion Properties

        public SubTaskSequence(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_SubTasksequence\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SubTasksequence");
                Serilog.Log.Information("\"SMS_TaskSequence_SubTasksequence\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Logs and rethrows the creation error.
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
