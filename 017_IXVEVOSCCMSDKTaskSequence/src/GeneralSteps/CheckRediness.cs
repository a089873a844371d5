/*
 * Creates an SMS_TaskSequence_PrestartCheckAction embedded object and exposes its check settings
 * in pairs. Four boolean switches (CheckFreeDiskSpace, CheckMemory, CheckOSType and
 * CheckProcessorSpeed) each sit beside the value they go with (FreeDiskSpace, Memory, OSType and
 * ProcessorSpeed). All eight read and write the object by key, and GetStep returns that object.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    internal class CheckRediness : Action
    {
        #region Properties

        /// <summary>
        /// Setting a threshold does not turn its switch on. For example, FreeDiskSpace = 5000
        /// leaves CheckFreeDiskSpace as it was, because each property writes only its own key.
        /// </summary>
        public bool CheckFreeDiskSpace
        {
            get => action["CheckFreeDiskSpace"].BooleanValue;
            set => action["CheckFreeDiskSpace"].BooleanValue = value;
        }

        public bool CheckMemory
        {
            get => action["CheckMemory"].BooleanValue;
            set => action["CheckMemory"].BooleanValue = value;
        }

        public bool CheckOSType
        {
            get => action["CheckOSType"].BooleanValue;
            set => action["CheckOSType"].BooleanValue = value;
        }

        public bool CheckProcessorSpeed
        {
            get => action["CheckProcessorSpeed"].BooleanValue;
            set => action["CheckProcessorSpeed"].BooleanValue = value;
        }

        /// <summary>
        /// Stored as the int given; this class applies no unit conversion or bounds.
        /// </summary>
        public int FreeDiskSpace
        {
            get => action["FreeDiskSpace"].IntegerValue;
            set => action["FreeDiskSpace"].IntegerValue = value;
        }

        public int Memory
        {
            get => action["Memory"].IntegerValue;
            set => action["Memory"].IntegerValue = value;
        }

        public string OSType
        {
            get => action["OSType"].StringValue;
            set => action["OSType"].StringValue = value;
        }

        public int ProcessorSpeed
        {
            get => action["ProcessorSpeed"].IntegerValue;
            set => action["ProcessorSpeed"].IntegerValue = value;
        }

        #endregion Properties

        public CheckRediness(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_PrestartCheckAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PrestartCheckAction");
                Serilog.Log.Information("\"SMS_TaskSequence_PrestartCheckAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Logs and rethrows, so a failed creation reaches the caller as the original
                // exception.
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
