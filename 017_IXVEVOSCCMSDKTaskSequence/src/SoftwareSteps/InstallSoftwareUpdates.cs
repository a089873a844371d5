/*
 * Builds one install-updates step as a WMI embedded object of class
 * SMS_TaskSequence_InstallUpdateAction, created in the constructor and kept in action. RetryCount,
 * Target and UseCache read and write same-named WMI properties, and GetStep returns the instance.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.SoftwareSteps
{
    class InstallSoftwareUpdates : Action
    {
        /// <summary>
        /// Exchanged as text through StringValue, so a numeric count is set as a string.
        /// </summary>
        public string RetryCount
        {
            get { return action["RetryCount"].StringValue; }
            set { action["RetryCount"].StringValue = value; }
        }

        public string Target
        {
            get { return action["Target"].StringValue; }
            set { action["Target"].StringValue = value; }
        }

        public bool UseCache
        {
            get { return action["UseCache"].BooleanValue; }
            set { action["UseCache"].BooleanValue = value; }
        }

        /// <summary>
        /// The parameter shadows the inherited Connection member, hence this.Connection in the
        /// body.
        /// </summary>
        public InstallSoftwareUpdates(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_InstallUpdateAction\" Embedded Object Instance.");

                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallUpdateAction");

                Serilog.Log.Information("\"SMS_TaskSequence_InstallUpdateAction\" Embedded Object Instance created.");
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex.ToString());
                throw;
            }
        }

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
