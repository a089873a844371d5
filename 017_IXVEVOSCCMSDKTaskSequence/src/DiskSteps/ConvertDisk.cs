/*
 * Wraps one SMS_TaskSequence_ConvertDiskAction embedded object for a task sequence step. The
 * constructor asks the connection to create the object and stores it in the inherited action
 * field. DiskIndex reads and writes the object's DiskIndex value in place, and GetStep hands back
 * that same object, so values set beforehand travel with it.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.DiskSteps
{
    internal class ConvertDisk : Action
    {
        #region Properties

        public int DiskIndex
        {
            get => action["DiskIndex"].IntegerValue;
            set => action["DiskIndex"].IntegerValue = value;
        }

        #endregion Properties

        public ConvertDisk(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_ConvertDiskAction\" Embedded Object Instance.");
                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ConvertDiskAction");
                Serilog.Log.Information("\"SMS_TaskSequence_ConvertDiskAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // On failure the class name is logged, then the exception text, and the original
                // exception is rethrown, so the caller never receives an instance.
                Serilog.Log.Information("\"SMS_TaskSequence_ConvertDiskAction\" Embedded Object Instance could not be created.");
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
