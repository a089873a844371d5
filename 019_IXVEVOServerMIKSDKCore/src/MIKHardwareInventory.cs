/*
 * Prepares Configuration Manager hardware inventory for a family of log types. A factory picks one
 * subclass per feature type, and each subclass fills in the names of its MOF resources, its client
 * settings and its class search string. The methods then act through the Configuration Manager
 * provider: they import an embedded MOF as an inventory report, merge a data class into
 * configuration.mof between marker comments, switch the hardware inventory client agent on or off,
 * and create client settings and deploy them to a collection. The report ID constant ties imported
 * reports to the agent configuration that the client settings enable.
 */
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Instrumentation;
using static IXVEVO.Server.MIK.Common.EnumPolicy;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Abstract, so instances come from subclasses such as those built in CreateInventory, whose
    /// constructors set the MOF and naming fields that the getters below read.
    /// </summary>
    public abstract class MIKHardwareInventory : MIKClientSettings
    {
        #region Logger Variable

        /// <summary>
        /// Static, so every construction of this class or a subclass reassigns the one shared
        /// logger from LogService.GetInstance.
        /// </summary>
        private static ILogger log;

        #endregion

        #region Local Variables

        /// <summary>
        /// Supplies the connection in ImportInventoryReport and runs the settings query in
        /// DeployCustomClientSettings.
        /// </summary>
        private MIKSCCM mikSCCM;
        /// <summary>
        /// Default inbox path; a registry value can override it, and its environment variables are
        /// expanded in GetHardwareInventoryInboxPath.
        /// </summary>
        private string sHardwareInventoryInboxPath = @"%ProgramW6432%\Microsoft Configuration Manager\inboxes\clifiles.src\hinv";
        /// <summary>
        /// Used as the default report ID in ImportInventoryReport and as the report ID of the agent
        /// configuration built in CreateCustomClientSettings, so both refer to the same report.
        /// </summary>
        public const string sHardwareInventoryReportID = "{00000000-0000-0000-0000-000000000001}";
        private const string sConfigurationFile = "configuration.mof";
        /// <summary>
        /// Path of configuration.mof. The existence check reads it, and
        /// AddDataClassToConfigurationMOF both reads and rewrites it.
        /// </summary>
        private string sConfigurationFilePath = "";
        /// <summary>
        /// Marker comments that delimit each extension block AddDataClassToConfigurationMOF writes;
        /// they are matched case-insensitively.
        /// </summary>
        private string sExtensionStartTag = "//<<START IXVEVO MIK EXTENSION>>";
        private string sExtensionEndTag = "//<<END IXVEVO MIK EXTENSION>>";
        /// <summary>
        /// Set by subclass constructors; if a name is null, the matching path getter logs an error
        /// and returns null.
        /// </summary>
        protected string m_sLogReportingClassMOFFile;
        protected string m_sLogDataClassMOFFile;
        /// <summary>
        /// Set by subclass constructors to a class declaration line, the kind of text
        /// AddDataClassToConfigurationMOF takes as sSearchClassString.
        /// </summary>
        public string m_sWMIClassNameSearchString;
        public string m_sLogClientSettingsName;

        #endregion

        #region Constructor

        public MIKHardwareInventory(MIKSCCM mikSCCM) : base(mikSCCM)
        {
            log = LogService.GetInstance();
            this.mikSCCM = mikSCCM;
        }
        #endregion

        #region Public Methods

        //Factory method to create desired target inventory type instance
        public static MIKHardwareInventory CreateInventory(HardwareInventoryFeatureType hardwareInventoryFeatureType, MIKSCCM mikSCCM)
        {
            // Maps each supported feature type to its subclass. Any other value yields null, so
            // callers must check the result before using it.
            switch (hardwareInventoryFeatureType)
            {
                case HardwareInventoryFeatureType.SS_AUDIT_LOG:
                    return new SSAuditLogInventory(mikSCCM);
                case HardwareInventoryFeatureType.IPM_PLUS_LOG:
                    return new IPMPlusLogInventory(mikSCCM);
                case HardwareInventoryFeatureType.SURE_START_PLUGIN_LOG:
                    return new SureStartPluginLogInventory(mikSCCM);
                case HardwareInventoryFeatureType.DEVICE_GUARD_PLUGIN_LOG:
                    return new DeviceGuardPluginLogInventory(mikSCCM);
                case HardwareInventoryFeatureType.POWER_MGMT_PLUGIN_LOG:
                    return new PowerMgmtPluginLogInventory(mikSCCM);
                case HardwareInventoryFeatureType.CLIENT_SECURITY_PLUGIN_LOG:
                    return new ClientSecurityPluginLogInventory(mikSCCM);
                case HardwareInventoryFeatureType.TPM_FIRMWARE_UPDATE_PLUGIN_LOG:
                    return new TPMFirmwareUpdatePluginLogInventory(mikSCCM);
                case HardwareInventoryFeatureType.BCU_PLUGIN_LOG:
                    return new BCUPluginLogInventory(mikSCCM);
                default:
                    return null;
            }
        }
        #endregion

        #region Private Methods

        private string GetHardwareInventoryInboxPath()
        {
            // Check for custom CAS inbox path
            string customHardwareInventoryInboxPath = WinRegistry.Read(RegistryHive.LocalMachine, @"SOFTWARE\IXVEVO\MIK\Paths", "HardwareInventoryInboxPath");

            string sHrdwrInvntryInbxPath = sHardwareInventoryInboxPath;

            // A registry value, when present, replaces the default path. Either way the
            // environment variables are expanded afterwards, so %ProgramW6432% becomes the 64-bit
            // Program Files folder.
            if (customHardwareInventoryInboxPath != null)
            {
                sHrdwrInvntryInbxPath = customHardwareInventoryInboxPath;
            }
            log.Info($"sHardwareInventoryInboxPath = {sHrdwrInvntryInbxPath}");


            sHrdwrInvntryInbxPath = Environment.ExpandEnvironmentVariables(sHrdwrInvntryInbxPath);

            log.Info($"Hardware Inventory Inbox Path = {sHrdwrInvntryInbxPath}");
            return sHrdwrInvntryInbxPath;
        }

        /// <summary>
        /// Reports whether the stored configuration file path names an existing file, and logs
        /// either outcome.
        /// </summary>
        public bool CheckForExistenceofConfigurationMOFFile()
        {
            if (!File.Exists(sConfigurationFilePath))
            {
                log.Error($"Configuration file \"{sConfigurationFilePath}\" doesn't exist");
                return false;
            }
            else
            {
                string strinfo = $"Configuration file \"{sConfigurationFilePath}\" exists";
                log.Info(strinfo);
                return true;
            }
        }

        /// <summary>
        /// Writes the embedded data class MOF at sDataClassPath into configuration.mof inside a
        /// marker block. If an existing block already contains sSearchClassString, that block is
        /// replaced, so running the method again does not duplicate the class; otherwise a new
        /// block is appended. It returns false when reading either source fails, but exceptions
        /// from the later writes are not caught here.
        /// </summary>
        public bool AddDataClassToConfigurationMOF(string sSearchClassString, string sDataClassPath)
        {
            string sConfigurationFileData = null;
            string sDataClassFileData = null;
            string sNewConfigurationFileData = null;
            string sCustomStartTag = null;
            string sCustomEndTag = null;
            int nSearchIndex;
            int nStartTagIndex;
            int nEndTagIndex;    
            
           

                log.Info($"Adding Data Class present at \"{sDataClassPath}\" to configuration.mof");
                // Any exception while reading configuration.mof or the resource produces false.
                try
            {
                StreamReader reader = new StreamReader(sConfigurationFilePath);
                sConfigurationFileData = reader.ReadToEnd();
                reader.Close();

                sDataClassFileData = Resource.GetEmbeddedResourceStreamData(sDataClassPath);
                if (sDataClassFileData == null)
                {
                    log.Error($"Unable to retrieve embedded resource MOF file \"{sDataClassPath}\"");
                    return false;
                }
            }
                catch (Exception)
                {
                    log.Error($"Unable to retrieve embedded resource MOF file \"{sDataClassPath}\"");
                    return false;
                }
            

            // Scans marker blocks left to right; each pass looks for the next start tag and the
            // next end tag at or after nSearchIndex.
            nSearchIndex = 0;
            while (nSearchIndex < sConfigurationFileData.Length)
            {
                nStartTagIndex = sConfigurationFileData.IndexOf(sExtensionStartTag, nSearchIndex, StringComparison.CurrentCultureIgnoreCase);
                nEndTagIndex = sConfigurationFileData.IndexOf(sExtensionEndTag, nSearchIndex, StringComparison.CurrentCultureIgnoreCase);
                if (nStartTagIndex != -1 && nEndTagIndex != -1)
                {
                    sCustomStartTag = sExtensionStartTag + "\n";
                    sCustomEndTag = sExtensionEndTag + "\n";


                    // Searches for the class string only between the start tag and the start of
                    // the end tag, so a match elsewhere in the file does not count.
                    int nClassIndex = sConfigurationFileData.IndexOf(sSearchClassString, nStartTagIndex, nEndTagIndex - nStartTagIndex, StringComparison.CurrentCultureIgnoreCase);
                    if (nClassIndex >= 0)
                    {
                        // Removes the whole block, from the start tag's first character through
                        // the end tag's last, then inserts at the same offset: start tag, newline,
                        // data class text, end tag, newline. For example, with the start tag at 40
                        // and the end tag at 90, the characters from 40 to 90 plus the end tag's
                        // length are removed, and the new block begins at 40.
                        sNewConfigurationFileData = sConfigurationFileData.Remove(nStartTagIndex, nEndTagIndex - nStartTagIndex + sExtensionEndTag.Length);
                        sNewConfigurationFileData = sNewConfigurationFileData.Insert(nStartTagIndex, sCustomStartTag);
                        sNewConfigurationFileData = sNewConfigurationFileData.Insert(nStartTagIndex + sCustomStartTag.Length, sDataClassFileData);
                        sNewConfigurationFileData = sNewConfigurationFileData.Insert(nStartTagIndex + sCustomStartTag.Length + sDataClassFileData.Length, sCustomEndTag);

                        StreamWriter writer = new StreamWriter(sConfigurationFilePath);
                        writer.Write(sNewConfigurationFileData);
                        writer.Close();
                        return true;
                    }
                    else
                    {
                        // This block holds another class, so it stays unchanged and the scan
                        // resumes just after its end tag.
                        nSearchIndex = nEndTagIndex + sExtensionEndTag.Length;
                    }
                }
                else
                {
                    // No complete pair of tags remains, so the scan ends with nSearchIndex equal
                    // to the file length.
                    nSearchIndex = sConfigurationFileData.Length;
                }
            }

            // Reached only when no block held the class. nSearchIndex equals the file length here,
            // because the loop stops only at or past it and a block's end never exceeds it, so the
            // new block is appended. For example, a 100-character file without tags gets newline,
            // start tag, newline, data, newline, end tag, newline from offset 100.
            sCustomStartTag = "\n" + sExtensionStartTag + "\n";
            sCustomEndTag = "\n" + sExtensionEndTag + "\n";
            sNewConfigurationFileData = sConfigurationFileData.Insert(nSearchIndex, sCustomStartTag);
            sNewConfigurationFileData = sNewConfigurationFileData.Insert(nSearchIndex + sCustomStartTag.Length, sDataClassFileData);
            sNewConfigurationFileData = sNewConfigurationFileData.Insert(sNewConfigurationFileData.Length, sCustomEndTag);

            // Overwrites configuration.mof with the complete new text.
            StreamWriter _writer = new StreamWriter(sConfigurationFilePath);
            _writer.Write(sNewConfigurationFileData);
            _writer.Close();
            return true;

        }

        /// <summary>
        /// Writes the given status into the Flags property of the Hardware Inventory Agent client
        /// component for each SccmFileType value from UPGRADE to DEFAULT_VALUE inclusive, saving
        /// each with Put.
        /// </summary>
        public ReturnType EnableOrDisableHardwareInventoryClientAgent(ConnectionManagerBase connection, string sSiteCode, HardwareInventoryStatus enableDisableFlag)
        {
            if (enableDisableFlag == HardwareInventoryStatus.DISABLE)
                log.Info("Disabling the Hardware Inventory Client Agent");
            else
                log.Info("Enabling the Hardware Inventory Client Agent");

            try
            {
                for (int i = (int)SccmFileType.UPGRADE; i <= (int)SccmFileType.DEFAULT_VALUE; i++)
                {
                    // The object path identifies the component by file type, item type, site code
                    // and item name; the site code is inserted exactly as given.
                    string sSccmClientCompItem = $"SMS_SCI_ClientComp.FileType={i},ItemType='Client Component',SiteCode='{sSiteCode}',ItemName='Hardware Inventory Agent'";
                    IResultObject sccmClientComp = connection.GetInstance(sSccmClientCompItem);
                    HardwareInventoryStatus hardwareInventoryAgentStatus = enableDisableFlag;
                    // Flags receives the enum's integer as a plain decimal string; for example, an
                    // enum value of 1 becomes "1".
                    sccmClientComp["Flags"].StringValue = ((int)enableDisableFlag).ToString("D");
                    sccmClientComp.Put();
                }

                return ReturnType.SUCCESS;
            }
            catch (SmsException e)
            {
                // Only SmsException is caught, and other exceptions reach the caller. File types
                // already saved keep their new flags.
                log.Error("Exception occurred while enabling/disabling hardware inventory client agent", e);
                return ReturnType.FAILURE;
            }
        }

        /// <summary>
        /// Imports the embedded MOF text at sMOFFilePath through the SMS_InventoryReport method
        /// ImportInventoryReport. By default it uses the shared report ID and imports both the
        /// class and the report. A StatusCode of 0 means success; any other code, a missing
        /// resource or any exception gives FAILURE.
        /// </summary>
        public ReturnType ImportInventoryReport(string sSiteCode, string sMOFFilePath, string sInventoryReportID = sHardwareInventoryReportID, InventoryImportType importOption = InventoryImportType.BOTH_CLASS_AND_REPORT)
        {
            string sMOFFileData = null;
            try
            {
                sMOFFileData = Resource.GetEmbeddedResourceStreamData(sMOFFilePath);
                if (sMOFFileData == null)
                {
                    log.Error($"Unable to retrieve embedded resource MOF file \"{sMOFFilePath}\"");
                    return ReturnType.FAILURE;
                }
            }
            catch (Exception)
            {
                log.Error($"Unable to retrieve embedded resource MOF file \"{sMOFFilePath}\"");
                return ReturnType.FAILURE;
            }

            // Takes its connection from mikSCCM, unlike
            // EnableOrDisableHardwareInventoryClientAgent and CreateCustomClientSettings, which
            // receive one as an argument.
            ConnectionManagerBase connection = mikSCCM.GetConnectionObject();

            try
            {
                // The method's in-parameters are the report ID, the import option cast to uint,
                // and the full MOF text.
                Dictionary<string, object> inParams = new Dictionary<string, object>();
                inParams["InventoryReportID"] = sInventoryReportID;
                inParams["ImportType"] = (uint)importOption;
                inParams["MofBuffer"] = sMOFFileData;

                IResultObject result = connection.ExecuteMethod("SMS_InventoryReport", "ImportInventoryReport", inParams);
                uint returnStatus = (uint)result["StatusCode"].IntegerValue;
                if (returnStatus == 0)
                {
                    log.Info($"ImportInventoryReport for file {sMOFFilePath} succeed");
                    return ReturnType.SUCCESS;
                }
                else
                {
                    log.Error($"ImportInventoryReport for file {sMOFFilePath} failed with error code:{returnStatus} ");
                    return ReturnType.FAILURE;
                }
            }
            catch (Exception e)
            {
                log.Error($"Failed to execute ImportInventoryReport for file {sMOFFilePath}", e);
                return ReturnType.FAILURE;
            }
        }

        /// <summary>
        /// Creates a new SMS_ClientSettings object named sClientSettingsName. Its single agent
        /// configuration enables hardware inventory for the shared report ID, with MIF collection
        /// from local and remote sources and the schedule string shown. An SmsException is logged
        /// and gives FAILURE.
        /// </summary>
        public ReturnType CreateCustomClientSettings(ConnectionManagerBase connection, string sClientSettingsName)
        {
            log.Info($"Creating custom client settings with name \"{sClientSettingsName}\"");

            try
            {
                // The agent configuration is an embedded object and is not saved on its own; it is
                // stored through the client settings' Put below.
                IResultObject invAgentConfigInst = connection.CreateEmbeddedObjectInstance("SMS_HardwareInventoryAgentConfig");
                invAgentConfigInst["InventoryReportID"].StringValue = sHardwareInventoryReportID;
                invAgentConfigInst["MIFCollection"].IntegerValue = (int)SccmMifCollection.LOCAL_AND_REMOTE_INVENTORY;
                invAgentConfigInst["Enabled"].IntegerValue = (int)HardwareInventoryStatus.ENABLE;
                invAgentConfigInst["Schedule"].StringValue = "0001200000100008";

                List<IResultObject> InventoryAgentConfigList = new List<IResultObject>();
                InventoryAgentConfigList.Add(invAgentConfigInst);

                IResultObject customClientSettingsInst = connection.CreateInstance("SMS_ClientSettings");
                customClientSettingsInst["Name"].StringValue = sClientSettingsName;
                customClientSettingsInst.SetArrayItems("AgentConfigurations", InventoryAgentConfigList);

                customClientSettingsInst.Put();

                log.Info("Saved custom client settings");
                return ReturnType.SUCCESS;
            }
            catch (SmsException e)
            {
                log.Info("Unable to apply custom client settings", e);
                return ReturnType.FAILURE;
            }
        }

        /// <summary>
        /// When bEnableFlag is true, assigns the client settings named sClientSettingsName to the
        /// target collection; when false, deletes that assignment. The settings are found by name
        /// among all SMS_ClientSettings objects.
        /// </summary>
        public ReturnType DeployCustomClientSettings(ConnectionManagerBase connection, string sClientSettingsName, string sTargetCollectionID, bool bEnableFlag = true)
        {
            log.Info($"Deploying custom client settings with name \"{sClientSettingsName}\" on collection id \"{sTargetCollectionID}\"");
            IResultObject sccmClientSettings;
            int nSettingsID = 0;

            try
            {
                string wqlSelectStringCustomClientSettings = "select * from SMS_ClientSettings";
                sccmClientSettings = mikSCCM.RunQuery(wqlSelectStringCustomClientSettings);
            }
            catch (Exception)
            {
                // A failed query returns FAILURE without logging.
                return ReturnType.FAILURE;
            }

            foreach (IResultObject client in sccmClientSettings)
            {
                string name = client["Name"].StringValue;

                // Uses an exact, case-sensitive name match, and the first match wins.
                if (name.Equals(sClientSettingsName))
                {
                    nSettingsID = client["SettingsID"].IntegerValue;
                    break;
                }
            }

            // A SettingsID of 0 means no match. Deploying then fails, while removing counts as
            // success because there is no assignment to delete.
            if (nSettingsID == 0)
            {
                if (bEnableFlag == true)
                {
                    log.Info("Please create the client settings before deploying it");
                    return ReturnType.FAILURE;
                }
                else
                {
                    return ReturnType.SUCCESS;
                }
            }

            try
            {
                if (bEnableFlag == true)
                {
                    // The new assignment links the settings ID to the collection ID and is saved
                    // on Put.
                    IResultObject newClientSettingsAssignment = connection.CreateInstance("SMS_ClientSettingsAssignment");
                    newClientSettingsAssignment["ClientSettingsID"].IntegerValue = nSettingsID;
                    newClientSettingsAssignment["CollectionID"].StringValue = sTargetCollectionID;
                    newClientSettingsAssignment.Put();
                    return ReturnType.SUCCESS;
                }
                else
                {
                    // The existing assignment is addressed by its key properties, the settings ID
                    // and the collection ID, and then deleted.
                    string sInstName = $"SMS_ClientSettingsAssignment.ClientSettingsID={nSettingsID},CollectionID='{sTargetCollectionID}'";
                    IResultObject ClientSettingsAssignment = connection.GetInstance(sInstName);
                    ClientSettingsAssignment.Delete();
                    return ReturnType.SUCCESS;
                }
            }
            catch (SmsException e)
            {
                log.Error("Exception occurred", e);
                return ReturnType.FAILURE;
            }

        }

        public string GetReportingClassMOFFilePath()
        {
            if (m_sLogReportingClassMOFFile != null)
            {
                return $"{typeof(MIKPlugin).Namespace}.MOFs.{m_sLogReportingClassMOFFile}";
            }
            else
            {
                log.Error($"MOF File \"{m_sLogReportingClassMOFFile}\" doesn't exist");
                return null;
            }
        }

        /// <summary>
        /// Uses the same scheme for the data class MOF; for IPMPlusLogInventory the name ends in
        /// ".MOFs.IPMPlusLogDataClass.mof".
        /// </summary>
        public string GetDataClassMOFFilePath()
        {
            if (m_sLogDataClassMOFFile != null)
            {
                return $"{typeof(MIKPlugin).Namespace}.MOFs.{m_sLogDataClassMOFFile}";
            }
            else
            {
                log.Error($"MOF File \"{m_sLogDataClassMOFFile}\" doesn't exist");
                return null;
            }
        }

        #endregion
    }
}
