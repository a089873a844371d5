/*
 * Builds one install-deploy-tools step as a WMI embedded object of class
 * SMS_TaskSequence_InstallDeployToolsAction, created in the constructor. Its single property maps
 * to SysprepPackageID, and GetStep returns the instance.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    class InstallDeployTools : Action
    {
        public string SysprepPackageId
        {
            // The WMI key ends in ID, unlike the C# name, and must keep that spelling.
            get { return action["SysprepPackageID"].StringValue; }
            set { action["SysprepPackageID"].StringValue = value; }
        }

        public InstallDeployTools(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_InstallDeployToolsAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallDeployToolsAction");

                Serilog.Log.Information("\"SMS_TaskSequence_InstallDeployToolsAction\" Embedded Object Instance created.");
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
