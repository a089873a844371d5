/*
 * Builds an SMS_TaskSequence_ConnectNetworkFolderAction embedded object and exposes its
 * DriveLetter, Password, Path and Username values as string properties that read and write the
 * object directly. GetStep returns the object, so the network path and credentials set through the
 * properties are what the returned step holds.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    internal class ConnectNetworkFolder : Action
    {
        #region Properties

        public string DriveLetter
        {
            get => action["DriveLetter"].StringValue;
            set => action["DriveLetter"].StringValue = value;
        }

        public string Password
        {
            get => action["Password"].StringValue;
            set => action["Password"].StringValue = value;
        }

        /// <summary>
        /// This Path has no file system logic; it only stores the string under the Path key, so the
        /// text is passed on exactly as written.
        /// </summary>
        public string Path
        {
            get => action["Path"].StringValue;
            set => action["Path"].StringValue = value;
        }

        public string Username
        {
            get => action["Username"].StringValue;
            set => action["Username"].StringValue = value;
        }

        #endregion Properties

        public ConnectNetworkFolder(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_ConnectNetworkFolderAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ConnectNetworkFolderAction");
                Serilog.Log.Information("\"SMS_TaskSequence_ConnectNetworkFolderAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // The error text is logged and the exception is rethrown unchanged.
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
