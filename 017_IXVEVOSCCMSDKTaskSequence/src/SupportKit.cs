/*
 * Static helpers that list, look up, delete and distribute Configuration Manager objects. Each
 * public helper builds a WMIConnection with no supplied manager and uses either its SccmConnection
 * to run queries or its Connection for direct instance access; DistributeTaskSequencePackage does
 * this only when the caller passes no connection. Values placed in WQL text pass through EscapeWql
 * first. Most helpers log failures and return an empty collection, null or a status code instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Serilog;

namespace IXVEVO.SCCM.SDK.TaskSequence
{
    public class SupportKit
    {

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
        /// not doubled again; for example a'b\c becomes a\'b\\c. Null passes through unchanged.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public static List<string> GetAllDeviceCollection()
        {
            WMIConnection wmi = new WMIConnection((ConnectionManagerBase)null);
            List<string> result = new List<string>();
            try
            {
                Log.Information("Querying for the set of all collection pools");
                string query = "select * from SMS_Collection";
                // RunQuery returns null on failure; iterating null then throws into the catch, so
                // the caller gets an empty list.
                IResultObject wmiResult = wmi.SccmConnection.RunQuery(query);
                foreach (IResultObject collection in wmiResult)
                {
                    result.Add(collection["Name"].StringValue);
                }
            }
            catch (Exception)
            {
                Log.Error("Unable to fetch the collection list");
            }
            return result;
        }

        public static Dictionary<string, string> GetAllDistributionPoint()
        {
            WMIConnection wmi = new WMIConnection((ConnectionManagerBase)null);
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                Log.Information("Querying for the set of all distribution point pools");
                string query = "select * from SMS_DistributionPointInfo";
                IResultObject wmiResult = wmi.SccmConnection.RunQuery(query);
                foreach (IResultObject collection in wmiResult)
                {
                    // Keyed by server name, so a server that appears in more than one row keeps
                    // only the NAL path of the last.
                    result[collection["ServerName"].StringValue] = collection["NALPath"].StringValue;
                }
            }
            catch (Exception)
            {
                Log.Error("Unable to fetch the collection list");
            }
            return result;
        }


        public static List<KeyValuePair<string, string>> GetAllTaskSequencePackage()
        {
            Dictionary<string, string> allTaskSequence = new Dictionary<string, string>();
            WMIConnection t_WMIConnection = new WMIConnection((ConnectionManagerBase)null);
            try
            {
                string ts_query = "SELECT * FROM SMS_TaskSequencePackage";
                IResultObject collections = t_WMIConnection.SccmConnection.RunQuery(ts_query);
                foreach (IResultObject collection in collections)
                {
                    // Maps PackageID to name; the dictionary is turned into a list of pairs on
                    // return.
                    allTaskSequence[collection["PackageID"].StringValue] = collection["Name"].StringValue;
                }
                Log.Information("Successfully fetched all the task sequences.");
            }
            catch (Exception)
            {
                Log.Error("Unable to fetch the list of task sequence.");
            }

            return allTaskSequence.ToList();
        }

        /// <summary>
        /// Returns 0 on success and 1 on a provider error; exceptions of other types are not
        /// caught.
        /// </summary>
        public static int DeleteSingleTaskSequence(string PackageID)
        {
            try
            {
                WMIConnection t_WMIConnection1 = new WMIConnection((ConnectionManagerBase)null);
                // The object path names the package by its PackageID key, quoted and escaped.
                IResultObject collections1 = t_WMIConnection1.Connection.GetInstance("SMS_TaskSequencePackage.PackageID='" + EscapeWql(PackageID) + "'");
                collections1.Delete();
            }
            catch (SmsException sE)
            {
                Log.Error(sE.Message);
                return 1;
            }
            return 0;

        }

        /// <summary>
        /// Returns the package instance, or null when GetInstance yields none or throws.
        /// </summary>
        public static IResultObject GetTaskSequenceObjectfromID(string PackageID)
        {
            WMIConnection t_WMIConnection1 = new WMIConnection((ConnectionManagerBase)null);

            try
            {
                IResultObject collections1 = t_WMIConnection1.Connection.GetInstance("SMS_TaskSequencePackage.PackageID='" + EscapeWql(PackageID) + "'");
                if (collections1 != null)
                {
                    Log.Information("Successfully fetched Task Sequence package.");
                }
                else
                {
                    Log.Information("Failed to fetch to task sequence package");
                }
                return collections1;
            }
            catch (Exception)
            {
                Log.Error("Failed to fetch to task sequence package");
                return null;

            }

        }

        public static IResultObject GetTaskSequenceObjectfromName(string tsName)
        {
            WMIConnection t_WMIConnection1 = new WMIConnection((ConnectionManagerBase)null);

            try
            {
                IResultObject collections1 = null;
                // Only the first row returned is kept and the loop stops there.
                foreach (IResultObject tsObj in t_WMIConnection1.Connection.QueryProcessor.ExecuteQuery("SELECT * FROM SMS_TaskSequencePackage WHERE Name='" + EscapeWql(tsName) + "'"))
                {
                    collections1 = tsObj;
                    break;
                }
                if (collections1 != null)
                {
                    Log.Information("Successfully fetched Task Sequence package.");
                }
                else
                {
                    Log.Information("Failed to fetch to task sequence package");
                }
                return collections1;
            }
            catch (Exception)
            {
                Log.Error("Failed to fetch to task sequence package");
                return null;

            }

        }

        /// <summary>
        /// Distributes every package referenced by the task sequence to one distribution point. The
        /// reference query runs outside any try, so its failures reach the caller. Returns true
        /// only when at least one new distribution record was saved, so a sequence whose packages
        /// are all already present returns false.
        /// </summary>
        public static bool DistributeTaskSequencePackage(ConnectionManagerBase connection, string dpName, string taskSequencePackageId)
        {
            if (connection == null)
            {
                WMIConnection wmiConfiguration = new WMIConnection((ConnectionManagerBase)null);
                connection = wmiConfiguration.Connection;

            }

            string packageRefQuery = string.Format("SELECT * FROM SMS_TaskSequencePackageReference WHERE PackageID='{0}'", EscapeWql(taskSequencePackageId));

            IResultObject resultReference = connection.QueryProcessor.ExecuteQuery(packageRefQuery);

            int distributedPkgs = 0;
            foreach (IResultObject ro in resultReference)
            {
                string refPackageID = ro["RefPackageID"].StringValue;

                try
                {
                    // A matching record with any status other than 3 counts as already
                    // distributed; dpName is matched as a substring of the server NAL path.
                    string checkdpforPackageQuery = "SELECT * FROM SMS_DistributionPoint WHERE ServerNALPath like '%" + EscapeWql(dpName) + "%' AND PackageID='" + EscapeWql(refPackageID) + "' AND Status <> 3";
                    IResultObject dpRoResult = connection.QueryProcessor.ExecuteQuery(checkdpforPackageQuery);
                    bool isFound = false;
                    foreach (IResultObject dpRO in dpRoResult)
                    {
                        isFound = true;
                        break;
                    }
                    if (isFound == true)
                    {
                        continue;
                    }

                    IResultObject distributionPointObj = connection.CreateInstance("SMS_DistributionPoint");
                    distributionPointObj["PackageID"].StringValue = refPackageID;
                    string dp_query = "SELECT * FROM SMS_SystemResourceList WHERE RoleName='SMS Distribution Point' AND ServerName='" + EscapeWql(dpName) + "'";
                    // If several rows match, the NAL path and site code of the last row are the
                    // ones kept.
                    foreach (IResultObject ro1 in connection.QueryProcessor.ExecuteQuery(dp_query))
                    {
                        distributionPointObj["ServerNALPath"].StringValue = ro1["NALPath"].StringValue;
                        distributionPointObj["SiteCode"].StringValue = ro1["SiteCode"].StringValue;
                    }
                    distributionPointObj.Put();
                    distributedPkgs++;

                }
                catch (SmsException sE)
                {
                    // A failure for one package is logged and the loop moves on to the next
                    // reference.
                    Log.Error("Failed to distribute package " + refPackageID + ": " + sE.Message);
                }
            }
            if (distributedPkgs > 0)
                return true;
            return false;
        }
    }
}
