/*
 * Builds an SMS_TaskSequence_DisableBitLockerAction embedded object through the connection and
 * exposes its TargetDrive value as a string property. GetStep returns the same instance, so a
 * TargetDrive set before or after the call shows on that one reference.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.DiskSteps
{
    internal class DisableBitlocker : Action
    {
        #region Properties

        public string TargetDrive
        {
            get => action["TargetDrive"].StringValue;
            set => action["TargetDrive"].StringValue = value;
        }

        #endregion Properties

        public DisableBitlocker(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_DisableBitLockerAction\" Embedded Object Instance.");
                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_DisableBitLockerAction");
                Serilog.Log.Information("\"SMS_TaskSequence_DisableBitLockerAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Only the exception text is logged here; throw; rethrows it with its stack trace
                // intact.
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
