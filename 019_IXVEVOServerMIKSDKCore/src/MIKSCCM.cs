/*
 * Wraps one Configuration Manager (SCCM) site connection through the WQL provider and uses it to
 * store and read small values on the site. OpenConnection must run first: it takes a connection
 * supplied by the caller, or builds one from the current user's ConfigMgr AdminUI registry key,
 * and records the server name and site code that later queries need. Passwords are kept as bytes
 * in a collection's ISVData, while named properties and counters are kept as embedded properties
 * on the site's 'Client Agent' client component. CloseConnection closes only connections this
 * object opened itself.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using Win32 = Microsoft.Win32;
using IXVEVO.Server.MIK.Common;
using System.Collections.Generic;
using System.Text;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class MIKSCCM
    {
        /// <summary>
        /// Connection handed in by the caller; when it is set, the caller owns it and
        /// CloseConnection leaves it open.
        /// </summary>
        protected ConnectionManagerBase m_ConnectionManager = null;
        /// <summary>
        /// Connection used for every query: either the cast of m_ConnectionManager or one this
        /// class creates in OpenConnection; null before connecting and after closing.
        /// </summary>
        protected WqlConnectionManager m_SCCMConnection = null;
        /// <summary>
        /// True once OpenConnection succeeds; CreateQuery, RunQuery and the password methods return
        /// null or FAILED while it is false.
        /// </summary>
        public bool m_bIsConnected = false;

        /// <summary>
        /// Static, so every new instance reassigns the same logger from LogService.
        /// </summary>
        private static ILogger log;
        private string m_sSiteServerName;
        /// <summary>
        /// Site code used by the site-control-file and counter queries; it stays null until
        /// OpenConnection fills it.
        /// </summary>
        private string m_sSiteServerCode;

        public MIKSCCM(ConnectionManagerBase connectionManager = null)
        {
            log = LogService.GetInstance();
            m_ConnectionManager = connectionManager;
        }

        /// <summary>
        /// Runs CloseConnection during finalization so that a self-created connection is closed
        /// even if the owner never calls it.
        /// </summary>
        ~MIKSCCM()
        {
            // close opened connection while exting the application
            CloseConnection();
        }

        /// <summary>
        /// Function to get the connection object to SCCM Site
        /// </summary>
        /// <returns></returns>
        public ConnectionManagerBase GetConnectionObject()
        {
            // Returns null until OpenConnection succeeds, so callers that dereference it, such as
            // the site-control-file methods, need an open connection.
            return m_SCCMConnection;
        }

        /// <summary>
        ///  Function to get the sccm site server
        /// </summary>
        /// <returns></returns>
        public string GetSiteServerName()
        {
            return m_sSiteServerName;
        }

        /// <summary>
        /// Function to get the SCCM site code
        /// </summary>
        /// <returns></returns>
        public string GetSiteServerCode()
        {
            return m_sSiteServerCode;
        }

        /// <summary>
        /// Function to open a connection with SCCM server
        /// </summary>
        /// <returns>Succeess if sucssfully opened a connection, Else Failed</returns>
        public ReturnType OpenConnection()
        {
            // If we are not already connected then try to connect
            if (!m_bIsConnected)
            {
                // First path: reuse the injected connection. A null manager only logs and falls
                // through. A manager that isn't a WqlConnectionManager throws InvalidCastException
                // at the cast, which the catch logs. Both cases continue to the registry path
                // below.
                try
                {
                    // Check to see if we recevied a ConnectionManager object in our constructor
                    // and if so, use it to connect to SCCM
                    log.Info(string.Format("Retrieving SCCM Connection Object from SmsCustomDialog ConnectionManager property"));
                    if (m_ConnectionManager != null)
                    {
                        // The cast must come before the two reads, because
                        // GetConnectionInfoFromConnectionObject returns null while
                        // m_SCCMConnection is null.
                        m_SCCMConnection = (WqlConnectionManager)m_ConnectionManager;
                        m_sSiteServerName = GetConnectionInfoFromConnectionObject("ServerName");
                        // The connection object names the site code 'ConnectedSiteCode', while the
                        // registry path below reads 'SiteCode'.
                        m_sSiteServerCode = GetConnectionInfoFromConnectionObject("ConnectedSiteCode");
                        log.Info(string.Format("\tSite Server Name = {0}, Site Server Code = {1}", m_sSiteServerName, m_sSiteServerCode));
                        m_bIsConnected = true;
                        return ReturnType.SUCCESS;
                    }
                    log.Error("m_ConnectionManager = null");
                }
                catch (Exception e)
                {
                    log.Error(string.Format("Unable to retrieve SCCM Connection Object from SmsCustomDialog ConnectionManager property. Retrying by reading values from registry"), e);
                }
            }

            // Second path, reached when the first did not connect: read the server and site code
            // from the registry and open a new connection.
            if (!m_bIsConnected)
            {
                try
                {
                    log.Info(string.Format("Retrieving the SCCM site server details from registry"));
                    m_sSiteServerName = GetConnectionInfoFromRegistry("ServerName");
                    m_sSiteServerCode = GetConnectionInfoFromRegistry("SiteCode");
                    // Both values are required; if either is missing the method fails before any
                    // network call and leaves m_bIsConnected false.
                    if ((m_sSiteServerName == null) ||
                        (m_sSiteServerCode == null))
                    {
                        log.Error(string.Format("Unable to retrieve the SCCM site server details"));
                        return ReturnType.FAIL;
                    }
                    log.Info(string.Format("\tSite Server Name = {0}, Site Server Code = {1}", m_sSiteServerName, m_sSiteServerCode));

                    log.Info(string.Format("Trying to connect to \"{0}\" server", m_sSiteServerName));
                    // We are going to connect ourselves using the ConnectionManager and the sitename that we just recevied
                    m_SCCMConnection = new WqlConnectionManager();
                    // Connect throws on failure, so m_bIsConnected is set only after a successful
                    // connect; the catches below map SmsException, UnauthorizedAccessException and
                    // anything else to FAIL.
                    m_SCCMConnection.Connect(m_sSiteServerName);
                    m_bIsConnected = true;
                    log.Info(string.Format("Successfully connected to \"{0}\" server", m_sSiteServerName));
                    return ReturnType.SUCCESS;
                }
                catch (SmsException e)
                {
                    log.Error(string.Format("Failed to connect with error"), e);
                    return ReturnType.FAIL;
                }
                catch (UnauthorizedAccessException e)
                {
                    log.Error(string.Format("Failed to authenticate with error"), e);
                    return ReturnType.FAIL;
                }
                catch (Exception e)
                {
                    log.Error(string.Format("Failed to connect with error"), e);
                    return ReturnType.FAIL;
                }
            }

            // Reached only when already connected on entry, so repeated calls return SUCCESS
            // without reconnecting.
            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Function to close a connection with SCCM server
        /// </summary>
        public void CloseConnection()
        {
            // Does nothing when not connected, so calling it twice, or from the finalizer after an
            // explicit close, has no effect.
            if (m_bIsConnected)
            {
                if (m_ConnectionManager == null)
                {
                    // We were not given a ConnectionManager object, so we are 
                    // responsible for closing the connection ourselves
                    log.Info(string.Format("Closing the SCCM Connection"));
                    m_SCCMConnection.Close();
                }
                // The reference and flag are cleared in both cases, so a later OpenConnection
                // starts again from the injected manager or the registry.
                m_SCCMConnection = null;
                m_bIsConnected = false;
            }
        }

        /// <summary>
        /// Function to retrieve SCCM connection information from registry
        /// </summary>
        public dynamic GetConnectionInfoFromRegistry(string sValueName)
        {
            object objInfo;
            // Reads from the MRU subkey '1' under the current user's AdminUI key; OpenConnection
            // treats a null result as a missing value.
            objInfo = WinRegistry.Read(Win32.RegistryHive.CurrentUser, @"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1", sValueName);
            return objInfo;
        }

        /// <summary>
        /// Function to retrieve SCCM connection information from connection object
        /// </summary>
        public dynamic GetConnectionInfoFromConnectionObject(string sValueName)
        {
            object objInfo;
            // Returns null instead of throwing when there is no connection yet.
            if (m_SCCMConnection != null)
            {
                return objInfo = m_SCCMConnection.NamedValueDictionary[sValueName];
            }
            else
            {
                return null;
            }
            
        }

        /// <summary>
        /// Function to escape a value used inside a quoted WQL string literal
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            // Doubles each backslash first and then backslash-escapes each single quote, so the
            // backslashes added for quotes are not doubled again; for example Lab's PCs becomes
            // Lab\'s PCs. A null input returns null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Function to create a query object
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private IResultObject CreateQuery(string query)
        {
            // Returns null when not connected; RunQuery relies on the same flag to skip execution.
            if (m_bIsConnected)
            {
                try
                {
                    // The query is created as an SMS_Query instance on the site: Put saves it and
                    // Get reloads it, so the Expression read back is the one the server stored.
                    IResultObject queryObject = m_SCCMConnection.CreateInstance("SMS_Query");
                    queryObject["Expression"].StringValue = query;
                    queryObject.Put();
                    queryObject.Get();

                    return queryObject;
                }
                catch (SmsException e)
                {
                    log.Error(string.Format("Exception occurred. Failed to run the query"), e);
                    // SmsException is logged and rethrown; other exception types pass through
                    // without logging.
                    throw e;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Function to run the query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>

        public IResultObject RunQuery(string query)
        {
            // Any exception, including the rethrown ones, ends in the outer catch and yields null,
            // so callers can't tell a failed query from a missing connection.
            try
            {
                IResultObject queryOutput = null;
                IResultObject query_i = CreateQuery(query);
                if (m_bIsConnected)
                {
                    try
                    {
                        // Runs the Expression read back from the saved SMS_Query object, not the
                        // input string.
                        queryOutput = m_SCCMConnection.QueryProcessor.ExecuteQuery(query_i["Expression"].StringValue);
                    }
                    catch (SmsException e)
                    {
                        // The saved query object is deleted before rethrowing, because the outer
                        // catch skips the normal delete below.
                        query_i.Delete();
                        log.Error(string.Format("Exception occurred. Failed to run the query"), e);
                        throw e;
                    }
                }

                // Null-conditional because CreateQuery returns null when not connected; otherwise
                // the saved query object is removed after execution.
                query_i?.Delete();
                return queryOutput;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up the collection by name, then writes the given text as ASCII bytes into its
        /// ISVData and the byte count into ISVDataSize; for example 'QUJD' becomes 4 bytes and
        /// ISVDataSize 4. Returns INVALID_COLLECTION_POOL when no collection matches, FAILED when
        /// not connected or on any exception, and SUCCESS otherwise.
        /// </summary>
        public MIKResult StorePasswordInSMSCollection(string base64Password, string collectionName)
        {
            // If we are not already connected then return, nothing to store 
            if (m_bIsConnected)
            {
                try
                {
                    String sICollectionID = "";
                    // Run querry to see if the collection exists
                    string sQueryStr = string.Format("select * from SMS_Collection where Name = '{0}'", EscapeWqlString(collectionName));
                    IResultObject collections = RunQuery(sQueryStr);
                    // If RunQuery returned null, this foreach throws NullReferenceException, which
                    // the catch below turns into FAILED.
                    foreach (IResultObject collection in collections)
                    {
                        // We only expect one collection to exist with this name
                        sICollectionID = collection["CollectionID"].StringValue;
                        // Only the first match is used; any later collections with the same name
                        // are ignored.
                        break;
                    }

                    // Check if the collection exist or not
                    if (sICollectionID.Equals(""))
                    {
                        log.Error(string.Format("Cannot store password. Invalid collection name \"{0}\"", collectionName));
                        return MIKResult.INVALID_COLLECTION_POOL;
                    }
                    // Set the ISVData value for that WQL entry
                    IResultObject sccmCollectionObject = m_SCCMConnection.GetInstance(string.Format("SMS_Collection.CollectionID='{0}'", sICollectionID));
                    // Convert the string to byte array
                    byte[] isvData = Encoding.ASCII.GetBytes(base64Password);
                    // Store that byte array in the WQL entry
                    sccmCollectionObject["ISVData"].ByteArrayValue = isvData;
                    // Set the size of the ISVData
                    sccmCollectionObject["ISVDataSize"].IntegerValue = isvData.Length;
                    // Save the WQL entry
                    sccmCollectionObject.Put();
                }
                catch (Exception e)
                {
                    log.Error(string.Format("Exception occurred"), e);
                    return MIKResult.FAILED;
                }
            }
            else
            {
                log.Error(string.Format("Unable to store password as no connection found to SCCM server"));
                return MIKResult.FAILED;
            }

            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Mirror of StorePasswordInSMSCollection: finds the collection by name and decodes its
        /// ISVData bytes as UTF-8 into base64Password. base64Password is assigned only on SUCCESS;
        /// for INVALID_COLLECTION_POOL, BIOS_PASSWORD_NOT_YET_SET and FAILED it keeps the value
        /// passed in.
        /// </summary>
        public MIKResult RetrievePasswordFromSMSCollection(ref string base64Password, string collectionName)
        {
            // If we are not already connected then return, nothing to store 
            if (m_bIsConnected)
            {
                try
                {
                    string sCollectionID = "";
                    // Run querry to see if the collection exists
                    string sQueryStr = string.Format("select * from SMS_Collection where Name = '{0}'", EscapeWqlString(collectionName));
                    IResultObject sccmCollections = RunQuery(sQueryStr);
                    foreach (IResultObject sccmCollection in sccmCollections)
                    {
                        // We only expect one collection to exist with this name
                        sCollectionID = sccmCollection["CollectionID"].StringValue;
                        break;
                    }

                    // Check if the collection exist or not
                    if (sCollectionID.Equals(""))
                    {
                        log.Error(string.Format("Password not yet stored for the collection. Invalid collection name \"{0}\"", collectionName));
                        return MIKResult.INVALID_COLLECTION_POOL;
                    }

                    // Get the ISVData value for that WQL entry
                    IResultObject sccmCollectionObject = m_SCCMConnection.GetInstance(string.Format("SMS_Collection.CollectionID='{0}'", sCollectionID));
                    // Retrieve that byte array in the WQL entry
                    byte[] isvData = sccmCollectionObject["ISVData"].ByteArrayValue;
                    // Get the the size of the ISVData
                    int size = sccmCollectionObject["ISVDataSize"].IntegerValue;
                    // If there is any data stored, return it, else return an appropriate error
                    if ((isvData != null) && (isvData.Length != 0))
                    {
                        base64Password = Encoding.UTF8.GetString(isvData);
                        return MIKResult.SUCCESS;
                    }
                    log.Error(string.Format("Password not yet set for the collection \"{0}\"", collectionName));
                    return MIKResult.BIOS_PASSWORD_NOT_YET_SET;
                }
                catch (Exception e)
                {
                    log.Error(string.Format("Exception occurred"), e);
                    return MIKResult.FAILED;
                }
            }
            else
            {
                log.Error(string.Format("Unable to retrieve the stored password as no connection found to SCCM server"));
                return MIKResult.FAILED;
            }

        }
        #region SITE_CONTROL_FILE

        /// <summary>
        /// Stores propertyValue as an embedded property on the first 'Client Agent' client
        /// component of the current site; an empty string deletes the property instead. It needs
        /// OpenConnection to have set m_sSiteServerCode and the connection. An SmsException, or a
        /// query with no rows, ends in MIKInSufficientPrivilegesException rather than a MIKResult.
        /// </summary>
        public MIKResult StorePropertyInSiteControlFile(string propertyName, string propertyValue)
        {
            try
            {
                string query = "SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";
                WqlQueryResultsObject resources = GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;
                if (resources != null)
                {
                    foreach (IResultObject resource in resources)
                    {
                        // Check if we are deleting the property
                        if (propertyValue.Equals("")) 
                        {
                            // If we are deleting the property, Working principal is to disable the property and then remove it
                            if (!WriteScfEmbeddedProperty(resource, propertyName, 0, propertyValue, ""))
                            {
                                return MIKResult.FAILED;
                            }


                            // Remove the property from the site control file
                            Dictionary<string, IResultObject> Properties = resource.EmbeddedProperties;
                            // The entry exists at this point because WriteScfEmbeddedProperty
                            // creates it when it is absent.
                            Properties.Remove(propertyName);
                            resource.EmbeddedProperties = Properties;
                            resource.Put();


                            return MIKResult.SUCCESS;
                        }
                        // Non-empty values are stored with Value 1 and the text in Value1;
                        // RetrievePropertyInSiteControlFile accepts only entries with Value 1.
                        // Returning inside the loop means only the first row is written.
                        return WriteScfEmbeddedProperty(resource, propertyName, 1, propertyValue, "") == true ? MIKResult.SUCCESS : MIKResult.FAILED;
                    }
                }
            }
            catch (SmsException e)
            {
                log.Error("Failed to write Site Control File property: ", e);
                throw (new MIKInSufficientPrivilegesException());
            }
            // Reached when the query result is null or has no rows.
            throw (new MIKInSufficientPrivilegesException());
        }

        /// <summary>
        /// Reads the property from the first 'Client Agent' row. It returns SUCCESS and copies
        /// Value1 into propertyValue only when the entry exists with Value 1. An absent entry, or
        /// one with Value 0 as the delete path leaves it, gives FAILED and leaves propertyValue
        /// unchanged.
        /// </summary>
        public MIKResult RetrievePropertyInSiteControlFile(string propertyName, ref string propertyValue)
        {
            try
            {
                string query = "SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";
                WqlQueryResultsObject resources = GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;
                if (resources != null)
                {
                    foreach (IResultObject resource in resources)
                    {
                        int value = 0;
                        string extra_data = "";
                        string extra_data2 = "";
                        if (GetScfEmbeddedProperty(resource, propertyName, ref value, ref extra_data, ref extra_data2))
                        {
                            if (value == 1) 
                            {
                                propertyValue = extra_data;
                                return MIKResult.SUCCESS;
                            }
                        }
                        return MIKResult.FAILED;
                    }
                   
                }
            }
            catch (SmsException e)
            {
                log.Error("Failed to read Site Control File property: ", e);
                throw (new MIKInSufficientPrivilegesException());
            }
            throw (new MIKInSufficientPrivilegesException());
        }

        /// <summary>
        /// Resets the three outputs to 0 and empty strings before looking, so a false return leaves
        /// those defaults. Returns true when the property exists; an SmsException becomes
        /// MIKInSufficientPrivilegesException.
        /// </summary>
        public bool GetScfEmbeddedProperty(IResultObject resource, string propertyName, ref int value, ref string value1, ref string value2)
        {
            value = 0;
            value1 = "";
            value2 = "";
            try
            {
                if (resource.EmbeddedProperties.ContainsKey(propertyName))
                {
                    value = resource.EmbeddedProperties[propertyName]["Value"].IntegerValue;
                    value1 = resource.EmbeddedProperties[propertyName]["Value1"].StringValue;
                    value2 = resource.EmbeddedProperties[propertyName]["Value2"].StringValue;
                    return true;
                }
            }
            catch (SmsException e)
            {
                log.Error("Error while retrieving the property: ", e);
                throw (new MIKInSufficientPrivilegesException());
            }
            return false;
        }

        /// <summary>
        /// Creates or updates one SMS_EmbeddedProperty entry with the given Value, Value1 and
        /// Value2 and saves the owning resource with Put. Returns true on every path that doesn't
        /// throw; an SmsException becomes MIKInSufficientPrivilegesException instead of false.
        /// </summary>
        public bool WriteScfEmbeddedProperty(IResultObject resource, string propertyName, int value, string value1, string value2)
        {
            try
            {
                Dictionary<string, IResultObject> Properties = resource.EmbeddedProperties;
                IResultObject ResourceProperty;
                if (Properties.ContainsKey(propertyName))
                {
                    ResourceProperty = Properties[propertyName];
                }
                else
                {
                    ConnectionManagerBase connection = resource.ConnectionManager;
                    // A new entry is created through the resource's own connection manager, not
                    // through m_SCCMConnection.
                    ResourceProperty = connection.CreateEmbeddedObjectInstance("SMS_EmbeddedProperty");
                    Properties.Add(propertyName, ResourceProperty);
                }

                ResourceProperty["PropertyName"].StringValue = propertyName;
                ResourceProperty["Value"].IntegerValue = value;
                ResourceProperty["Value1"].StringValue = value1;
                ResourceProperty["Value2"].StringValue = value2;

                // The dictionary is assigned back to the resource before Put so that the saved
                // object carries the changed entry.
                resource.EmbeddedProperties = Properties;
                resource.Put();
            }
            catch (SmsException e)
            {
                log.Error("Failed to write property: ", e);
                throw (new MIKInSufficientPrivilegesException());
            }
            return true;
        }

        /// <summary>
        /// Iterator: the query runs only when the caller starts enumerating, and it uses the passed
        /// connection rather than m_SCCMConnection. The component name is escaped; the site code
        /// comes from OpenConnection.
        /// </summary>
        public IEnumerable<IResultObject> GetSciByClientComponentName(ConnectionManagerBase connection, String clientComponentName)
        {
            String query =
                " SELECT * FROM SMS_SCI_ClientComp" +
                " WHERE ClientComponentName = '" + EscapeWqlString(clientComponentName) + "'" +
                " AND SiteCode = '" + m_sSiteServerCode + "'";

            WqlQueryResultsObject resources = (WqlQueryResultsObject)connection.QueryProcessor.ExecuteQuery(query);

            foreach (IResultObject resource in resources)
            {
                yield return resource;
            }
        }
        #endregion

        #region AR_COUNTER
        /// <summary>
        /// Like WriteScfEmbeddedProperty, but sets only Value1 and Value2 and leaves an existing
        /// entry's Value untouched. Writes to the first 'Client Agent' row and returns SUCCESS; a
        /// query with no rows, or an SmsException, ends in MIKInSufficientPrivilegesException.
        /// </summary>
        public MIKResult StoreARCounter(string propertyName, string value1, string value2)
        {
            string query = "SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";
            WqlQueryResultsObject resources = GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;
            if (resources != null)
            {
                foreach (IResultObject resource in resources)
                {
                    try
                    {
                        Dictionary<string, IResultObject> Properties = resource.EmbeddedProperties;
                        IResultObject ResourceProperty;
                        if (Properties.ContainsKey(propertyName))
                        {
                            ResourceProperty = Properties[propertyName];
                        }
                        else
                        {
                            ConnectionManagerBase connection = resource.ConnectionManager;
                            ResourceProperty = connection.CreateEmbeddedObjectInstance("SMS_EmbeddedProperty");
                            Properties.Add(propertyName, ResourceProperty);
                        }

                        ResourceProperty["PropertyName"].StringValue = propertyName;
                        ResourceProperty["Value1"].StringValue = value1;
                        ResourceProperty["Value2"].StringValue = value2;

                        resource.EmbeddedProperties = Properties;
                        resource.Put();
                        return MIKResult.SUCCESS;
                    }
                    catch (SmsException e)
                    {
                        log.Error("Failed to write property: ", e);
                        throw (new MIKInSufficientPrivilegesException());
                    }
                }
            }
            throw (new MIKInSufficientPrivilegesException());

        }

        /// <summary>
        /// Scans the 'Client Agent' rows for the property and parses its Value1 and Value2 as
        /// unsigned integers; for example '42' and '7' give 42 and 7. Unlike the methods above, a
        /// row without the property moves on to the next row. If no row has it,
        /// MIKInSufficientPrivilegesException is thrown.
        /// </summary>
        public bool RetriveARCounter(string propertyName, ref uint value1, ref uint value2)
        {
            string query = "SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";
            WqlQueryResultsObject resources = GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;
            if (resources != null)
            {
                foreach (IResultObject resource in resources)
                {
                    try
                    {
                        Dictionary<string, IResultObject> Properties = resource.EmbeddedProperties;
                        if (Properties.ContainsKey(propertyName))
                        {
                            string extra_data1 = Properties[propertyName]["Value1"].StringValue;
                            string extra_data2 = Properties[propertyName]["Value2"].StringValue;
                            // Convert.ToUInt32 returns 0 for a null string and throws
                            // FormatException or OverflowException for non-numeric or out-of-range
                            // text. Only SmsException is caught here, so those propagate, and
                            // value1 is already updated if value2 then fails to parse.
                            value1 = Convert.ToUInt32(extra_data1);
                            value2 = Convert.ToUInt32(extra_data2);
                            return true;
                        }
                    }
                    catch (SmsException e)
                    {
                        log.Error("Error while retrieving the property: ", e);
                        throw (new MIKInSufficientPrivilegesException());
                    }
                }
            }
            throw (new MIKInSufficientPrivilegesException());
        }
        #endregion
    }
}
