namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Class for all the constants used.
    /// </summary>
    public class Constants
    {
        #region Serialization and Deserialization Constants
        #region World Of PK Constants
        internal static int CustomItemsLimit = 10;

        /// <summary>
        /// Manifest name for Custom items
        /// </summary>
        internal const string CustomManifestName = "custom";
        
        /// <summary>
        /// Caption for Custom items
        /// replace {0} with the remaining number of Custom items
        /// </summary>
        internal const string CustomCategoryRemaining = "10 items max ({0} custom items remaining)";
        /// <summary>
        /// Credential name (Password)
        /// </summary>
        internal const string Password = "Password";
        /// <summary>
        /// Credential name (Fingerprint)
        /// </summary>
        internal const string FingerPrint = "Fingerprint";
        /// <summary>
        /// Credential name (Smart Card)
        /// </summary>
        internal const string SmartCard = "Smart Card";
        /// <summary>
        /// Credential name (Spare Key)
        /// </summary> 
        internal const string SpareKey = "Spare Key";
        /// <summary>
        /// Credential name (Contactless Card)
        /// </summary>
        internal const string ContactlessCard = "Contactless Card";
        /// <summary>
        /// Credential name (PIN)
        /// </summary>
        internal const string PIN = "PIN";
        /// <summary>
        /// Credential name (Proximity Card)
        /// </summary>
        internal const string ProximityCard = "Proximity Card";
        /// <summary>
        /// Credential name (Bluetooth)
        /// </summary>
        internal const string Bluetooth = "Bluetooth";
        /// <summary>
        /// Credential name (Virtual Smart Card)
        /// </summary>
        internal const string VirtualSmartCard = "Virtual Smart Card";
        /// <summary>
        /// Credential name (RSA SecureID)
        /// </summary>
        internal const string RSASecureID = "RSA SecureID";
        /// <summary>
        /// Credential name (No credential at all)
        /// </summary>
        internal const string NoCredential = "No credential at all";
        /// <summary>
        /// Credential name (Face)
        /// </summary>
        internal const string Face = "Face";

        #endregion

        #region HEP Constants
        /// <summary>
        /// File name of the manifest for watched items
        /// </summary> 
        internal const string ManifestFileName = "HEPManifest.xml";
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor for the Class
        /// </summary>
        public Constants() { }
        #endregion


    }
}
