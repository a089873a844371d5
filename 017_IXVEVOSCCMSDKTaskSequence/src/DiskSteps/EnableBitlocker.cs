/*
 * Creates an SMS_TaskSequence_EnableBitLockerAction embedded object and exposes six of its values
 * as typed properties. Each property is a direct read or write on that object by string key, with
 * no local copy. GetStep returns the object itself, so the caller receives whatever Mode, PIN,
 * drive, wait and recovery settings have been written through the properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Serilog;

namespace IXVEVO.SCCM.SDK.TaskSequence.DiskSteps
{
    internal class EnableBitlocker : Action
    {
        #region Properties

        public string Mode
        {
            get => action["Mode"].StringValue;
            set => action["Mode"].StringValue = value;
        }

        public string PIN
        {
            get => action["PIN"].StringValue;
            set => action["PIN"].StringValue = value;
        }

        public string StartupKeyDrive
        {
            get => action["StartupKeyDrive"].StringValue;
            set => action["StartupKeyDrive"].StringValue = value;
        }

        public string TargetDrive
        {
            get => action["TargetDrive"].StringValue;
            set => action["TargetDrive"].StringValue = value;
        }

        public bool WaitForEncryption
        {
            get => action["WaitForEncryption"].BooleanValue;
            set => action["WaitForEncryption"].BooleanValue = value;
        }

        public string CreateRecoveryPassword
        {
            get => action["CreateRecoveryPassword"].StringValue;
            set => action["CreateRecoveryPassword"].StringValue = value;
        }

        #endregion Properties

        /// <summary>
        /// The parameter is named Connection, like the inherited member, so the body writes
        /// this.Connection to reach the member rather than the parameter.
        /// </summary>
        public EnableBitlocker(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Log.Information("Creating \"SMS_TaskSequence_EnableBitLockerAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_EnableBitLockerAction");
                Log.Information("\"SMS_TaskSequence_EnableBitLockerAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // The failure is logged with the exception text and rethrown, so the caller never
                // gets an instance without an embedded object.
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
