/*
 * Wraps an SMS_TaskSequence_RebootAction embedded object with properties for its Message,
 * MessageTimeout and Target values, each reading or writing the object by key. The constructor
 * creates the object through the inherited connection, and GetStep returns it. The class is
 * public, so callers outside the assembly can build this step.
 */
using System;
using Serilog;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    public class Reboot : Action
    {
        #region Properties

        public string Message
        {
            get => action["Message"].StringValue;
            set => action["Message"].StringValue = value;
        }

        /// <summary>
        /// An int passed straight to the object; no unit or limit is applied here.
        /// </summary>
        public int MessageTimeout
        {
            get => action["MessageTimeout"].IntegerValue;
            set => action["MessageTimeout"].IntegerValue = value;
        }

        public string Target
        {
            get => action["Target"].StringValue;
            set => action["Target"].StringValue = value;
        }

        #endregion Properties

        public Reboot(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Log.Information("Creating \"SMS_TaskSequence_RebootAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RebootAction");
                Log.Information("\"SMS_TaskSequence_RebootAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
                throw;
            }
        }

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
