/*
 * Represents a task sequence group step, whose Steps array holds other step objects. The
 * constructor asks the connection for an embedded SMS_TaskSequence_Group instance and stores it as
 * the inherited action object, so every base property acts on this group; creation failures are
 * logged and rethrown.
 */
using Microsoft.ConfigurationManagement;
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Serilog;

namespace IXVEVO.SCCM.SDK.TaskSequence
{
    public class NewGroup : Action
    {
        public List<IResultObject> Steps
        {
            get
            {
                return action.GetArrayItems("Steps");
            }
            // The setter replaces the whole embedded Steps array with the list given.
            set
            {
                action.SetArrayItems("Steps", value);
            }
        }

        public NewGroup(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Log.Information("Creating \"SMS_TaskSequence_Group\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_Group");
                Log.Information("\"SMS_TaskSequence_Group\" Embedded Object Instance created.");
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                throw;
            }
        }

        public override IResultObject GetStep()
        {
            return action;
        }
    }
}
