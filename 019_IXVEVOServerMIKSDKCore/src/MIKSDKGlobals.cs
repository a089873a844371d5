/*
 * Shared constants for the SDK plus one lookup, GetHardwareInventoryFeatureType, which maps a
 * policy feature type to the hardware inventory log types that go with it.
 */
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.SDKCore
{
    public static class MIKSDKGlobals
    {
        /// <summary>
        /// Fixed counts named for progress bar steps. Because they are compile-time constants they
        /// are inlined into callers, so changing one means rebuilding every assembly that reads it.
        /// </summary>
        public const int savePolicyMsgCountForProgressBar = 2;
        public const int deployPolicyMsgCountForProgressBar = 1;
        public const int saveHardwareInventoryMsgCountForProgressBar = 1;
        public const int deployHardwareInventoryMsgCountForProgressBar = 1;

        public const int MinimumScriptExecutionTimeout = 600;
        /// <summary>
        /// Mutable static shared by the whole process and starting false; any code that sets it
        /// affects every later reader.
        /// </summary>
        public static bool IgnoreScriptExecutionTimeoutWarning = false;

        /// <summary>
        /// Registry subkey path; the constants below are value names read under it, not paths
        /// themselves.
        /// </summary>
        public const string sPathKey = @"SOFTWARE\IXVEVO\MIK\Paths";
        public const string sTemplatePathValue = "TemplatePath";
        public const string sSharedPathValue = "SharedPath";
        public const string sPluginLogPathValue = "ClientPluginLogPath";
        public const string sHardwareInventoryMOFPathValue = "HardwareInventoryMOFPath";
        public const string sHardwareInventoryInboxPathValue = "HardwareInventoryInboxPath";
        public const string sBaselinePrefixName = "IXVEVO MIK";

        public const string sIACertificateKey = "IACertificate";
        public const string sIAPolicyVersionKey = "IAPolicyVersion";

        /// <summary>
        /// Builds a new list on each call, so callers may change it freely. SURE_START_POLICY and
        /// POWER_MGMT_POLICY each give two types, the other listed policies with a plugin log give
        /// one, and DEVICE_ACCESS_MANAGER_POLICY, LID_LOCK_POLICY, BIOS_PASSWORD_POLICY and any
        /// unlisted value give an empty list, never null.
        /// </summary>
        public static List<HardwareInventoryFeatureType> GetHardwareInventoryFeatureType(FeatureType featureType)
        {
            List<HardwareInventoryFeatureType> hardwareInventoryTypes = new List<HardwareInventoryFeatureType>();
            switch (featureType)
            {
                case FeatureType.SURE_START_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.SURE_START_PLUGIN_LOG);
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.SS_AUDIT_LOG);
                    break;
                case FeatureType.DEVICE_GUARD_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.DEVICE_GUARD_PLUGIN_LOG);
                    break;
                case FeatureType.POWER_MGMT_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.POWER_MGMT_PLUGIN_LOG);
                    // Insertion order is kept: POWER_MGMT_POLICY yields POWER_MGMT_PLUGIN_LOG then
                    // IPM_PLUS_LOG.
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.IPM_PLUS_LOG);
                    break;
                case FeatureType.CLIENT_SECURITY_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.CLIENT_SECURITY_PLUGIN_LOG);
                    break;
                case FeatureType.TPM_FIRMWARE_UPDATE_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.TPM_FIRMWARE_UPDATE_PLUGIN_LOG);
                    break;
                case FeatureType.BCU_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.BCU_PLUGIN_LOG);
                    break;
                case FeatureType.SURE_VIEW_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.SURE_VIEW_PLUGIN_LOG);
                    break;
                case FeatureType.PROGRAMMABLE_KEY_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.PROGRAMMABLE_KEY_PLUGIN_LOG);
                    break;
                case FeatureType.TIME_OF_FLIGHT_POLICY:
                    hardwareInventoryTypes.Add(HardwareInventoryFeatureType.TIME_OF_FLIGHT_PLUGIN_LOG);
                    break;
                case FeatureType.DEVICE_ACCESS_MANAGER_POLICY:
                    // No logs are supported currently
                    break;
                case FeatureType.LID_LOCK_POLICY:
                    // No logs are supported currently
                    break;
                case FeatureType.BIOS_PASSWORD_POLICY:
                    // No logs are supported currently
                    break;
                default:
                    break;
            }
            return hardwareInventoryTypes;
        }
    }
}
