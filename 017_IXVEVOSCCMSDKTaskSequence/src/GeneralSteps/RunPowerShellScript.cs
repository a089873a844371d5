/*
 * Builds an SMS_TaskSequence_RunPowerShellScriptAction embedded object whose ExecutionPolicy,
 * PackageID, Parameters and ScriptName values are exposed as string properties that read and write
 * the object directly. GetStep returns the object, so the script name, its parameters and the
 * package set here travel with the step.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    internal class RunPowerShellScript : Action
    {
        #region Properties

        public string ExecutionPolicy
        {
            get => action["ExecutionPolicy"].StringValue;
            set => action["ExecutionPolicy"].StringValue = value;
        }

        public string PackageID
        {
            get => action["PackageID"].StringValue;
            set => action["PackageID"].StringValue = value;
        }

        /// <summary>
        /// Parameters is one string, stored as written with no quoting or splitting in this class.
        /// </summary>
        public string Parameters
        {
            get => action["Parameters"].StringValue;
            set => action["Parameters"].StringValue = value;
        }

        public string ScriptName
        {
            get => action["ScriptName"].StringValue;
            set => action["ScriptName"].StringValue = value;
        }

        #endregion Properties

        /// <summary>
        /// The parameter shares the name Connection with the inherited member, hence
        /// this.Connection in the body.
        /// </summary>
        public RunPowerShellScript(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_RunPowerShellScriptAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunPowerShellScriptAction");
                Serilog.Log.Information("\"SMS_TaskSequence_RunPowerShellScriptAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Logs the exception text and rethrows it.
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
