/*
 * Holds the metadata strings copied into each QR payload and into the JSON that keys the
 * private-key encryption, with defaults for all but KeyName.
 */
namespace IXVEVO.Server.MIK.SDKCore.Helper
{
    public class LocalAccessKeyConfig
    {
        public string Version { get; set; } = "002";

        public string Type { get; set; } = "001";

        public string KeyExp { get; set; } = "0000000000";

        public string KeyBkupEn { get; set; } = "0";

        public string CanModKeyBkup { get; set; } = "0";

        public string CanExport { get; set; } = "0";

        public string KeyAlgo { get; set; } = "06";

        public string AADRevocation { get; set; } = "";

        /// <summary>
        /// Has no default; SaveQRFile uses it as the image file name.
        /// </summary>
        public string KeyName { get; set; }
    }
}
