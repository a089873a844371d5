/*
 * Alternative contract with lowercase DataMember names for a URI-style payload; it has no
 * KeyEnrollmentData or AADRevocation member.
 */
using System.Runtime.Serialization;

namespace IXVEVO.Server.MIK.SDKCore.Helper.QR
{
    [DataContract]
    public class DeepLinkObjectUriContract
    {
        [DataMember(Name = "ver")]
        public string Ver { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "keyid")]
        public string KeyId { get; set; }

        [DataMember(Name = "keyalgo")]
        public string KeyAlgo { get; set; }

        /// <summary>
        /// Named PrivateKey here but serialized as "pvtkey", unlike the PvtKey member in the other
        /// two payload types.
        /// </summary>
        [DataMember(Name = "pvtkey")]
        public string PrivateKey { get; set; }

        [DataMember(Name = "keyexp")]
        public string KeyExp { get; set; }

        [DataMember(Name = "keyname")]
        public string KeyName { get; set; }

        [DataMember(Name = "keybkupen")]
        public string KeyBkupEn { get; set; }

        [DataMember(Name = "canmodkeybkup")]
        public string CanModKeyBkup { get; set; }

        [DataMember(Name = "canexport")]
        public string CanExport { get; set; }
    }
}
