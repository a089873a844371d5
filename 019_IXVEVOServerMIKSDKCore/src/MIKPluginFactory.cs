/*
 * Maps a feature type to a newly created plugin for that feature, handing each plugin the same
 * MIKSCCM object and policy name. Feature types without a case get null instead of a plugin, so
 * callers must check the result.
 */
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.SDKCore.Plugins;

namespace IXVEVO.Server.MIK.SDKCore
{
    internal class MIKPluginFactory
    {
        /// <summary>
        /// The policy name defaults to empty, which lets callers that only need a plugin's provider
        /// details create one without naming a policy. An example is
        /// MIKPluginUnmanage.FillProviderInfo.
        /// </summary>
        public static MIKPlugin GetPlugin(MIKSCCM mikSCCM, FeatureType featureType, string sPolicyName = "")
        {
            switch (featureType)
            {
                case FeatureType.SURE_START_POLICY:
                    return new SureStartPlugin(mikSCCM, sPolicyName);
                case FeatureType.DEVICE_GUARD_POLICY:
                    return new DeviceGuardPlugin(mikSCCM, sPolicyName);
                case FeatureType.POWER_MGMT_POLICY:
                    return new PowerMgmtPlugin(mikSCCM, sPolicyName);
                case FeatureType.CLIENT_SECURITY_POLICY:
                    return new ClientSecurityPlugin(mikSCCM, sPolicyName);
                case FeatureType.TPM_FIRMWARE_UPDATE_POLICY:
                    return new TPMFirmwareUpdatePlugin(mikSCCM, sPolicyName);
                case FeatureType.DEVICE_ACCESS_MANAGER_POLICY:
                    return new DeviceAccessManagerPlugin(mikSCCM, sPolicyName);
                case FeatureType.BCU_POLICY:
                    return new BCUPlugin(mikSCCM, sPolicyName);
                case FeatureType.BIOS_PASSWORD_POLICY:
                    return new BIOSPasswordPlugin(mikSCCM, sPolicyName);
                case FeatureType.SURE_VIEW_POLICY:
                    return new SureViewPlugin(mikSCCM, sPolicyName);
                case FeatureType.VELOCITY_POLICY:
                    return new VelocityPlugin(mikSCCM, sPolicyName);
                case FeatureType.CONFERENCING_KEYBOARD_POLICY:
                    return new ConferencingKeyboardPlugin(mikSCCM, sPolicyName);
                case FeatureType.AUDIO_POLICY:
                    return new AudioPlugin(mikSCCM, sPolicyName);
                case FeatureType.P21_PROVISION_POLICY:
                    return new P21ProvisionPlugin(mikSCCM, sPolicyName);
                case FeatureType.HEP_POLICY:
                    return new HEPPlugin(mikSCCM, sPolicyName);
                case FeatureType.PLATFORM_RECOVERY_POLICY:
                    return new PlatformRecoveryPlugin(mikSCCM, sPolicyName);
                case FeatureType.SURE_CLICK_POLICY:
                    return new SureClickPlugin(mikSCCM, sPolicyName);
                case FeatureType.SURE_SHIELD_POLICY:
                    return new SureShieldPlugin(mikSCCM, sPolicyName);
                case FeatureType.PROGRAMMABLE_KEY_POLICY:
                    return new ProgrammableKeyPlugin(mikSCCM, sPolicyName);
                case FeatureType.TIME_OF_FLIGHT_POLICY:
                    return new TimeOfFlightPlugin(mikSCCM, sPolicyName);
            }

            // Any feature type not listed above ends up here. The caller gets null and no
            // exception.
            return null;
        }
    }

}
