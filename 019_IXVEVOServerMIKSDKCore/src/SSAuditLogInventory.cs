/*
 * Configures the shared hardware inventory logic for the Sure Start audit log by naming its
 * reporting and data class MOF resources, its client settings and its class search text.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Common;

namespace IXVEVO.Server.MIK.SDKCore
{
    class SSAuditLogInventory : MIKHardwareInventory
    {
        #region Logger Variable

        private static ILogger log;

        #endregion

        /// <summary>
        /// These fields are set in the constructor, so the base class path getters can read them as
        /// soon as CreateInventory returns the instance.
        /// </summary>
        public SSAuditLogInventory(MIKSCCM mikSCCM) : base(mikSCCM)
        {
            log = LogService.GetInstance();

            m_sLogReportingClassMOFFile = "SSAuditLogReportingClass.mof";
            m_sLogDataClassMOFFile = "SSAuditLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Sure Start Audit Log";
            m_sWMIClassNameSearchString = "Class HP_SureStartAuditLogEntry";
        }
    }
}
