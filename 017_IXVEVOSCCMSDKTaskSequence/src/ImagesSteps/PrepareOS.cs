/*
 * Builds one prepare-OS step as a WMI embedded object of class SMS_TaskSequence_PrepareOSAction,
 * created in the constructor and kept in action. BuildStorageDriverList and KeepActivation read
 * and write same-named boolean WMI properties through BooleanValue. GetStep returns the instance.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    class PrepareOS : Action
    {
        public bool BuildStorageDriverList
        {
            get { return action["BuildStorageDriverList"].BooleanValue; }
            set { action["BuildStorageDriverList"].BooleanValue = value; }
        }

        public bool KeepActivation
        {
            get { return action["KeepActivation"].BooleanValue; }
            set { action["KeepActivation"].BooleanValue = value; }
        }

        public PrepareOS(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_PrepareOSAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PrepareOSAction");

                Serilog.Log.Information("\"SMS_TaskSequence_PrepareOSAction\" Embedded Object Instance created.");
            }
            catch (System.Exception ex)
            {
                // Logged then rethrown, so a failed creation reaches the caller with the original
                // exception.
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
