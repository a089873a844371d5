/*
 * Builds a new task sequence package instance and saves it together with a task sequence through
 * the SetSequence method of SMS_TaskSequencePackage. Either constructor creates the unsaved
 * package instance on the given connection and keeps the connection; Name, Description and
 * Category then set fields on that instance. CreatePackage should run after those fields are
 * filled in, because it passes the instance to the method call as it stands.
 */
using Microsoft.ConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Serilog;
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.SCCM.SDK.TaskSequence
{
    public class Package
    {
        private IResultObject package { get; set; }
        /// <summary>
        /// Held as the base type so both constructors can store their argument; CreatePackage calls
        /// ExecuteMethod on it.
        /// </summary>
        ConnectionManagerBase connection;

        [Required]
        public string Name
        {
            get
            {
                return package["Name"].StringValue;
            }
            set
            {
                package["Name"].StringValue = value;
            }
        }

        public string Description
        {
            get
            {
                return package["Description"].StringValue;
            }
            set
            {
                package["Description"].StringValue = value;
            }
        }

        public string Category
        {
            get
            {
                return package["Category"].StringValue;
            }
            set
            {
                package["Category"].StringValue = value;
            }
        }

        /// <summary>
        /// Does the same work as the ConnectionManagerBase overload below; creation errors are
        /// logged and rethrown.
        /// </summary>
        public Package(WqlConnectionManager connection)
        {

            try
            {
                this.connection = connection;
                Log.Information("Creating instance of \"SMS_TaskSequencePackage\".");
                package = connection.CreateInstance("SMS_TaskSequencePackage");
                Log.Information("Instance of \"SMS_TaskSequencePackage\" created.");
            }
            catch (Exception ex)
            {
                Log.Information("Instance of \"SMS_TaskSequencePackage\" could not be created.");
                Log.Error(ex.ToString());
                throw;
            }

        }

        public Package(ConnectionManagerBase connection)
        {

            try
            {
                this.connection = connection;
                Log.Information("Creating instance of \"SMS_TaskSequencePackage\".");
                package = connection.CreateInstance("SMS_TaskSequencePackage");
                Log.Information("Instance of \"SMS_TaskSequencePackage\" created.");
            }
            catch (Exception ex)
            {
                Log.Information("Instance of \"SMS_TaskSequencePackage\" could not be created.");
                Log.Error(ex.ToString());
                throw;
            }

        }


        /// <summary>
        /// On success returns the local package instance and sets result to the method's output; on
        /// any exception it logs, sets result to null and returns null instead of throwing, so
        /// callers must check for null.
        /// </summary>
        public IResultObject CreatePackage(IResultObject taskSequence, out IResultObject result)
        {
            try
            {

                // SetSequence receives the task sequence object and the package instance as named
                // parameters.
                Dictionary<string, object> methodParams = new Dictionary<string, object>
                {
                    { "TaskSequence", taskSequence },
                    { "TaskSequencePackage", package }
                };

                Log.Information("Creating Task Sequence Package.");
                result = connection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", methodParams);
                Log.Information("Task Sequence Package created.");


                // The object returned is the same local instance that was passed as
                // TaskSequencePackage.
                return package;
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
            result = null;
            return null;
        }

    }
}
