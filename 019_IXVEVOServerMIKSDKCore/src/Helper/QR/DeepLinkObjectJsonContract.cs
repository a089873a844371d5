/*
 * Describes the QR payload text. SaveQRFile fills every member, including the encrypted PvtKey,
 * and serializes it with Newtonsoft.Json, which follows the JsonProperty Order values. The
 * DataMember names give the same member names to DataContract serializers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace IXVEVO.Server.MIK.SDKCore.Helper.QR
{
    [DataContract]
    public class DeepLinkObjectJsonContract
    {
        /// <summary>
        /// This member is a public field rather than a property, yet both Newtonsoft.Json and the
        /// DataContract serializers still include it. Its Order values match DeepLinkObject's, so
        /// both JSON texts list members in the same sequence.
        /// </summary>
        [DataMember(Name = "KeyEnrollmentData")]
        [JsonProperty(Order = 1)]
        public string KeyEnrollmentData;

        [DataMember(Name = "Ver")]
        [JsonProperty(Order = 2)]
        public string Ver { get; set; }

        [DataMember(Name = "Type")]
        [JsonProperty(Order = 3)]
        public string Type { get; set; }

        [DataMember(Name = "KeyId")]
        [JsonProperty(Order = 4)]
        public string KeyId { get; set; }

        [DataMember(Name = "KeyAlgo")]
        [JsonProperty(Order = 5)]
        public string KeyAlgo { get; set; }

        [DataMember(Name = "PvtKey")]
        [JsonProperty(Order = 6)]
        public string PvtKey { get; set; }

        [DataMember(Name = "KeyExp")]
        [JsonProperty(Order = 7)]
        public string KeyExp { get; set; }

        [DataMember(Name = "KeyName")]
        [JsonProperty(Order = 8)]
        public string KeyName { get; set; }

        [DataMember(Name = "KeyBkupEn")]
        [JsonProperty(Order = 9)]
        public string KeyBkupEn { get; set; }

        [DataMember(Name = "CanModKeyBkup")]
        [JsonProperty(Order = 10)]
        public string CanModKeyBkup { get; set; }

        [DataMember(Name = "CanExport")]
        [JsonProperty(Order = 11)]
        public string CanExport { get; set; }

        [DataMember(Name = "AADRevocation")]
        [JsonProperty(Order = 12)]
        public string AADRevocation { get; set; }
    }
}
