/*
 * Wraps an SMS_TaskSequence_AutoApplyAction embedded object, which the constructor creates through
 * the inherited connection, and exposes its BestMatch, CategoryList and UnsignedDriver values.
 * Every property reads or writes the object directly, and GetStep returns it, so changes made
 * after GetStep still show on the returned reference.
 */
using System;
using Serilog;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.DriversSteps
{
    internal class AutoApplyDriverPackage : Action
    {
        #region Properties

        public bool BestMatch
        {
            get => action["BestMatch"].BooleanValue;
            set => action["BestMatch"].BooleanValue = value;
        }

        /// <summary>
        /// The category list is read or assigned as a whole array through StringArrayValue.
        /// </summary>
        public string[] CategoryList
        {
            get => action["CategoryList"].StringArrayValue;
            set => action["CategoryList"].StringArrayValue = value;
        }

        public bool UnsignedDriver
        {
            get => action["UnsignedDriver"].BooleanValue;
            set => action["UnsignedDriver"].BooleanValue = value;
        }

        #endregion Properties

        public AutoApplyDriverPackage(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Log.Information("Creating \"SMS_TaskSequence_AutoApplyAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_AutoApplyAction");
                Log.Information("\"SMS_TaskSequence_AutoApplyAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Both the failure notice and the exception text are written at Error level here
                // before the rethrow.
                Log.Error("\"SMS_TaskSequence_AutoApplyAction\" Embedded Object Instance could not be created.");
                Log.Error(e.ToString());
                throw;
            }
        }

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
