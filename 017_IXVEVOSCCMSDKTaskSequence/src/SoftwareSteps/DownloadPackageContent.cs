/*
 * Builds one download-package-content step as a WMI embedded object of class
 * SMS_TaskSequence_DownloadPackageContentAction. The constructor creates the instance and stores
 * it in action. The properties read and write same-named WMI properties, including an object array
 * for PackageInfo. GetStep returns the instance for use in a step list.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.SoftwareSteps
{
    public class DownloadPackageContent : Action
    {
        public bool ContinueDownloadOnError
        {
            get { return action["ContinueDownloadOnError"].BooleanValue; }
            set { action["ContinueDownloadOnError"].BooleanValue = value; }
        }

        public string DestinationCustomPath
        {
            get { return action["DestinationCustomPath"].StringValue; }
            set { action["DestinationCustomPath"].StringValue = value; }
        }

        public string DestinationLocationType
        {
            get { return action["DestinationLocationType"].StringValue; }
            set { action["DestinationLocationType"].StringValue = value; }
        }

        public string DestinationVariable
        {
            get { return action["DestinationVariable"].StringValue; }
            set { action["DestinationVariable"].StringValue = value; }
        }

        public string DownloadPackages
        {
            get { return action["DownloadPackages"].StringValue; }
            set { action["DownloadPackages"].StringValue = value; }
        }

        /// <summary>
        /// NumPackages and PackageInfo are set separately, and nothing here keeps the count in step
        /// with the array length.
        /// </summary>
        public int NumPackages
        {
            get { return action["NumPackages"].IntegerValue; }
            set { action["NumPackages"].IntegerValue = value; }
        }

        public object[] PackageInfo
        {
            get { return action["PackageInfo"].ObjectArrayValue; }
            set { action["PackageInfo"].ObjectArrayValue = value; }
        }

        /// <summary>
        /// The parameter is named Connection, the same as the inherited member, so the body reaches
        /// the member as this.Connection.
        /// </summary>
        public DownloadPackageContent(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_DownloadPackageContentAction\" Embedded Object Instance.");

                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_DownloadPackageContentAction");

                Serilog.Log.Information("\"SMS_TaskSequence_DownloadPackageContentAction\" Embedded Object Instance created.");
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
