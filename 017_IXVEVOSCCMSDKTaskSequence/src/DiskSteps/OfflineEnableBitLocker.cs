/*
 * Wraps an SMS_TaskSequence_OfflineEnableBitLockerAction embedded object created in the
 * constructor through the inherited connection. Its five properties read and write the object's
 * DestinationDisk, DestinationLogicalDrive, DestinationPartition, DestinationVariable and
 * SkipWhenTPMInvalid values directly by key: two as integers, two as strings and one as a boolean.
 * GetStep returns the same object for use as a step.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.DiskSteps
{
    internal class OfflineEnableBitLocker : Action
    {
        #region Properties

        /// <summary>
        /// The disk and partition numbers are stored as whatever int is set, with no range check in
        /// this class, so a value such as -1 is passed through unchanged.
        /// </summary>
        public int DestinationDisk
        {
            get => action["DestinationDisk"].IntegerValue;

            set => action["DestinationDisk"].IntegerValue = value;
        }

        public string DestinationLogicalDrive
        {
            get => action["DestinationLogicalDrive"].StringValue;

            set => action["DestinationLogicalDrive"].StringValue = value;
        }

        public int DestinationPartition
        {
            get => action["DestinationPartition"].IntegerValue;

            set => action["DestinationPartition"].IntegerValue = value;
        }

        public string DestinationVariable
        {
            get => action["DestinationVariable"].StringValue;

            set => action["DestinationVariable"].StringValue = value;
        }

        public bool SkipWhenTPMInvalid
        {
            get => action["SkipWhenTPMInvalid"].BooleanValue;

            set => action["SkipWhenTPMInvalid"].BooleanValue = value;
        }

        #endregion Properties

        public OfflineEnableBitLocker(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_OfflineEnableBitLockerAction\" Embedded Object Instance.");
                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_OfflineEnableBitLockerAction");
                Serilog.Log.Information("\"SMS_TaskSequence_OfflineEnableBitLockerAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Logs the exception and rethrows it unchanged.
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
