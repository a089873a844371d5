/*
 * Wraps an embedded SMS_TaskSequence_PartitionSettings object for one disk partition: size with
 * its units, type, file system, format mode, boot flag and volume labelling, each read and written
 * directly on the object's fields. The constructor creates the object from the connection and logs
 * before and after the call. Any exception is logged with its message and rethrown. GetStep
 * returns the object typed as plain object.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Serilog;
using System;

namespace IXVEVO.SCCM.SDK.TaskSequence.DiskSteps
{
    // <summary>
    // Class implementation to create SMS_TaskSequence_PartitionSettings
    // </summary>
    internal class PartitionSettings
    {
        private IResultObject setting;
        private WqlConnectionManager connection;

        public bool AssignVolumeLetter { get => setting["AssignVolumeLetter"].BooleanValue; set => setting["AssignVolumeLetter"].BooleanValue = value; }
        public bool Bootable { get => setting["Bootable"].BooleanValue; set => setting["Bootable"].BooleanValue = value; }
        public string FileSystem { get => setting["FileSystem"].StringValue; set => setting["FileSystem"].StringValue = value; }
        public string QuickFormat { get => setting["QuickFormat"].StringValue; set => setting["QuickFormat"].StringValue = value; }
        public int Size { get => setting["Size"].IntegerValue; set => setting["Size"].IntegerValue = value; }
        public string SizeUnits { get => setting["SizeUnits"].StringValue; set => setting["SizeUnits"].StringValue = value; }
        public string Type { get => setting["Type"].StringValue; set => setting["Type"].StringValue = value; }
        public string VolumeLetterVariable { get => setting["VolumeLetterVariable"].StringValue; set => setting["VolumeLetterVariable"].StringValue = value; }
        public string VolumeName { get => setting["VolumeName"].StringValue; set => setting["VolumeName"].StringValue = value; }

        public PartitionSettings(WqlConnectionManager connection)
        {
            // Unlike the condition wrappers, this constructor does not check for a null
            // connection. The call then throws inside the try, and the exception is logged and
            // rethrown to the caller.
            try
            {
                Log.Information("Creating \"SMS_TaskSequence_PartitionSettings\" Embedded Object Instance.");
                setting = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PartitionSettings");
                Log.Information("\"SMS_TaskSequence_PartitionSettings\" Embedded Object Instance created.");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                // A bare throw keeps the original stack trace while still passing the failure up
                // after logging.
                throw;
            }
        }
        /// <summary>
        /// Returns the embedded object typed as object, so callers must cast it to IResultObject
        /// before using it as one.
        /// </summary>
        public object GetStep()
        {
            return setting;
        }



    }
}
