/*
 * Defines integer-backed enums for statuses, feature and log types, setting types and commands,
 * plus a small struct that pairs a name with a unique id. FeatureType gives each feature a fixed
 * number and lets several names share that number. HardwareInventoryFeatureType numbers its log
 * types on a separate scheme.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// DISABLE is 0, so a default-initialized value reads as disabled.
    /// </summary>
    public enum HardwareInventoryStatus
    {
        DISABLE = 0,
        ENABLE
    }
    /// <summary>
    /// Feature numbers here differ from FeatureType: BCU_PLUGIN_LOG is 10 while BCU_POLICY is 8, so
    /// casting 10 into FeatureType gives SURE_VIEW_POLICY.
    /// </summary>
    public enum HardwareInventoryFeatureType
    {
        SS_AUDIT_LOG = 1,
        IPM_PLUS_LOG,
        SURE_START_PLUGIN_LOG,
        DEVICE_GUARD_PLUGIN_LOG,
        POWER_MGMT_PLUGIN_LOG,
        CLIENT_SECURITY_PLUGIN_LOG,
        TPM_FIRMWARE_UPDATE_PLUGIN_LOG = 8,
        /// <summary>
        /// Implicit members count up from here: BIOS_PASSWORD_PLUGIN_LOG is 11 and
        /// TIME_OF_FLIGHT_PLUGIN_LOG is 20; no member has 7 or 9.
        /// </summary>
        BCU_PLUGIN_LOG = 10,
        BIOS_PASSWORD_PLUGIN_LOG,
        SURE_VIEW_PLUGIN_LOG,
        VELOCITY_PLUGIN_LOG,
        CONFERENCING_KEYBOARD_PLUGIN_LOG,
        AUDIO_PLUGIN_LOG,
        P21_PROVISION_PLUGIN_LOG,
        HEP_PLUGIN_LOG,
        CPR_PLUGIN_LOG,
        PROGRAMMABLE_KEY_PLUGIN_LOG,
        TIME_OF_FLIGHT_PLUGIN_LOG
    }
    public enum ComplianceSettingStatus
    {
        DISABLE = 0,
        ENABLE,
    }
    /// <summary>
    /// With no explicit values, BASELINE_PROPERTY is 0, the default, and BASELINE_ITEM is 1.
    /// </summary>
    public enum BaselineInputType
    {
        BASELINE_PROPERTY,
        BASELINE_ITEM
    }

    /// <summary>
    /// Do not change the enum values, because this is common for Baseline compliance and HPCMSWDProvider APIs. 
    /// </summary>
    public enum FeatureType
    {
        INVALID_POLICY = 0,

        SURE_START_POLICY = 1,

        DEVICE_GUARD_POLICY = 2,

        POWER_MGMT_POLICY = 3,

        CLIENT_SECURITY_POLICY =  4,

        DEVICE_ACCESS_MANAGER_POLICY = 5,

        TPM_FIRMWARE_UPDATE_POLICY = 6,

        /// <summary>
        /// No member takes 7 or 17, and 27 to 30 are also unused.
        /// </summary>
        BCU_POLICY = 8,

        BIOS_PASSWORD_POLICY = 9,

        SURE_VIEW_POLICY =  10,

        VELOCITY_POLICY = 11,

        CONFERENCING_KEYBOARD_POLICY = 12,

        AUDIO_POLICY = 13,

        P21_PROVISION_POLICY = 14,

        HEP_POLICY = 15,

        PLATFORM_RECOVERY_POLICY = 16,

        SURE_CLICK_POLICY = 18,

        IMAGE_ASSISTANT_POLICY = 19,

        HPIA_AUTOMATED_DRIVER_MANAGEMENT_POLICY = 20,

        HPIA_DRIVER_CONFIGURATION_POLICY = 21,

        SURE_SHIELD_POLICY = 22,

        PROGRAMMABLE_KEY_POLICY = 23,

        TIME_OF_FLIGHT_POLICY = 24,

        Z_LIGHT_STUDIO = 25,

        // Features other parts name that no member above stands for (their own values).
        LID_LOCK_POLICY = 26,
        CertificateManagement = 31,
        SecureBoot = 32,
        PasswordManager = 33,
        SingleSignOn = 34,
        SpareKey = 35,
        EarlyStageProtection = 36,
        PlatformConfiguration = 37,
        BIOSSettings = 38,
        HPCommunicationsAndAlert = 39,

        // Names other parts use for the members above.
        None = INVALID_POLICY,
        /// <summary>
        /// Aliases share their target's number, so Enum.Parse accepts any of these names, but
        /// ToString on such a value may return any name carrying that number.
        /// </summary>
        unknown = INVALID_POLICY,
        SURESTART = SURE_START_POLICY,
        BIOS = SURE_START_POLICY,
        DeviceGuard = DEVICE_GUARD_POLICY,
        MikSDK2 = DEVICE_GUARD_POLICY,
        POWER_MANAGEMENT = POWER_MGMT_POLICY,
        ClientSecurity = CLIENT_SECURITY_POLICY,
        CLIENTSEC = CLIENT_SECURITY_POLICY,
        CLIENT_SECURITY = CLIENT_SECURITY_POLICY,
        SecuritySetting = CLIENT_SECURITY_POLICY,
        TPMFirmwareUpgrade = TPM_FIRMWARE_UPDATE_POLICY,
        BCU = BCU_POLICY,
        BIOS_CONFIG = BCU_POLICY,
        BIOSPassword = BIOS_PASSWORD_POLICY,
        BiosPassword = BIOS_PASSWORD_POLICY,
        BiosAuth = BIOS_PASSWORD_POLICY,
        BiosPasswordConfig = BIOS_PASSWORD_POLICY,
        Sureview = SURE_VIEW_POLICY,
        Velocity = VELOCITY_POLICY,
        ConferencingKeyboardTemplate = CONFERENCING_KEYBOARD_POLICY,
        Audio = AUDIO_POLICY,
        P21 = P21_PROVISION_POLICY,
        P21Config = P21_PROVISION_POLICY,
        P21Configuration = P21_PROVISION_POLICY,
        BIOSPasswordManagementPlugin = P21_PROVISION_POLICY, // 022 ProvisioningPage keeps the P21 keys under it
        HP_CS_P21 = P21_PROVISION_POLICY,
        Security = P21_PROVISION_POLICY,
        SignInAndEnforcementKeys = P21_PROVISION_POLICY,
        PreBootAuthentication = P21_PROVISION_POLICY,
        HEP = HEP_POLICY,
        HP_CS_HEP = HEP_POLICY,
        SureRun = HEP_POLICY,
        PlatformRecovery = PLATFORM_RECOVERY_POLICY,
        HP_CS_PR = PLATFORM_RECOVERY_POLICY,
        OSRecovery = PLATFORM_RECOVERY_POLICY,
        SurerRecover = PLATFORM_RECOVERY_POLICY,
        SureClick = SURE_CLICK_POLICY,
        SURECLICK = SURE_CLICK_POLICY,
        HPImageAssistant = IMAGE_ASSISTANT_POLICY,
        SurreShield = SURE_SHIELD_POLICY,
        ZZSureShield = SURE_SHIELD_POLICY,
        ProgrammableKey = PROGRAMMABLE_KEY_POLICY,
        ProgrammableKeys = PROGRAMMABLE_KEY_POLICY,
        TimeOfFlight = TIME_OF_FLIGHT_POLICY,
        ZLightStudio = Z_LIGHT_STUDIO
    }

    /// <summary>
    /// Values start at 1, so a default-initialized value of 0 matches no member.
    /// </summary>
    public enum CISettingType
    {
        WQL_QUERY = 1,

        SCRIPT = 2
    }

    /// <summary>
    /// Implicit values run 0 to 4 in declaration order, DEACTIVATE_HEP being 0 and REBOOT_NOW 4, so
    /// inserting a member shifts every later number.
    /// </summary>
    public enum HEPCommand
    {
        DEACTIVATE_HEP,
        SUSPEND_HEP_UNTIL_NEXT_REBOOT,
        SUSPEND_HEP_UNTIL_RESUME_COMMAND,
        RESUME_HEP,
        REBOOT_NOW
    }

    /// <summary>
    /// Plain value struct; both strings are null in a default instance.
    /// </summary>
    public struct ConfigurationBaselineProperties
    {
        public string Name;
        public string UniqueID;
    }
}
