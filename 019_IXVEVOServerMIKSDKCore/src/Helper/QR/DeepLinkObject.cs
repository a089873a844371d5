/*
 * Metadata model that GeneratePrivateKey serializes with Newtonsoft.Json; the resulting text
 * becomes part of the PBKDF2 password.
 */
using Newtonsoft.Json;

namespace IXVEVO.Server.MIK.SDKCore.Helper.QR
{
    public class DeepLinkObject
    {
        /// <summary>
        /// The Order values fix property order in that JSON, so reordering or renaming members
        /// changes the derived AES key. A rebuilt string would then no longer decrypt keys in
        /// existing QR codes.
        /// </summary>
        [JsonProperty(Order = 1)]
        public string KeyEnrollmentData { get; set; }

        [JsonProperty(Order = 2)]
        public string Ver { get; set; }

        [JsonProperty(Order = 3)]
        public string Type { get; set; }

        [JsonProperty(Order = 4)]
        public string KeyId { get; set; }

        [JsonProperty(Order = 5)]
        public string KeyAlgo { get; set; }

        [JsonProperty(Order = 6)]
        public string PvtKey { get; set; }

        [JsonProperty(Order = 7)]
        public string KeyExp { get; set; }

        [JsonProperty(Order = 8)]
        public string KeyName { get; set; }

        [JsonProperty(Order = 9)]
        public string KeyBkupEn { get; set; }

        [JsonProperty(Order = 10)]
        public string CanModKeyBkup { get; set; }

        [JsonProperty(Order = 11)]
        public string CanExport { get; set; }

        [JsonProperty(Order = 12)]
        public string AADRevocation { get; set; }
    }
}
