/*
 * Creates an SMS_TaskSequence_ApplyDriverPackageAction embedded object and offers its fields as
 * properties: five BootCritical strings, the driver package ID and two booleans. Each accessor
 * goes straight to the object by key, so there is no state beyond the object itself, and GetStep
 * returns that object. The class is public, unlike most of the step classes here, so it can be
 * built from outside the assembly.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.DriversSteps
{
    public class ApplyDriverPackage : Action
    {
        #region Properties

        public string BootCriticalContentUniqueID
        {
            get => action["BootCriticalContentUniqueID"].StringValue;

            set => action["BootCriticalContentUniqueID"].StringValue = value;
        }

        public string BootCriticalDriverID
        {
            get => action["BootCriticalDriverID"].StringValue;
            set => action["BootCriticalDriverID"].StringValue = value;
        }

        public string BootCriticalHardwareComponent
        {
            get => action["BootCriticalHardwareComponent"].StringValue;
            set => action["BootCriticalHardwareComponent"].StringValue = value;
        }

        public string BootCriticalID
        {
            get => action["BootCriticalID"].StringValue;
            set => action["BootCriticalID"].StringValue = value;
        }

        public string BootCriticalINFFile
        {
            get => action["BootCriticalINFFile"].StringValue;
            set => action["BootCriticalINFFile"].StringValue = value;
        }

        /// <summary>
        /// Required comes from System.ComponentModel.DataAnnotations and only marks the property.
        /// Nothing in this class checks it, so a step can still be returned with no package ID set.
        /// </summary>
        [Required]
        public string DriverPackageID
        {
            get => action["DriverPackageID"].StringValue;
            set => action["DriverPackageID"].StringValue = value;
        }

        public bool Recurse
        {
            get => action["Recurse"].BooleanValue;
            set => action["Recurse"].BooleanValue = value;
        }

        public bool UnsignedDriver
        {
            get => action["UnsignedDriver"].BooleanValue;
            set => action["UnsignedDriver"].BooleanValue = value;
        }

        #endregion Properties

        public ApplyDriverPackage(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_ApplyDriverPackageAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ApplyDriverPackageAction");
                Serilog.Log.Information("\"SMS_TaskSequence_ApplyDriverPackageAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // The failure notice goes out at Information level, then the exception at Error
                // level, before the rethrow.
                Serilog.Log.Information("\"SMS_TaskSequence_ApplyDriverPackageAction\" Embedded Object Instance could not be created.");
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
