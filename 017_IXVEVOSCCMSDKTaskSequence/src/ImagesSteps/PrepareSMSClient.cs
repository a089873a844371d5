/*
 * Builds a prepare-client step as a WMI embedded object of class
 * SMS_TaskSequence_PrepareSMSClientAction; it exposes no settings, so GetStep returns the
 * constructor's instance as created.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    class PrepareSMSClient : Action
    {
        public PrepareSMSClient(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_PrepareSMSClientAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PrepareSMSClientAction");

                Serilog.Log.Information("\"SMS_TaskSequence_PrepareSMSClientAction\" Embedded Object Instance created.");
            }
            catch (System.Exception ex)
            {
                // Logged then rethrown, so construction fails with the original exception.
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
