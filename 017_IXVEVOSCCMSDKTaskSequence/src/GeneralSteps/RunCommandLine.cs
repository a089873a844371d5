/*
 * Creates an SMS_TaskSequence_RunCommandLineAction embedded object and exposes eight of its
 * values. These are the command line, a WOW64 redirection switch, a package ID, run-as-user
 * settings with user name and password, success codes and a working directory. Every property
 * reads or writes the object directly by key, and GetStep returns that same object as the step.
 */
using System;
using Serilog;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    public class RunCommandLine : Action
    {
        #region Properties

        public string CommandLine
        {
            get => action["CommandLine"].StringValue;
            set => action["CommandLine"].StringValue = value;
        }

        public bool DisableWow64Redirection
        {
            get => action["DisableWow64Redirection"].BooleanValue;
            set => action["DisableWow64Redirection"].BooleanValue = value;
        }

        public string PackageID
        {
            get => action["PackageID"].StringValue;
            set => action["PackageID"].StringValue = value;
        }

        /// <summary>
        /// RunAsUser, UserName and UserPassword are separate keys, so setting the name and password
        /// does not set RunAsUser.
        /// </summary>
        public bool RunAsUser
        {
            get => action["RunAsUser"].BooleanValue;
            set => action["RunAsUser"].BooleanValue = value;
        }

        /// <summary>
        /// SuccessCodes is a single string rather than a list; this class stores it as given
        /// without parsing.
        /// </summary>
        public string SuccessCodes
        {
            get => action["SuccessCodes"].StringValue;
            set => action["SuccessCodes"].StringValue = value;
        }

        public string UserName
        {
            get => action["UserName"].StringValue;
            set => action["UserName"].StringValue = value;
        }

        public string UserPassword
        {
            get => action["UserPassword"].StringValue;
            set => action["UserPassword"].StringValue = value;
        }

        public string WorkingDirectory
        {
            get => action["WorkingDirectory"].StringValue;
            set => action["WorkingDirectory"].StringValue = value;
        }

        #endregion Properties

        public RunCommandLine(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Log.Information("Creating \"SMS_TaskSequence_RunCommandLineAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunCommandLineAction");
                Log.Information("\"SMS_TaskSequence_RunCommandLineAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // The exception is logged and rethrown with throw;, so its original stack trace is
                // kept.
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
