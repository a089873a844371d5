/*
 * Holds the group name and file name that KeyEnrollmentModulus maps to a contract.
 */
namespace IXVEVO.Server.MIK.SDKCore.Helper.QR
{
    internal class KeyEnrollmentData
    {
        public string ADGroupName { get; set; }

        public string KeyFileName { get; set; }
    }
}
