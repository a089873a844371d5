/*
 * Wraps an SMS_TaskSequence_SetupWindowsAndSMSAction embedded object created in the constructor.
 * Its client install properties and two package IDs are exposed as string properties that read and
 * write the object directly, and GetStep returns the object itself.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.ImagesSteps
{
    internal class SetupWindowsAndSMS : Action
    {
        #region Properties

        public string ClientInstallProperties
        {
            get => action["ClientInstallProperties"].StringValue;
            set => action["ClientInstallProperties"].StringValue = value;
        }

        /// <summary>
        /// The C# name differs in case from the key it uses, ClientPackageID. Only the string key
        /// matters to the object, so renaming the property leaves the mapping intact but changing
        /// the key does not.
        /// </summary>
        public string ClientpackageId
        {
            get => action["ClientPackageID"].StringValue;
            set => action["ClientPackageID"].StringValue = value;
        }

        public string ClientPreProductionPackageId
        {
            get => action["ClientPreProductionPackageID"].StringValue;
            set => action["ClientPreProductionPackageID"].StringValue = value;
        }

        #endregion Properties

        public SetupWindowsAndSMS(WqlConnectionManager connection) : base(connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_SetupWindowsAndSMSAction\" Embedded Object Instance.");
                action = Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_SetupWindowsAndSMSAction");
                Serilog.Log.Information("\"SMS_TaskSequence_SetupWindowsAndSMSAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Logs and rethrows.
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
