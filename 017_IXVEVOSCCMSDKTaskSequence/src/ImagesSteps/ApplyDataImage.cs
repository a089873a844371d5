/*
 * Builds one apply-data-image step as a WMI embedded object of class
 * SMS_TaskSequence_ApplyDataImageAction. The constructor passes the connection to the Action base,
 * creates the instance through Connection and stores it in action. Each property reads or writes
 * the same-named WMI property on that instance. GetStep returns that same instance, so values set
 * on this wrapper before or after the call show on it.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    class ApplyDataImage : Action
    {
        public int DestinationDisk
        {
            get { return action["DestinationDisk"].IntegerValue; }
            set { action["DestinationDisk"].IntegerValue = value; }
        }

        public string DestinationLogicalDrive
        {
            get { return action["DestinationLogicalDrive"].StringValue; }
            set { action["DestinationLogicalDrive"].StringValue = value; }
        }

        public int DestinationPartition
        {
            get { return action["DestinationPartition"].IntegerValue; }
            set { action["DestinationPartition"].IntegerValue = value; }
        }

        public string DestinationVariable
        {
            get { return action["DestinationVariable"].StringValue; }
            set { action["DestinationVariable"].StringValue = value; }
        }

        public int ImageIndex
        {
            get { return action["ImageIndex"].IntegerValue; }
            set { action["ImageIndex"].IntegerValue = value; }
        }

        public string ImagePackageId
        {
            // The WMI key is spelled ImagePackageID, not ImagePackageId, and must keep that
            // spelling to match the WMI class property.
            get { return action["ImagePackageID"].StringValue; }
            set { action["ImagePackageID"].StringValue = value; }
        }

        public bool WipeDestinationPartition
        {
            get { return action["WipeDestinationPartition"].BooleanValue; }
            set { action["WipeDestinationPartition"].BooleanValue = value; }
        }

        public ApplyDataImage(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_ApplyDataImageAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyDataImageAction");

                Serilog.Log.Information("\"SMS_TaskSequence_ApplyDataImageAction\" Embedded Object Instance created.");
            }
            catch (System.Exception ex)
            {
                // Logs the full exception and rethrows it, so the constructor fails rather than
                // returning a step that has no object.
                Serilog.Log.Error(ex.ToString());
                throw;
            }
        }

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
