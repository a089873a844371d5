/*
 * Builds one install-package step as a WMI embedded object of class
 * SMS_TaskSequence_InstallSoftwareAction. That is one of the class names
 * TaskSequenceEditor.IsStepPresent checks when deciding whether a same-named new step replaces an
 * existing one. The constructor creates the instance, the three string properties read and write
 * same-named WMI properties, and GetStep returns it.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.SoftwareSteps
{
    public class InstallPackage : Action
    {
        public string BaseVariableName
        {
            get { return action["BaseVariableName"].StringValue; }
            set { action["BaseVariableName"].StringValue = value; }
        }

        public string PackageID
        {
            get { return action["PackageID"].StringValue; }
            set { action["PackageID"].StringValue = value; }
        }

        public string ProgramName
        {
            get { return action["ProgramName"].StringValue; }
            set { action["ProgramName"].StringValue = value; }
        }

        public InstallPackage(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_InstallSoftwareAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");

                Serilog.Log.Information("\"SMS_TaskSequence_InstallSoftwareAction\" Embedded Object Instance created.");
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
