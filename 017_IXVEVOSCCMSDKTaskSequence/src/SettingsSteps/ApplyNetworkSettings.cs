/*
 * Builds one apply-network-settings step as a WMI embedded object of class
 * SMS_TaskSequence_ApplyNetworkSettingsAction. The constructor creates the instance and stores it
 * in action. The properties, declared after the constructor, all read and write same-named WMI
 * properties on that instance, and GetStep returns it.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.SettingsSteps
{
    public class ApplyNetworkSettings : Action
    {
        public ApplyNetworkSettings(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_ApplyNetworkSettingsAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyNetworkSettingsAction");

                Serilog.Log.Information("\"SMS_TaskSequence_ApplyNetworkSettingsAction\" Embedded Object Instance created.");
            }
            catch (System.Exception ex)
            {
                // Logged then rethrown, so construction fails with the original exception.
                Serilog.Log.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Passed through as a raw integer; this class defines no named values for the join type.
        /// </summary>
        public int NetworkJoinType
        {
            get { return action["NetworkJoinType"].IntegerValue; }
            set { action["NetworkJoinType"].IntegerValue = value; }
        }

        public string WorkgroupName
        {
            get { return action["WorkgroupName"].StringValue; }
            set { action["WorkgroupName"].StringValue = value; }
        }

        public bool EnableTCPIPFiltering
        {
            get { return action["EnableTCPIPFiltering"].BooleanValue; }
            set { action["EnableTCPIPFiltering"].BooleanValue = value; }
        }

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
