/*
 * Holds an SMS_TaskSequence_UpgradeOperatingSystemAction embedded object and maps nine properties
 * onto its values by key. They cover driver and install packages, the install path and edition
 * index, dynamic update and preserve settings, a product key, message handling and setup timeout.
 * The constructor is protected, so an instance comes only from a derived class calling it; that
 * call creates the object, and GetStep returns it.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    internal class UpgradeOperatingSystem : Action
    {
        #region Properties

        /// <summary>
        /// The Id suffix here and on InstallPackageId maps to keys ending in ID; the key string is
        /// what the object uses.
        /// </summary>
        public string DriverPackageId
        {
            get => action["DriverPackageID"].StringValue;
            set => action["DriverPackageID"].StringValue = value;
        }

        public string DynamicUpdateSettings
        {
            get => action["DynamicUpdateSettings"].StringValue;
            set => action["DynamicUpdateSettings"].StringValue = value;
        }

        public bool IgnoreMessages
        {
            get => action["IgnoreMessages"].BooleanValue;
            set => action["IgnoreMessages"].BooleanValue = value;
        }

        /// <summary>
        /// An int passed through as set. This class does not check it against the image, so 0 or a
        /// negative index is stored unchanged.
        /// </summary>
        public int InstallEditionIndex
        {
            get => action["InstallEditionIndex"].IntegerValue;
            set => action["InstallEditionIndex"].IntegerValue = value;
        }

        public string InstallPackageId
        {
            get => action["InstallPackageID"].StringValue;
            set => action["InstallPackageID"].StringValue = value;
        }

        public string InstallPath
        {
            get => action["InstallPath"].StringValue;
            set => action["InstallPath"].StringValue = value;
        }

        public string OsProductKey
        {
            get => action["OsProductKey"].StringValue;
            set => action["OsProductKey"].StringValue = value;
        }

        public string PreserveSettings
        {
            get => action["PreserveSettings"].StringValue;
            set => action["PreserveSettings"].StringValue = value;
        }

        /// <summary>
        /// Stored as the int given, with no unit or limit applied in this class.
        /// </summary>
        public int SetupTimeout
        {
            get => action["SetupTimeout"].IntegerValue;
            set => action["SetupTimeout"].IntegerValue = value;
        }

        #endregion Properties

        protected UpgradeOperatingSystem(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_UpgradeOperatingSystemAction\" Embedded Object Instance.");
                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_UpgradeOperatingSystemAction");
                Serilog.Log.Information("\"SMS_TaskSequence_UpgradeOperatingSystemAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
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
