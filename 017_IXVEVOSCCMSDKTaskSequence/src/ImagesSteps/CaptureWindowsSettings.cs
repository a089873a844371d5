/*
 * Builds one capture-Windows-settings step as a WMI embedded object of class
 * SMS_TaskSequence_CaptureWindowsSettingsAction. The object is created in the constructor and
 * stored in action. The three boolean properties read and write same-named WMI properties through
 * BooleanValue, and GetStep returns the instance.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    class CaptureWindowsSettings : Action
    {
        /// <summary>
        /// Each flag is independent, so setting one leaves the others as the new instance holds
        /// them.
        /// </summary>
        public bool MigrateComputerName
        {
            get { return action["MigrateComputerName"].BooleanValue; }
            set { action["MigrateComputerName"].BooleanValue = value; }
        }

        public bool MigrateRegistrationInfo
        {
            get { return action["MigrateRegistrationInfo"].BooleanValue; }
            set { action["MigrateRegistrationInfo"].BooleanValue = value; }
        }

        public bool MigrateTimeZone
        {
            get { return action["MigrateTimeZone"].BooleanValue; }
            set { action["MigrateTimeZone"].BooleanValue = value; }
        }

        public CaptureWindowsSettings(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_CaptureWindowsSettingsAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_CaptureWindowsSettingsAction");

                Serilog.Log.Information("\"SMS_TaskSequence_CaptureWindowsSettingsAction\" Embedded Object Instance created.");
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
