/*
 * Wraps an embedded task sequence step object so its common fields can be read and written as
 * typed properties. A derived class must assign the protected action object in its constructor,
 * because every property getter and setter reads or writes a named field on that object directly.
 * GetStep hands that same object back to the caller.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Serilog;
using System;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System.ComponentModel.DataAnnotations;
using Microsoft.ConfigurationManagement;

namespace IXVEVO.SCCM.SDK.TaskSequence
{
    public abstract class Action
    {
        /// <summary>
        /// Backing provider object shared by all properties; it stays null until a derived
        /// constructor assigns it.
        /// </summary>
        protected IResultObject action { get; set; }
        public WqlConnectionManager Connection { get; set; }

        [Required]
        public string Name
        {
            get
            {
                return action["Name"].StringValue;
            }
            set
            {
                action["Name"].StringValue = value;
            }
        }

        public string Description
        {
            get
            {
                return action["Description"].StringValue;
            }
            set
            {
                action["Description"].StringValue = value;
            }
        }

        /// <summary>
        /// The condition is passed through as an untyped object value with no conversion either
        /// way.
        /// </summary>
        public object Condition
        {
            get
            {
                return action["Condition"].ObjectValue;
            }
            set
            {
                action["Condition"].ObjectValue = value;
            }
        }

        public bool ContinueOnError
        {
            get
            {
                return action["ContinueOnError"].BooleanValue;
            }
            set
            {
                action["ContinueOnError"].BooleanValue = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return action["Enabled"].BooleanValue;
            }
            set
            {
                action["Enabled"].BooleanValue = value;
            }
        }

        public string SupportedEnvironment
        {
            get
            {
                return action["SupportedEnvironment"].StringValue;
            }
            set
            {
                action["SupportedEnvironment"].StringValue = value;
            }
        }

        public int Timeout
        {
            get
            {
                return action["Timeout"].IntegerValue;
            }
            set
            {
                action["Timeout"].IntegerValue = value;
            }
        }

        /// <summary>
        /// A null connection is only logged, not rejected, and is stored as given.
        /// </summary>
        protected Action(WqlConnectionManager connection)
        {
            if (connection == null)
            {
                Log.Error("WqlConnectionManager object is null.");
            }
            Connection = connection;
        }

        /// <summary>
        /// Derived types return the provider object that represents this step, for the caller to
        /// place into a sequence's step list.
        /// </summary>
        public abstract IResultObject GetStep();
    }
}
