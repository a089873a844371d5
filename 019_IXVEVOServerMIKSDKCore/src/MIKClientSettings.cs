/*
 * Creates custom Configuration Manager client settings and assigns them to a device collection,
 * using the SMS provider connection held by a shared MIKSCCM object. The existence check and the
 * deployment both fetch every SMS_ClientSettings instance and match the Name property in code. The
 * comparison is exact and case-sensitive. Creation must come before deployment, because deployment
 * looks the settings up by name to get their SettingsID and fails if nothing matches. Creation and
 * deployment refuse to run unless MIKSCCM reports a connection; the existence check does not test
 * that flag.
 */
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class MIKClientSettings
    {
        /// <summary>
        /// Static, so it is shared by all instances and reassigned by each constructor call.
        /// </summary>
        private static ILogger log;
        /// <summary>
        /// Supplies the connection flag, query execution and connection manager that every method
        /// here relies on.
        /// </summary>
        private MIKSCCM m_MIKSCCM;

        public MIKClientSettings(MIKSCCM mikSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = mikSCCM;
        }

        /// <summary>
        ///  Public method to check for whether custom client settings exists
        /// </summary>
        /// <returns> true if exists ; false otherwise</returns>
        public bool CheckForExistenceOfClientSettings(String sClientSettingsName)
        {
            IResultObject oClientSettings;
            try
            {
                // Fetches every client settings instance rather than filtering in WQL; the name is
                // matched in the loop below.
                String queryString = "select * from SMS_ClientSettings";
                oClientSettings = m_MIKSCCM.RunQuery(queryString);
            }
            catch (Exception e)
            {
                log.Error(String.Format("Unable to query client settings: {0}", e.Message));
                // Query failures are logged and rethrown to the caller, whereas the other two
                // methods return FAILURE instead.
                throw;
            }
            foreach (IResultObject oClientSetting in oClientSettings)
            {
                string sClientSettingName = oClientSetting["Name"].StringValue;
                // Equals does an ordinal, case-sensitive comparison, so names that differ only in
                // case count as different settings.
                if (sClientSettingName.Equals(sClientSettingsName))
                {
                    log.Info(String.Format("The client agent settings with name \"{0}\" already exists", sClientSettingsName));
                    return true;
                }
            }

            // Reached only when no instance matched, including when the query returned no rows.
            log.Info(String.Format("The client agent settings with name \"{0}\" doesn't exist", sClientSettingsName));

            return false;
        }

        /// <summary>
        ///  Public method to create client settings
        /// </summary>
        /// <returns> ReturnType.SUCCESS if succeeeds; ReturnType.FAILURE if fails</returns>
        public ReturnType CreateCustomClientSettingsForComputerAgent(string sClientSettingsName)
        {
            // Checked first so that no connection object is requested while disconnected.
            if (!m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return ReturnType.FAILURE;
            }

            ConnectionManagerBase connectionMgrBase = m_MIKSCCM.GetConnectionObject();
            log.Info(String.Format("Creating custom client settings with name \"{0}\"", sClientSettingsName));

            try
            {
                // The agent configuration is an embedded object, so it is built on its own and
                // then attached to the settings through the AgentConfigurations array.
                IResultObject oClientAgentConfiguration = connectionMgrBase.CreateEmbeddedObjectInstance("SMS_ConfigMgrClientAgentConfig");
                oClientAgentConfiguration["PowerShellExecutionPolicy"].IntegerValue = 1;

                // SetArrayItems takes a collection, so the single configuration is wrapped in a
                // list.
                List<IResultObject> oClientAgentConfigCollection = new List<IResultObject>();
                oClientAgentConfigCollection.Add(oClientAgentConfiguration);

                IResultObject oNewCustomClientSettings;
                oNewCustomClientSettings = connectionMgrBase.CreateInstance("SMS_ClientSettings");

                oNewCustomClientSettings["Name"].StringValue = sClientSettingsName;
                oNewCustomClientSettings.SetArrayItems("AgentConfigurations", oClientAgentConfigCollection);
                // Put writes the new instance to the site; until this call nothing exists on the
                // server.
                oNewCustomClientSettings.Put();

                log.Info("Saved custom client settings");
                return ReturnType.SUCCESS;
            }
            catch (SmsException e)
            {
                // Only SmsException is caught; any other exception type propagates to the caller.
                log.Info("Unable to apply custom client settings", e);
                return ReturnType.FAILURE;
            }
        }

        /// <summary>
        ///  Public method to deploy custom client settings
        /// </summary>
        /// <returns> ReturnType.SUCCESS if succeeeds; ReturnType.FAILURE if fails</returns>
        public ReturnType DeployCustomClientSettings(string sClientSettingsName, string sTargetCollectionID)
        {
            if (!m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return ReturnType.FAILURE;
            }

            ConnectionManagerBase connectionMgrBase = m_MIKSCCM.GetConnectionObject();
            log.Info(String.Format("Deploying custom client settings with name \"{0}\" on collection id \"{1}\"", sClientSettingsName, sTargetCollectionID));

            IResultObject oskClientSettings;
            try
            {
                String queryString = "select * from SMS_ClientSettings";
                oskClientSettings = m_MIKSCCM.RunQuery(queryString);
            }
            catch (Exception e)
            {
                return ReturnType.FAILURE;
            }
            // Zero marks "not found": it stays 0 unless an instance with exactly this name
            // supplies its SettingsID.
            int sClientSettingsID = 0;
            foreach (IResultObject oskClientSetting in oskClientSettings)
            {
                string skClientSettingName = oskClientSetting["Name"].StringValue;
                if (skClientSettingName.Equals(sClientSettingsName))
                {
                    sClientSettingsID = oskClientSetting["SettingsID"].IntegerValue;
                    // The first instance with a matching name wins.
                    break;
                }
            }
            // Covers both an empty query result and a name with no match.
            if (sClientSettingsID == 0)
            {
                log.Info("Please deploy the client settings after creating it");
                return ReturnType.FAILURE;
            }

            // The assignment links the settings to the target collection through ClientSettingsID
            // and CollectionID, and Put saves it.
            IResultObject oDeploymentAssgnmnt = connectionMgrBase.CreateInstance("SMS_ClientSettingsAssignment");
            oDeploymentAssgnmnt["ClientSettingsID"].IntegerValue = sClientSettingsID;
            oDeploymentAssgnmnt["CollectionID"].StringValue = sTargetCollectionID;
            oDeploymentAssgnmnt.Put();
            return ReturnType.SUCCESS;
        }
    }
}
