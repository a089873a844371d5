/*
 * Builds one capture-system-image step as a WMI embedded object of class
 * SMS_TaskSequence_CaptureSystemImageAction. The constructor passes the connection to the Action
 * base, creates the instance and stores it in action. The six string properties read and write
 * same-named WMI properties on it, and GetStep returns that instance.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    class CaptureSystemImage : Action
    {
        /// <summary>
        /// CaptureDestination, CaptureUsername and CapturePassword are independent properties, and
        /// nothing here requires them to be set together.
        /// </summary>
        public string CaptureDestination
        {
            get { return action["CaptureDestination"].StringValue; }
            set { action["CaptureDestination"].StringValue = value; }
        }

        /// <summary>
        /// Stored as an ordinary string property of the embedded object, and the getter returns the
        /// same text that was set.
        /// </summary>
        public string CapturePassword
        {
            get { return action["CapturePassword"].StringValue; }
            set { action["CapturePassword"].StringValue = value; }
        }

        public string CaptureUsername
        {
            get { return action["CaptureUsername"].StringValue; }
            set { action["CaptureUsername"].StringValue = value; }
        }

        public string ImageCreator
        {
            get { return action["ImageCreator"].StringValue; }
            set { action["ImageCreator"].StringValue = value; }
        }

        public string ImageDescription
        {
            get { return action["ImageDescription"].StringValue; }
            set { action["ImageDescription"].StringValue = value; }
        }

        public string ImageVersion
        {
            get { return action["ImageVersion"].StringValue; }
            set { action["ImageVersion"].StringValue = value; }
        }

        public CaptureSystemImage(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_CaptureSystemImageAction\" Embedded Object Instance.");

                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_CaptureSystemImageAction");

                Serilog.Log.Information("\"SMS_TaskSequence_CaptureSystemImageAction\" Embedded Object Instance created.");
            }
            catch (System.Exception ex)
            {
                // Logged then rethrown, so construction fails with the original exception.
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
