/*
 * Holds an SMS_TaskSequence_PartitionDiskAction embedded object and maps six C# properties onto
 * its values by name. The constructor must succeed before any property is used, because every
 * accessor indexes into the action object it creates. GetStep returns that object, carrying the
 * disk index, flags, disk type, partition style and partition array that were set.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.DiskSteps
{
    internal class PartitionDiskAction : Action
    {
        #region Properties

        public int DiskIndex
        {
            get => action["DiskIndex"].IntegerValue;
            set => action["DiskIndex"].IntegerValue = value;
        }

        public bool DiskpartBiosCompatibilityMode
        {
            get => action["DiskpartBiosCompatibilityMode"].BooleanValue;
            set => action["DiskpartBiosCompatibilityMode"].BooleanValue = value;
        }

        public string DiskType
        {
            get => action["DiskType"].StringValue;
            set => action["DiskType"].StringValue = value;
        }

        public bool GPTBootDisk
        {
            get => action["GPTBootDisk"].BooleanValue;
            set => action["GPTBootDisk"].BooleanValue = value;
        }

        /// <summary>
        /// The partition list is passed as a raw object array through ObjectArrayValue. This class
        /// does not check what the elements are, so their shape is up to the caller.
        /// </summary>
        public object[] Partitions
        {
            get => action["Partitions"].ObjectArrayValue;
            set => action["Partitions"].ObjectArrayValue = value;
        }

        public PartitionDiskAction(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_PartitionDiskAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PartitionDiskAction");
                Serilog.Log.Information("\"SMS_TaskSequence_PartitionDiskAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Declared after the constructor but works like the other properties, reading and writing
        /// PartitionStyle on the same object.
        /// </summary>
        public string PartitionStyle
        {
            get => action["PartitionStyle"].StringValue;
            set => action["PartitionStyle"].StringValue = value;
        }

        #endregion Properties

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
