/*
 * Gathers the plugins' display names as string constants in one static class, so every caller
 * spells each plugin's name the same way.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// These are const, so each value is copied into every assembly that uses it at compile time;
    /// changing one means rebuilding those assemblies too, or they keep the old text.
    /// </summary>
    public static class PluginNames
    {
        public const string SureStartPluginName = "Sure Start";
        public const string DeviceGuardPluginName = "Device Guard";
        public const string PowerMgmtPluginName = "Power Management";
        public const string ClientSecurityPluginName = "Client Security";
        public const string DeviceAccessManagerPluginName = "Device Access Manager";
        public const string TPMPluginName = "Trusted Platform Module";
        public const string BCUPluginName = "BIOS Configuration";
        public const string BIOSPasswordPluginName = "BIOS Password";
        public const string SureViewPluginName = "Sure View";
        public const string VelocityPluginName = "Velocity";
        public const string ConferencingKeyboardPluginName = "Collaboration Keyboard";
        public const string AudioPluginName = "Audio";
        public const string P21ProvisionPluginName = "Security Provisioning";
        /// <summary>
        /// Several constant names here do not match their values, so choose a constant by its value
        /// when adding a new use.
        /// </summary>
        public const string HEPPluginName = "IXVEVO Sure Run";
        public const string PlatformRecovery = "IXVEVO Sure Recover";
        public const string SureClickPluginName = "Sure Click";
        public const string HPImageAssistantName = "Image Assistant";
        public const string SureShieldPluginName = "Sure Sense";
        public const string ProgrammableKeyPluginName = "Programmable Key";
        public const string TimeOfFlightPluginName = "Time Of Flight";
        public const string ZLightStudio = "Z Light Studio";
    }
}
