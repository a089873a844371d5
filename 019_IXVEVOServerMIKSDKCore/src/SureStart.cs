using IXVEVO.Server.MIK.Logger;
using System.Management;


namespace IXVEVO.Server.MIK.SDKCore
{
    #region SureStartPluginLogInventory

    /// <summary>
    /// Class for Sure Start Plugin Log Client Settings creation.
    /// </summary>
    internal class SureStartPluginLogInventory : MIKHardwareInventory
    {
        #region ClassConstants
        private static ILogger log;
        #endregion

        #region ClassConstructors
        /// <summary>
        /// Constructor of class to support Sure Start Plugin.
        /// </summary>
        public SureStartPluginLogInventory(MIKSCCM mikSCCM)
            : base(mikSCCM)
        {
            log = IXVEVO.Server.MIK.Logger.LogService.GetInstance();
            m_sLogReportingClassMOFFile = "SureStartLogReportingClass.mof";
            m_sLogDataClassMOFFile = "SureStartLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Sure Start Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_SureStartPluginLogEntry";
        }
        #endregion

    }
    
    #endregion SureStartPluginLogInventory

    /// <summary>
    /// Class for IXVEVO Device Guard Plugin Log.
    /// </summary>
    internal class DeviceGuardPluginLogInventory : MIKHardwareInventory
    {
        #region ClassConstants
        private static ILogger log;
        #endregion

        #region ClassConstructors
        /// <summary>
        /// Constructor of class to support IXVEVO Device Guard Plugin.
        /// </summary>
        public DeviceGuardPluginLogInventory(MIKSCCM mikSCCM)
            : base(mikSCCM)
        {
            log = IXVEVO.Server.MIK.Logger.LogService.GetInstance();
            m_sLogReportingClassMOFFile = "DeviceGuardLogReportingClass.mof";
            m_sLogDataClassMOFFile = "DeviceGuardLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Device Guard Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_DeviceGuardPluginLogEntry";
        }
        #endregion

    }


    #region PowerMgmtPluginLogInventory

    /// <summary>
    /// Class for Power Management Plugin Log Client Settings creation.
    /// </summary>
    internal class PowerMgmtPluginLogInventory : MIKHardwareInventory
    {
        #region ClassConstants
        private static ILogger log;
        #endregion

        #region ClassConstructors
        /// <summary>
        /// Constructor of class to support Power Management Plugin.
        /// </summary>
        public PowerMgmtPluginLogInventory(MIKSCCM mikSCCM)
            : base(mikSCCM)
        {
            log = IXVEVO.Server.MIK.Logger.LogService.GetInstance();
            m_sLogReportingClassMOFFile = "PowerMgmtLogReportingClass.mof";
            m_sLogDataClassMOFFile = "PowerMgmtLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Power Management Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_PowerMgmtPluginLogEntry";
        }
        #endregion

    }
    
    #endregion PowerMgmtPluginLogInventory

    #region ClientSecurityPluginLogInventory

    /// <summary>
    /// Class for Client Security Plugin Log Client Settings creation.
    /// </summary>
    internal class ClientSecurityPluginLogInventory : MIKHardwareInventory
    {
        #region ClassConstants
        private static ILogger log;
        #endregion

        #region ClassConstructors
        /// <summary>
        /// Constructor of class to support Client Security Plugin.
        /// </summary>
        public ClientSecurityPluginLogInventory(MIKSCCM mikSCCM)
            : base(mikSCCM)
        {
            log = IXVEVO.Server.MIK.Logger.LogService.GetInstance();
            m_sLogReportingClassMOFFile = "ClientSecurityLogReportingClass.mof";
            m_sLogDataClassMOFFile = "ClientSecurityLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Client Security Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_ClientSecurityPluginLogEntry";
        }
        #endregion

    }

    #endregion ClientSecurityPluginLogInventory

    #region TPMFirmwareUpdatePluginLogInventory

    /// <summary>
    /// Class for TPM Firmware Update Plugin Log Client Settings creation.
    /// </summary>
    internal class TPMFirmwareUpdatePluginLogInventory : MIKHardwareInventory
    {
        #region ClassConstants
        private static ILogger log;
        #endregion

        #region ClassConstructors
        /// <summary>
        /// Constructor of class to support TPM Firmware Update Plugin.
        /// </summary>
        public TPMFirmwareUpdatePluginLogInventory(MIKSCCM mikSCCM)
            : base(mikSCCM)
        {
            log = IXVEVO.Server.MIK.Logger.LogService.GetInstance();
            m_sLogReportingClassMOFFile = "TPMFirmwareUpdateLogReportingClass.mof";
            m_sLogDataClassMOFFile = "TPMFirmwareUpdateLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO TPM Firmware Update Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_TPMFirmwareUpdatePluginLogEntry";
        }
        #endregion
    }

    #endregion TPMFirmwareUpdatePluginLogInventory

    #region BCUPluginLogInventory

    /// <summary>
    /// Class for BCU Plugin Log Client Settings creation.
    /// </summary>
    internal class BCUPluginLogInventory : MIKHardwareInventory
    {
        #region ClassConstants
        private static ILogger log;
        #endregion

        #region ClassConstructors
        /// <summary>
        /// Constructor of class to support BCU Plugin.
        /// </summary>
        public BCUPluginLogInventory(MIKSCCM mikSCCM)
            : base(mikSCCM)
        {
            log = IXVEVO.Server.MIK.Logger.LogService.GetInstance();
            m_sLogReportingClassMOFFile = "BCULogReportingClass.mof";
            m_sLogDataClassMOFFile = "BCULogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO BCU Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_BCUPluginLogEntry";
        }
        #endregion

    }

    #endregion BCUPluginLogInventory
    
}
