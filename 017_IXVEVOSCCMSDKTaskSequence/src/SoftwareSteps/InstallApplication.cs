/*
 * Builds one install-application step as a WMI embedded object of class
 * SMS_TaskSequence_InstallApplicationAction, created in the constructor and kept in action. The
 * properties read and write same-named WMI properties, and GetStep returns the instance.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.SoftwareSteps
{
    class InstallApplication : Action
    {
        /// <summary>
        /// AppInfo is an object array and NumApps is a separate integer; this class doesn't derive
        /// one from the other.
        /// </summary>
        public object[] AppInfo
        {
            get { return action["AppInfo"].ObjectArrayValue; }
            set { action["AppInfo"].ObjectArrayValue = value; }
        }

        public string ApplicationName
        {
            get { return action["ApplicationName"].StringValue; }
            set { action["ApplicationName"].StringValue = value; }
        }

        public string BaseVariableName
        {
            get { return action["BaseVariableName"].StringValue; }
            set { action["BaseVariableName"].StringValue = value; }
        }

        public int NumApps
        {
            get { return action["NumApps"].IntegerValue; }
            set { action["NumApps"].IntegerValue = value; }
        }

        /// <summary>
        /// Exchanged as text through StringValue, so a count is set as a string, e.g. "2".
        /// </summary>
        public string RetryCount
        {
            get { return action["RetryCount"].StringValue; }
            set { action["RetryCount"].StringValue = value; }
        }

        /// <summary>
        /// The parameter shadows the inherited Connection member, hence this.Connection in the
        /// body.
        /// </summary>
        public InstallApplication(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_InstallApplicationAction\" Embedded Object Instance.");

                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallApplicationAction");

                Serilog.Log.Information("\"SMS_TaskSequence_InstallApplicationAction\" Embedded Object Instance created.");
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
