/*
 * Builds one apply-operating-system step as a WMI embedded object of class
 * SMS_TaskSequence_ApplyOperatingSystemAction. The constructor passes the connection to the Action
 * base, creates the instance through Connection and stores it in action. Each property reads or
 * writes the same-named WMI property. Its type follows the StringValue, IntegerValue or
 * BooleanValue accessor it uses. GetStep returns that instance for placing in a step list, so
 * later property writes still show on it.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    class ApplyOperatingSystem : Action
    {
        public string ConfigFileName
        {
            get { return action["ConfigFileName"].StringValue; }
            set { action["ConfigFileName"].StringValue = value; }
        }

        public string ConfigFilePackage
        {
            get { return action["ConfigFilePackage"].StringValue; }
            set { action["ConfigFilePackage"].StringValue = value; }
        }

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

        /// <summary>
        /// ImageIndex and InstallEditionIndex are written as given through IntegerValue, and no
        /// range check is made here.
        /// </summary>
        public int ImageIndex
        {
            get { return action["ImageIndex"].IntegerValue; }
            set { action["ImageIndex"].IntegerValue = value; }
        }

        public string ImagePackageId
        {
            get { return action["ImagePackageID"].StringValue; }
            // The key is spelled ImagePackageID to match the WMI property.
            set { action["ImagePackageID"].StringValue = value; }
        }

        public int InstallEditionIndex
        {
            get { return action["InstallEditionIndex"].IntegerValue; }
            set { action["InstallEditionIndex"].IntegerValue = value; }
        }

        public string InstallPackageId
        {
            get { return action["InstallPackageID"].StringValue; }
            // The key is spelled InstallPackageID to match the WMI property.
            set { action["InstallPackageID"].StringValue = value; }
        }

        public ApplyOperatingSystem(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_ApplyOperatingSystemAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyOperatingSystemAction");

                Serilog.Log.Information("\"SMS_TaskSequence_ApplyOperatingSystemAction\" Embedded Object Instance created.");
            }
            catch (System.Exception ex)
            {
                // Logged then rethrown, so a failed creation ends construction with the original
                // exception.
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
