using System.Collections.Generic;
using System.Security;
using System.Numerics;
using System;
using IXVEVO.Server.MIK.Common;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// This is an SDK wrapper class for commonly used operations.
    /// </summary>
    public partial class MIKCore
    {
        /// <summary>
        /// This API will create the policy if it not already available. If the policy already exist, then it will modify the
        /// existing policy (to the latest policy). If the policy is modified and alreay deployed to machines, then it will
        /// forcefully re-trigger the policy at machine level.
        /// </summary>
        /// <param name="configurationBaselineProperties"></param>
        /// <param name="sCollectionId"></param>
        /// <returns></returns>
        public MIKResult DeployPolicy(ConfigurationBaselineProperties configurationBaselineProperties, string sCollectionId)
        {
            try
            {
                return DeployPolicyInternalCall(configurationBaselineProperties, sCollectionId);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_DEPLOY_POLICY;
            }
        }

        /// <summary>
        /// This API will go through the configuration item(s) of the given baseline, 
        /// identify if it supports audit log and if it supports, then it will create and/or deploy the HI class
        /// </summary>
        /// <param name="configurationBaseline"></param>
        /// <param name="sCollectionID"></param>
        /// <returns></returns>
        private MIKResult IdentifyAndDeployHardwareInventory(BaselineConfigurationItem configurationBaseline, string sCollectionID)
        {
            ConfigurationBaselineInfo configurationBaselineInfo = GetAllConfigurationItemsFromBaseline(configurationBaseline);
            if (configurationBaselineInfo == null)
            {
                log.Error("Unable to fetch the configuation items from baseline");
                return MIKResult.INVALID_BASELINE_NAME;
            }
            return IdentifyAndDeployHardwareInventory(configurationBaselineInfo, sCollectionID);
        }

        /// <summary>
        /// This API will go through the configuration item(s) of the given baseline, 
        /// identify if it supports audit log and if it supports, then it will create and/or deploy the HI class
        /// </summary>
        /// <param name="configurationBaselineProperties"></param>
        /// <param name="sCollectionID"></param>
        /// <returns></returns>
        private MIKResult IdentifyAndDeployHardwareInventory(ConfigurationBaselineProperties configurationBaselineProperties, string sCollectionID)
        {
            ConfigurationBaselineInfo configurationBaselineInfo = GetAllConfigurationItemsFromBaseline(configurationBaselineProperties);
            if (configurationBaselineInfo == null)
            {
                log.Error("Unable to fetch the configuation items from baseline");
                return MIKResult.INVALID_BASELINE_NAME;
            }
            return IdentifyAndDeployHardwareInventory(configurationBaselineInfo, sCollectionID);
        }


        /// <summary>
        /// This API will go through the configuration item(s) of the given baseline, 
        /// identify if it supports audit log and if it supports, then it will create and/or deploy the HI class
        /// </summary>
        /// <param name="configurationBaselineInfo"></param>
        /// <param name="sCollectionID"></param>
        /// <param name="redeployPolicyLogHardwareInventory"></param>
        /// <returns></returns>
        private MIKResult IdentifyAndDeployHardwareInventory(ConfigurationBaselineInfo configurationBaselineInfo, string sCollectionID, bool redeployPolicyLogHardwareInventory = true)
        {
            //Get instance for MIKCI class
            MIKCI mikCI = new MIKCI(mikSCCM);
            if (mikCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return MIKResult.INVALID_POLICY_NAME;
            }

            foreach (ConfigurationItemInfo configurationItemInfo in configurationBaselineInfo.configurationItemInfoList)
            {
                FeatureType featureType = MIKPlugin.GetPluginType(configurationItemInfo.featureType);

                /* Hash/Audit logging is supported only for Sure Start (SS) */
                switch (featureType)
                {
                    case FeatureType.SURE_START_POLICY:
                        /* validate if logging is enabled only for Sure Start policy */
                        string cookedPropertyName = "AuditLog";
                        dynamic cookedPropertyValue;
                        ReturnType ret = mikCI.RetrieveConfigurationItemProperty(configurationItemInfo.configurationItem, cookedPropertyName, out cookedPropertyValue);
                        if (ret == ReturnType.FAILURE)
                        {
                            log.Error(string.Format("Unable to retrieve the property name \"{0}\"", cookedPropertyValue));
                        }
                        else if (cookedPropertyValue.Equals("Enable"))
                        {
                            DeployHardwareInventory(HardwareInventoryFeatureType.SS_AUDIT_LOG, sCollectionID, true);
                        }
                        else
                        {
                            DeployHardwareInventory(HardwareInventoryFeatureType.SS_AUDIT_LOG, sCollectionID, false);
                        }
                        break;
                }

                /**
                 * This is used to handle the specific case where this API is retriggered by scfi portal web service while saving the BIOS & TPM certificates in CCM_SiteControlFile
                 * class since a new policy will be created to replicate the certificates / properties in SCCM, but if the policy already exist then it will not be re-triggered since it will
                 * have existing scope tag (whereas we need to preserve the existing scope tag). By setting this to false, it won't retrigger the policy log HI class deployment
                 */
                if (redeployPolicyLogHardwareInventory)
                {
                    DeployPolicyLogHardwareInventory(featureType, sCollectionID, true);
                }
            }
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// This API is used to re-trigger the HI workflow for new detection (when configurationBaselines.cab file is updated).
        /// This is internally used by RedeployPolicyAcrossAllAssignments API
        /// </summary>
        /// <param name="configurationBaseline"></param>
        /// <returns></returns>
        private MIKResult RetriggerHardwareInventoryDeployment(dynamic configurationBaseline)
        {
            if (configurationBaseline is string)
            {
                // CreatePolicy by baseline name: look up the baseline that was stored under that name
                configurationBaseline = GetConfigurationItem((string)configurationBaseline);
            }
            ConfigurationBaselineInfo configurationBaselineInfo = GetAllConfigurationItemsFromBaseline(configurationBaseline);
            if (configurationBaselineInfo == null)
            {
                log.Error("Unable to fetch the configuation items from baseline");
                return MIKResult.INVALID_BASELINE_NAME;
            }
            foreach (BaselineAssignment configurationBaselineAssignment in configurationBaselineInfo.configurationBaseline.Assignments)
            {
                MIKResult mikResult = IdentifyAndDeployHardwareInventory(configurationBaselineInfo, GetCollectionID(configurationBaselineAssignment.CollectionName), false);
                if (mikResult != MIKResult.SUCCESS)
                {
                    return mikResult;
                }
            }
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Gets configuration item info of the provided configuration item represented by con ConfigurationBaselineInfo object. The 
        /// Returns an instantiated dictionary object containing all plugin configuration item properties if the provided configuration item has a plugin setting.
        /// Returns a null dictionary object if the provide configuration item doesn't have a plugin setting.
        /// </summary>
        /// <param name="featureType"></param>
        /// <param name="configurationBaseline"></param>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <returns></returns>
        public MIKResult RetrievePluginProperties(FeatureType featureType, BaselineConfigurationItem configurationBaseline, out Dictionary<string, dynamic> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            try
            {
                return RetrievePluginPropertiesInternalCall(featureType, configurationBaseline, out pluginPropertiesDictionary, removeNonPluginProperties);
            }
            catch (Exception e)
            {
                pluginPropertiesDictionary = null;
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_RETRIEVE_POLICY;
            }
        }

        /// <summary>
        /// Gets configuration item info of the provided configuration item represented by con ConfigurationBaselineProperties object. The 
        /// Returns an instantiated dictionary object containing all plugin configuration item properties if the provided configuration item has a plugin setting.
        /// Returns a null dictionary object if the provide configuration item doesn't have a plugin setting.
        /// For removeNonPluginProperties, specify true to remove all MIK specific configuration item properties or specify false to retain MIK specific configuration item properties.
        /// </summary>
        /// <param name="featureType"></param>
        /// <param name="configurationBaselineProperties"></param>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <returns></returns>
        public MIKResult RetrievePluginProperties(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties, out Dictionary<string, dynamic> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            try
            {
                return RetrievePluginPropertiesInternalCall(featureType, configurationBaselineProperties, out pluginPropertiesDictionary, removeNonPluginProperties);
            }
            catch (Exception e)
            {
                pluginPropertiesDictionary = null;
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_RETRIEVE_POLICY;
            }
        }

        private MIKResult RetrievePluginPropertiesInternalCall(FeatureType featureType, dynamic configurationBaseline, out Dictionary<string, dynamic> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            pluginPropertiesDictionary = null;

            ConfigurationItemInfo configurationItemInfo;
            MIKResult mikResult = GetConfigurationItemInfoFromBaseline(featureType, configurationBaseline, out configurationItemInfo);
            if (mikResult != MIKResult.SUCCESS)
            {
                return mikResult;
            }

            //Get instance for MIKCI class
            MIKCI mikCI = new MIKCI(mikSCCM);
            if (mikCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return MIKResult.FAILED;
            }
            mikResult = mikCI.RetrieveConfigurationItemProperties(configurationItemInfo, out pluginPropertiesDictionary);
            if (mikResult != MIKResult.SUCCESS)
            {
                return mikResult;
            }

            MIKPlugin mikPlugin = MIKPluginFactory.GetPlugin(mikSCCM, featureType, "");
            if (mikPlugin == null)
            {
                log.Error($"Unable to instantiate plugin class for feature type \"{featureType.ToString()}\"");
                return MIKResult.FAILED_TO_RETRIEVE_POLICY;
            }
            ReturnType ret = mikPlugin.PackagePluginProperties(pluginPropertiesDictionary, removeNonPluginProperties);
            if (ret == ReturnType.FAILURE)
            {
                return MIKResult.FAILED_TO_RETRIEVE_POLICY;
            }
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// This API is used to create/update the Hardware Inventory MOF file and import it in SCCM.
        /// </summary>
        /// <returns></returns>
        public MIKResult CreateHardwareInventory(HardwareInventoryFeatureType sFeatureType, bool bEnableFlag = true)
        {
            ConnectionManagerBase connectMgr = mikSCCM.GetConnectionObject();

            log.Info("Processing the Hardware Inventory request");
            MsgEventArgs eventArgs = new MsgEventArgs();

            // Create the instance for the class to handle Audit Hardware Inventory
            MIKHardwareInventory mikInventory = MIKHardwareInventory.CreateInventory(sFeatureType, mikSCCM);
            if (mikInventory == null)
            {
                log.Error($"Unable to instantiate hardware inventory class for feature type \"{sFeatureType.ToString()}\"");
                return MIKResult.INVALID_INVENTORY_FEATURE_TYPE;
            }
            string sSCCMSiteserver = mikSCCM.GetSiteServerCode();
            string sLogCustomSettingsName = mikInventory.m_sLogClientSettingsName;
            string sWMIClassNameSearchString = mikInventory.m_sWMIClassNameSearchString;

            if (sSCCMSiteserver == null)
            {
                return MIKResult.INVALID_SITE_CODE;
            }

            // Enable the Hardware Inventory Client Agent before proceeding further.
            HardwareInventoryStatus hardwareInventoryStatus = HardwareInventoryStatus.ENABLE;
            ReturnType retValue = mikInventory.EnableOrDisableHardwareInventoryClientAgent(connectMgr, sSCCMSiteserver, hardwareInventoryStatus);
            if (retValue == ReturnType.FAILURE)
            {
                return MIKResult.FAILED;
            }

            // Create REPORT.MOF file for custom extensions only if the logging is enabled
            bool bLogExceptionClientSettingsExist = mikInventory.CheckForExistenceOfClientSettings(sLogCustomSettingsName);

            if (!bLogExceptionClientSettingsExist & bEnableFlag)
            {
                // get the report mof file path
                string fileName = mikInventory.GetReportingClassMOFFilePath();
                if (fileName == null)
                {
                    return MIKResult.FAILED_TO_GET_MOF_FILE;
                }

                // Import the hardware inventory into SCCM thro Auditlogging enabled report(mof) file
                retValue = mikInventory.ImportInventoryReport(sSCCMSiteserver, fileName, "{00000000-0000-0000-0000-000000000001}", InventoryImportType.BOTH_CLASS_AND_REPORT);
                if (retValue == ReturnType.FAILURE)
                {
                    return MIKResult.FAILED_TO_IMPORT_MOF_FILE;
                }

                // Create the client settings
                retValue = mikInventory.CreateCustomClientSettings(connectMgr, sLogCustomSettingsName);
                if (retValue == ReturnType.FAILURE)
                {
                    return MIKResult.FAILED_TO_CREATE_CUSTOM_CLIENT_SETTINGS;
                }
            }

            return MIKResult.SUCCESS;
        }

        public MIKResult DeployHardwareInventory(HardwareInventoryFeatureType sFeatureType, List<string> sCollectionList, bool bEnableFlag = true)
        {
            bool bDeploymentFailed = false;
            foreach (string sCollectionID in sCollectionList)
            {
                MIKResult mikResult = DeployHardwareInventory(sFeatureType, sCollectionID, bEnableFlag);
                if (mikResult != MIKResult.SUCCESS)
                {
                    bDeploymentFailed = true;
                }
            }
            if (bDeploymentFailed)
            {
                return MIKResult.FAILED;
            }
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Deploys Hardware Inventory
        /// </summary>
        /// <param name="hardwareInventoryFeatureType"></param>
        /// <param name="sCollectionID"></param>
        /// <param name="bEnableFlag"></param>
        /// <returns></returns>
        public MIKResult DeployHardwareInventory(HardwareInventoryFeatureType hardwareInventoryFeatureType, string sCollectionID, bool bEnableFlag = true)
        {
            ConnectionManagerBase connectMgr = mikSCCM.GetConnectionObject();

            log.Info("Deploying the Hardware Inventory request");
            log.Info($"Collection Name = {sCollectionID}");

            MsgEventArgs eventArgs = new MsgEventArgs();

            if (sCollectionID == null)
            {
                log.Error("Invalid collection pool");
                return MIKResult.INVALID_COLLECTION_POOL;
            }

            // Create the instance for the class to handle Audit Hardware Inventory
            MIKHardwareInventory mikInventory = MIKHardwareInventory.CreateInventory(hardwareInventoryFeatureType, mikSCCM);
            if (mikInventory == null)
            {
                log.Error($"Unable to instantiate hardware inventory class for feature type \"{hardwareInventoryFeatureType.ToString()}\"");
                return MIKResult.INVALID_INVENTORY_FEATURE_TYPE;
            }
            string sSCCMSiteserver = mikSCCM.GetSiteServerCode();
            string sLogCustomSettingsName = mikInventory.m_sLogClientSettingsName;

            if (sSCCMSiteserver == null)
            {
                return MIKResult.INVALID_SITE_CODE;
            }

            // Create REPORT.MOF file for custom extensions only if the logging is enabled
            bool bLogExceptionClientSettingsExist = mikInventory.CheckForExistenceOfClientSettings(sLogCustomSettingsName);

            /* Throw error if the client settings is not yet created/imported since we can't proceed further without creating this */
            if (bLogExceptionClientSettingsExist == false)
            {
                log.Error($"The client settings \"{sLogCustomSettingsName}\" is not yet created. Please create it before deploying");
                return MIKResult.FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS;
            }

            ReturnType retValue = mikInventory.DeployCustomClientSettings(connectMgr, sLogCustomSettingsName, sCollectionID, bEnableFlag);
            if (retValue == ReturnType.FAILURE)
            {
                return MIKResult.FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS;
            }

            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Deploys Policy Log Hardware Inventory
        /// </summary>
        /// <param name="featureType"></param>
        /// <param name="sCollectionID"></param>
        /// <param name="bEnableFlag"></param>
        /// <returns></returns>
        private MIKResult DeployPolicyLogHardwareInventory(FeatureType featureType, string sCollectionID, bool bEnableFlag = true)
        {
            switch (featureType)
            {
                case FeatureType.SURE_START_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.SURE_START_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.DEVICE_GUARD_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.DEVICE_GUARD_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.POWER_MGMT_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.POWER_MGMT_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.CLIENT_SECURITY_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.CLIENT_SECURITY_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.TPM_FIRMWARE_UPDATE_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.TPM_FIRMWARE_UPDATE_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.BCU_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.BCU_PLUGIN_LOG, sCollectionID, bEnableFlag);
                default:
                    return MIKResult.SUCCESS;

            }
        }

        /**
         * This API creates BIOS password and returns base64 string. This is used by Azure PaaS.
         */
        public MIKResult CreateBiosPassword(string password, ref string base64Password)
        {
            try
            {
                MIKBIOSPassword mikBIOSPassword = new MIKBIOSPassword(mikSCCM);
                MIKResult mikResult = mikBIOSPassword.CreateBiosPassword(password, ref base64Password);
                if (mikResult != MIKResult.SUCCESS)
                {
                    log.Error("Failed to create BIOS password");
                    return mikResult;
                }
                return MIKResult.SUCCESS;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_CREATE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// This API will create the BIOS password policy and stores it in data store (SQL DB). It will also create and deploy the relevant Hardware inventory.
        /// This API will NOT retrigger the policy log HI deployment.
        /// </summary>
        /// <param name="password"></param>
        /// <param name="applyPasswordToAllCollections"></param>
        /// <returns></returns>
        public MIKResult CreateAndStoreBiosPassword(string password, bool applyPasswordToAllCollections = false)
        {
            try
            {
                MIKBIOSPassword mikBIOSPassword = new MIKBIOSPassword(mikSCCM);
                MIKResult mikResult = mikBIOSPassword.CreateAndStoreBiosPassword(password, applyPasswordToAllCollections);
                if (mikResult != MIKResult.SUCCESS)
                {
                    log.Error("Failed to create & store BIOS password");
                    return mikResult;
                }
                return MIKResult.SUCCESS;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_STORE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// This API will create the BIOS password policy and stores it in data store (SQL DB). It will also create and deploy the relevant Hardware inventory.
        /// This API will NOT retrigger the policy log HI deployment.
        /// </summary>
        /// <param name="password"></param>
        /// <param name="collectionName"></param>
        /// <returns></returns>
        public MIKResult CreateAndStoreBiosPassword(string password, string collectionName)
        {
            try
            {
                MIKBIOSPassword mikBIOSPassword = new MIKBIOSPassword(mikSCCM);
                MIKResult mikResult = mikBIOSPassword.CreateAndStoreBiosPassword(password, collectionName);
                if (mikResult != MIKResult.SUCCESS)
                {
                    log.Error("Failed to create & store BIOS password");
                    return mikResult;
                }
                return MIKResult.SUCCESS;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_STORE_BIOS_PASSWORD;
            }
        }

        public MIKResult RetrieveBiosPassword(ref string base64Password)
        {
            try
            {
                MIKBIOSPassword mikBIOSPassword = new MIKBIOSPassword(mikSCCM);
                return mikBIOSPassword.RetrieveBiosPassword(ref base64Password);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_RETRIEVE_BIOS_PASSWORD;
            }
        }

        public MIKResult RetrieveBiosPassword(ref string base64Password, string collectionName)
        {
            try
            {
                MIKBIOSPassword mikBIOSPassword = new MIKBIOSPassword(mikSCCM);
                return mikBIOSPassword.RetrieveBiosPassword(ref base64Password, collectionName);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_RETRIEVE_BIOS_PASSWORD;
            }
        }

        // Store the IA certificate for PXE boot as a property in SCCM's CCM_SiteControlFile class
        // This can be retrieved using RetrievePropertyFromSCCM
        public MIKResult StoreIACertificate(string pfxPath, SecureString password)
        {
            try
            {
                MIKSiteControlFile mikSC = new MIKSiteControlFile(mikSCCM);
                return mikSC.StorePfxCertificateInSCCM("IACertificate", pfxPath, password);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        public MIKResult RetrieveIACertificate(out byte[] certificateBytes)
        {
            try
            {
                MIKSiteControlFile mikSC = new MIKSiteControlFile(mikSCCM);
                return mikSC.RetrievePfxCertificateFromSCCM("IACertificate", out certificateBytes);
            }
            catch (Exception e)
            {
                certificateBytes = null;
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        public MIKResult StoreIAPolicyVersion(string policyVersion)
        {
            try
            {
                MIKSiteControlFile mikSC = new MIKSiteControlFile(mikSCCM);
                return mikSC.StorePropertyInSCCM("IAPolicyVersion", policyVersion);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        public MIKResult UpdateIAPolicyVersion()
        {
            try
            {
                MIKSiteControlFile mikSC = new MIKSiteControlFile(mikSCCM);
                return mikSC.UpdatePropertyInSCCM("IAPolicyVersion");
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        public MIKResult RetrieveIAPolicyVersion(out string policyVersion)
        {
            try
            {
                MIKSiteControlFile mikSC = new MIKSiteControlFile(mikSCCM);
                return mikSC.RetrievePropertyFromSCCM("IAPolicyVersion", out policyVersion);
            }
            catch (Exception e)
            {
                // If the property was never set in SCCM, just return 0 for the policy version
                policyVersion = "0";
                log.Error("Exception occurred", e);
                return MIKResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }
    }
}
