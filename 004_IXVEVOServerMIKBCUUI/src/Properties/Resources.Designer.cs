namespace IXVEVO.Server.MIK.BCU.UI.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings (public: the BIOS configuration page reads it).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("IXVEVO.Server.MIK.BCU.UI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not set.
        /// </summary>
        public static string BIOS_SETTING_NOT_SET
        {
            get { return ResourceManager.GetString("BIOS_SETTING_NOT_SET", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Certificate files (*.cer;*.crt;*.pem;*.der;*.pfx;*.p12)|*.cer;*.crt;*.pem;*.der;*.pfx;*.p12|All files (*.*)|*.*.
        /// </summary>
        public static string BROWSE_FILTER_CERTIFICATE
        {
            get { return ResourceManager.GetString("BROWSE_FILTER_CERTIFICATE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to JSON files (*.json)|*.json|All files (*.*)|*.*.
        /// </summary>
        public static string BROWSE_FILTER_JSON
        {
            get { return ResourceManager.GetString("BROWSE_FILTER_JSON", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export of the preboot Wi-Fi settings to "{0}" failed: {1}.
        /// </summary>
        public static string ERR_EXPORT_PREBOOT_WIFI_SETTINGS_FAILED
        {
            get { return ResourceManager.GetString("ERR_EXPORT_PREBOOT_WIFI_SETTINGS_FAILED", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import of the preboot Wi-Fi settings from "{0}" failed: {1}.
        /// </summary>
        public static string ERR_IMPORT_PREBOOT_WIFI_SETTINGS_FAILED
        {
            get { return ResourceManager.GetString("ERR_IMPORT_PREBOOT_WIFI_SETTINGS_FAILED", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Preboot Wi-Fi profile priority description.
        /// </summary>
        public static string PREBOOT_WIFI_PROFILE_PRIORITY_DESC
        {
            get { return ResourceManager.GetString("PREBOOT_WIFI_PROFILE_PRIORITY_DESC", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Preboot Wi-Fi profile priority skip.
        /// </summary>
        public static string PREBOOT_WIFI_PROFILE_PRIORITY_SKIP
        {
            get { return ResourceManager.GetString("PREBOOT_WIFI_PROFILE_PRIORITY_SKIP", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Preboot Wi-Fi profile priority title.
        /// </summary>
        public static string PREBOOT_WIFI_PROFILE_PRIORITY_TITLE
        {
            get { return ResourceManager.GetString("PREBOOT_WIFI_PROFILE_PRIORITY_TITLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Preboot Wi-Fi template prompt.
        /// </summary>
        public static string PREBOOT_WIFI_TEMPLATE_PROMPT
        {
            get { return ResourceManager.GetString("PREBOOT_WIFI_TEMPLATE_PROMPT", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Prompt clear profile.
        /// </summary>
        public static string PROMPT_CLEAR_PROFILE
        {
            get { return ResourceManager.GetString("PROMPT_CLEAR_PROFILE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable.
        /// </summary>
        public static string SETTING_DISABLE
        {
            get { return ResourceManager.GetString("SETTING_DISABLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable.
        /// </summary>
        public static string SETTING_ENABLE
        {
            get { return ResourceManager.GetString("SETTING_ENABLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Boot order.
        /// </summary>
        public static string lblBootOrder
        {
            get { return ResourceManager.GetString("lblBootOrder", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Boot order help text.
        /// </summary>
        public static string lblBootOrderHelpText
        {
            get { return ResourceManager.GetString("lblBootOrderHelpText", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Device skip help text.
        /// </summary>
        public static string lblDeviceSkipHelpText
        {
            get { return ResourceManager.GetString("lblDeviceSkipHelpText", resourceCulture); }
        }
    }
}
