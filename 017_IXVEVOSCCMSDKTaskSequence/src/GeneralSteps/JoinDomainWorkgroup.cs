/*
 * Creates an SMS_TaskSequence_JoinDomainWorkgroupAction embedded object and maps its DomainName,
 * DomainOUName, credential, SkipReboot, Type and WorkgroupName values onto seven properties. Each
 * accessor reads or writes the object by key, with Type as the only integer, and GetStep returns
 * the object carrying those values. Domain and workgroup fields are independent here: setting one
 * does not clear the other.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.SCCM.SDK.TaskSequence.GeneralSteps
{
    internal class JoinDomainWorkgroup : Action
    {
        #region Properties

        public string DomainName
        {
            get => action["DomainName"].StringValue;

            set => action["DomainName"].StringValue = value;
        }

        public string DomainOUName
        {
            get => action["DomainOUName"].StringValue;

            set => action["DomainOUName"].StringValue = value;
        }

        public string DomainPassword
        {
            get => action["DomainPassword"].StringValue;

            set => action["DomainPassword"].StringValue = value;
        }

        public string DomainUsername
        {
            get => action["DomainUsername"].StringValue;

            set => action["DomainUsername"].StringValue = value;
        }

        public string SkipReboot
        {
            get => action["SkipReboot"].StringValue;

            set => action["SkipReboot"].StringValue = value;
        }

        /// <summary>
        /// Type is an int stored as given. This class does not link it to which of DomainName or
        /// WorkgroupName is set, so the caller keeps them consistent.
        /// </summary>
        public int Type
        {
            get => action["Type"].IntegerValue;

            set => action["Type"].IntegerValue = value;
        }

        public string WorkgroupName
        {
            get => action["WorkgroupName"].StringValue;

            set => action["WorkgroupName"].StringValue = value;
        }

        #endregion Properties

        public JoinDomainWorkgroup(WqlConnectionManager Connection) : base(Connection)
        {
            try
            {
                Serilog.Log.Information("Creating \"SMS_TaskSequence_JoinDomainWorkgroupAction\" Embedded Object Instance.");
                action = this.Connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_JoinDomainWorkgroupAction");
                Serilog.Log.Information("\"SMS_TaskSequence_JoinDomainWorkgroupAction\" Embedded Object Instance created.");
            }
            catch (Exception e)
            {
                // Only the exception text is logged before rethrowing.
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
