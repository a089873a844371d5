/*
 * Same two members and names as the JSON contract; LocalAccessKey registers it as a Mapster
 * target.
 */
using System.Runtime.Serialization;

namespace IXVEVO.Server.MIK.SDKCore.Helper.QR
{
    [DataContract]
    public class KeyEnrollmentDataUriContract
    {
        [DataMember(Name = "ADGroupName")]
        public string ADGroupName { get; set; }

        [DataMember(Name = "KeyFileName")]
        public string KeyFileName { get; set; }
    }
}
