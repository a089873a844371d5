using System;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Enumeration for PluginOperation
    /// </summary>
    public enum PluginOperation
    {
        CREATE,
        EDIT,
        CLONE,
        DEPLOY
    }

    /// <summary>
    /// Enumeration for MIK Results
    /// </summary>
    public enum MIKResult
    {
        MIK_SUCCESS, // SUCCESS and MIK_SUCCESS swap places (see below) so that ToString() gives SUCCESS
        FAILED,
        INVALID_FEATURE_TYPE,
        INVALID_BASELINE_NAME,
        INVALID_POLICY_NAME,
        FAILED_TO_RETRIEVE_PATHS_FROM_REGISTRY,
        FAILED_TO_CONNECT_WITH_SCCM_SERVER,
        FAILED_TO_CREATE_BASELINE,
        FAILED_TO_CREATE_POLICY,
        FAILED_TO_MODIFY_POLICY,
        FAILED_TO_MODIFY_POLICY_AS_NO_POLICY_EXISTS,
        FAILED_TO_CLONE_POLICY,
        FAILED_TO_DEPLOY_POLICY,
        FAILED_TO_RETRIEVE_POLICY,
        FAILED_TO_ENABLE_COMPLIANCE_CLIENT_SETTINGS,
        FAILED_TO_DEPLOY_COMPLIANCE_CLIENT_SETTINGS,
        INVALID_COLLECTION_POOL,
        SAME_BASELINE_ALREADY_EXISTS,
        SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS,
        INVALID_INVENTORY_FEATURE_TYPE,
        INVALID_SITE_CODE,
        FAILED_TO_GET_MOF_FILE,
        FAILED_TO_ADD_DATA_CLASS_MOF_FILE,
        FAILED_TO_IMPORT_MOF_FILE,
        FAILED_TO_CREATE_CUSTOM_CLIENT_SETTINGS,
        FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS,
        BIOS_PASSWORD_NOT_YET_SET,
        BCU_NOT_INSTALLED,
        UNABLE_TO_RETRIEVE_PASSWORD_UTILITY,
        UNABLE_TO_INVOKE_PASSWORD_UTILITY,
        TIMEOUT_OCCURRED_WHILE_CREATING_PASSWORD,
        FAILED_TO_CREATE_BIOS_PASSWORD,
        FAILED_TO_STORE_BIOS_PASSWORD,
        FAILED_TO_RETRIEVE_BIOS_PASSWORD,
        FAILED_TO_STORE_CERTIFICATE,
        FAILED_TO_RETRIEVE_CERTIFICATE,
        FAILED_TO_STORE_KEY,
        INVALID_CERTIFICATE,
        FAILED_TO_STORE_PROPERTY,
        FAILED_TO_RETRIEVE_PROPERTY,
        FAILED_TO_CREATE_TASK_SEQUENCE_PACKAGE,
        FAILED_TO_DEPLOY_TASK_SEQUENCE,
        FAILED_CREATE_TASK_SEQUENCE_STEP,
        FAILED_TO_DISTRIBUTE_TASK_SEQUENCE,
        UPDATE_NOT_REQUIRED,

        // Names other parts use for the members above; their order keeps ToString() giving the original names.
        Success = SUCCESS,
        OK = SUCCESS,
        MIK_OK = SUCCESS,
        RESULT_SUCCESS = SUCCESS,
        MIK_ERR_UNKNOWN_EXCEPTION = FAILED,
        MIK_ERR_INVALID_FEATURE = INVALID_FEATURE_TYPE,
        PluginNotFound = FAILED_TO_RETRIEVE_POLICY,
        SUCCESS = MIK_SUCCESS
    }

    public enum P21Commands
    {
        // Names other parts use stand beside the member they mean. Their order keeps ToString() giving the
        // original name (the stored rule values and the plugins' string compares use it).
        NONE = 0,
        CreatePackage = INITIAL_PROVISION,
        Create_Config = INITIAL_PROVISION,
        P21ProvArtifactsCommand = INITIAL_PROVISION,
        INITIAL_PROVISION = 1,
        P21ProvArtifactsOnlyCommand = UPDATE_PROVISION,
        UPDATE_PROVISION = 2,
        DE_PROVISION = 3,
        PLATFORM_RESET = DE_PROVISION
    }

    public enum P21Certificate
    {
        // Aliases ordered so that ToString() gives the original name.
        SIGNING_KEY_CERT = SIGN,
        SigningKey = SIGN,
        SIGN = 1,
        KEK_CERT = KEY_ENFORCEMENT,
        KEY_ENFORCEMENT = 2,
        KeyEndorsement = KEY_ENFORCEMENT
    }

    public enum InventoryImportType
    {
        CLASS_ONLY = 1,
        REPORT_ONLY,
        BOTH_CLASS_AND_REPORT
    }

    public enum PRProvisionType
    {
        CUSTOM_RECOVERY_ENVIRONMENT = 1,
        CUSTOM_OS_IMAGE = 2,
        CONFIGURATION_DATA = 4,
        TRIGGER_RECOVERY_DATA = 8,
        SCHEDULE_RECOVERY_DATA = 16,
    }

    public enum PRAgentRecoveryImageLocation
    {
        // Aliases ordered so that ToString() gives the original name.
        HP_WEBSITE = IXVEVO,
        IXVEVO = 0,
        Internet = IXVEVO,
        DSAHPAddresss = IXVEVO,
        CUSTOM = 1,
        CUSTOM_SITE = CUSTOM,
        Custom = CUSTOM,
        CustomUrl = CUSTOM,
        Local = 2,
    }

    public enum PRRecoveryEnvironmentLocation
    {
        // Aliases ordered so that ToString() gives the original name.
        HP = IXVEVO,
        HP_WEBSITE = IXVEVO,
        IXVEVO = 0,
        CUSTOM = 1,
        Local = 2,
    }

    public enum PRRecoveryImageLocation
    {
        // Aliases ordered so that ToString() gives the original name.
        HP = IXVEVO,
        IXVEVO = 0,
        Internet = IXVEVO,
        CUSTOM = 1,
        CUSTOM_SITE = CUSTOM,
        Custom = CUSTOM,
        Local = 2,
        CREATESOFTPAQ = 3,
    }

    [Flags]
    public enum PRBIOSConfigurationFlags : uint
    {
        ENABLE_NETWORK_BASED_RECOVERY = 0x00000001,
        ENABLE_WIFI = 0x00000002,
        ENABLE_MOBILE_DEVICE = 0x00000004,
        ENABLE_RECOVERY_SECURE_STORAGE = 0x00000008,
        SECURE_ERASE_UNIT = 0x00000010,
        RESERVED = 0x00000020,
        ENFORCE_ROLLBACK_PREVENTION = 0x00000040
    }

    [Flags]
    public enum PRREConfigurationFlags : uint
    {
        OS_ONLY = 0x00000000,
        INCLUDE_DRDVD = 0x00000001,
        CORPBASIC = 0x00000004,
        WOLF_SECURITY = 0x00000020,
        ENFORCE_ROLLBACK_PREVENTION = 0x00000040
    }

    public enum PRDayOfTheWeek
    {
        None = INVALID_DAY, // ordered so that ToString() gives INVALID_DAY
        INVALID_DAY = 0,
        SUNDAY = 0x00000001,
        MONDAY = 0x00000002,
        TUESDAY = 0x00000004,
        WEDNESDAY = 0x00000008,
        THURSDAY = 0x00000010,
        FRIDAY = 0x00000020,
        SATURDAY = 0x00000040,
        EVERY_WEEK = 0x00000080
    }
    
     public enum PropertyAccessMode
     {
         // Aliases ordered so that ToString() gives the original name (the plugins store and compare it).
         ReadOnly = RD_ONLY,
         RD_ONLY = 1,
         WriteOnly = WR_ONLY,
         WR_ONLY = 2,
         ReadWrite = RD_WR,
         RD_WR = 3,
         STORE_ONLY = 4,
         RWV = STORE_ONLY // the BIOS password page's plain-text password copies: stored for GetBaselinePassword, never written
     }
}
