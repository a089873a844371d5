/*
 * Holds a connection to a Configuration Manager site together with the site server name and site
 * code used with it. A connection comes from a connection manager handed to the first constructor,
 * from the console's most recent server stored in the current user's registry, or from the server
 * and credentials given to the second constructor and used by RemoteConnectionOpened. The
 * applicationIsConnected flag is shared state: the open methods set it, CloseConnection clears it,
 * and CreateQuery and RunQuery only query while it is set. RunQuery saves an SMS_Query instance,
 * runs its expression and deletes the instance again.
 */
using System;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Serilog;
using System.Net;
using Microsoft.Win32;


namespace IXVEVO.SCCM.SDK.TaskSequence
{
    public class SCCMConnection
    {
        /// <summary>
        /// Connection supplied by the caller; when set, CloseConnection does not close it and
        /// leaves that to its owner.
        /// </summary>
        protected ConnectionManagerBase m_ConnectionManager;
        /// <summary>
        /// Active connection used for all queries: either a cast of m_ConnectionManager or a
        /// manager created in this class.
        /// </summary>
        protected WqlConnectionManager m_SCCMConnection;
        string m_sSiteServerName, m_sSiteServerCode;
        public bool applicationIsConnected = false;
        protected string m_UserName = null;
        protected string m_Password = null;

        public SCCMConnection(ConnectionManagerBase connection = null)
        {
            m_ConnectionManager = connection;
        }

        public SCCMConnection(string serverName, string userName, string password)
        {
            this.m_sSiteServerName = serverName;
            this.m_UserName = userName;
            this.m_Password = password;
        }

        /// <summary>
        /// The finalizer goes through CloseConnection, so only connections created here get closed.
        /// </summary>
        ~SCCMConnection()
        {
            CloseConnection();
        }

        /// <summary>
        /// Returns null until one of the open methods has succeeded.
        /// </summary>
        public ConnectionManagerBase GetConnectionObject()
        {
            return m_SCCMConnection;
        }
        //Getter functions for server name and site code
        public string GetSiteServerName()
        {
            return m_sSiteServerName;
        }

        public string GetSiteServerCode()
        {
            return m_sSiteServerCode;
        }

        /// <summary>
        /// Tries the supplied connection first and the registry second; if already connected it
        /// returns true without doing either.
        /// </summary>
        public bool ConnectionOpened()
        {

            if (!applicationIsConnected)
            {
                try
                {
                    Log.Information("Retrieving SCCM Connection Object from SmsCustomDialog ConnectionManager property");
                    if (m_ConnectionManager != null)
                    {
                        // If the supplied manager is not a WqlConnectionManager the cast throws,
                        // the catch below logs it, and the registry path runs next.
                        m_SCCMConnection = (WqlConnectionManager)m_ConnectionManager;
                        // Server name and site code are read from the connection's named value
                        // dictionary.
                        m_sSiteServerName = GetConnectionInfoFromConnectionObject("ServerName");
                        m_sSiteServerCode = GetConnectionInfoFromConnectionObject("ConnectedSiteCode");

                        applicationIsConnected = true;
                        Log.Information(string.Format("\tSite Server Name = {0}, Site Server Code = {1}", m_sSiteServerName, m_sSiteServerCode));
                        return true;
                    }
                    else
                    {
                        Log.Error("ConnectionManager = null");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to retrieve SCCM Connection Object from SmsCustomDialog ConnectionManager property. Retrying by reading values from registry", ex);
                }
            }

            if (!applicationIsConnected)
            {
                try
                {
                    Log.Information("Retrieving the SCCM site server details from registry");
                    // Both values come from the console's most recent server entry; a missing key
                    // or value yields null, which ends the attempt with false.
                    m_sSiteServerName = GetConnectionInfoFromRegistry("ServerName");
                    m_sSiteServerCode = GetConnectionInfoFromRegistry("SiteCode");
                    if (m_sSiteServerName == null || m_sSiteServerCode == null)
                    {
                        Log.Error("Unable to retrieve the SCCM site server details");
                        return false;
                    }
                    else
                    {
                        Log.Information(string.Format("\tSite Server Name = {0}, Site Server Code = {1}", m_sSiteServerName, m_sSiteServerCode));
                        Log.Information(string.Format("Trying to connect to \"{0}\" server", m_sSiteServerName));
                        m_SCCMConnection = new WqlConnectionManager();
                        // No user name or password is passed here, so Connect runs under the
                        // current user's identity.
                        m_SCCMConnection.Connect(m_sSiteServerName);
                        applicationIsConnected = true;
                        Log.Information(string.Format("Successfully connected to \"{0}\" server", m_sSiteServerName));
                        return true;
                    }
                }
                catch (SmsException sex)
                {
                    Log.Error("Failed to connect with error", sex);
                    return false;
                }
                catch (UnauthorizedAccessException aex)
                {

                    Console.WriteLine("Failed to authenticate with error", aex);
                    return false;
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to connect with error", ex);
                    return false;
                }
            }
            else return true;
        }

        /// <summary>
        /// Opens a new connection to the server given to the three-argument constructor.
        /// Credentials are left out only when the server name equals this machine's host name
        /// ignoring case and both user name and password are empty; for example host BOX01 with
        /// server box01 and no credentials connects without them. Only SmsException is caught, so
        /// other errors reach the caller.
        /// </summary>
        public bool RemoteConnectionOpened()
        {
            try
            {
                WqlConnectionManager connectionManager = new WqlConnectionManager(new SmsNamedValuesDictionary());
                if (Dns.GetHostName().ToUpper() == m_sSiteServerName.ToUpper() && (string.IsNullOrEmpty(m_Password) && string.IsNullOrEmpty(m_UserName)))
                {
                    connectionManager.Connect(m_sSiteServerName);
                }
                else
                {
                    connectionManager.Connect(m_sSiteServerName, m_UserName, m_Password);
                }
                m_SCCMConnection = connectionManager;
                // The constructor stored only the server name, so the site code is read from the
                // connection once it is open.
                m_sSiteServerCode = GetConnectionInfoFromConnectionObject("ConnectedSiteCode");
                applicationIsConnected = true;

                return true;
            }
            catch (SmsException sex)
            {
                //Not raising error here
                Log.Error("Failed to open remote connection to {0}: {1}", m_sSiteServerName, sex.Message);
                return false;
            }
        }

        /// <summary>
        /// Does nothing while not connected; a caller-supplied connection is only dropped, while
        /// one created here is closed first.
        /// </summary>
        public void CloseConnection()
        {
            if (applicationIsConnected)
            {
                if (m_ConnectionManager == null)
                {
                    Log.Information("Closing the SCCM Connection");
                    m_SCCMConnection.Close();
                }
                m_SCCMConnection = null;
                applicationIsConnected = false;
            }
        }

        /// <summary>
        /// Reads the 64-bit view of HKEY_CURRENT_USER and returns null when the key or value is
        /// missing.
        /// </summary>
        public dynamic GetConnectionInfoFromRegistry(string sValueName)
        {
            object oRegValue = WinRegistry.Read(RegistryHive.CurrentUser,
                                @"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1",
                                sValueName);
            return oRegValue;

        }

        /// <summary>
        /// Returns null while no connection is open.
        /// </summary>
        public dynamic GetConnectionInfoFromConnectionObject(string sValueName)
        {
            if (m_SCCMConnection != null)
            {
                object sValue = m_SCCMConnection.NamedValueDictionary[sValueName];
                return sValue;
            }

            return null;
        }

        /// <summary>
        /// Saves an SMS_Query instance holding the expression and reads it back; returns null when
        /// not connected and rethrows provider errors.
        /// </summary>
        IResultObject CreateQuery(string query)
        {

            IResultObject queryInstance;
            if (applicationIsConnected == true)
            {
                try
                {
                    queryInstance = m_SCCMConnection.CreateInstance("SMS_Query");
                    queryInstance["Expression"].StringValue = query;
                    queryInstance.Put();
                    queryInstance.Get();
                    return queryInstance;
                }
                catch (SmsException sex)
                {
                    System.Console.WriteLine("Exception occurred. Failed to run the query", sex);
                    throw sex;
                }

            }
            return null;
        }

        // Method to run an input query against the site
        public IResultObject RunQuery(string query)
        {

            // Every exception, including the provider errors rethrown below, is caught here and
            // turns into a null result.
            try
            {
                IResultObject resultObject = null;
                IResultObject queryInstance = CreateQuery(query);
                if (applicationIsConnected == true)
                {
                    try
                    {
                        // The query text is read back from the saved instance rather than taken
                        // from the argument.
                        resultObject = m_SCCMConnection.QueryProcessor.ExecuteQuery(queryInstance["Expression"].StringValue);
                    }
                    catch (SmsException sex)
                    {
                        // The saved query instance is deleted before rethrowing, so a failed query
                        // does not leave it stored.
                        queryInstance.Delete();
                        Log.Error("Exception occurred. Failed to run the query", sex);
                        throw sex;
                    }
                }
                queryInstance.Delete();
                return resultObject;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }

}
