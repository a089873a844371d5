/*
 * Groups three settable string properties as one object, with no logic.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    public class authStringProperties
    {
        public string actualBIOSName { get; set; }
        public string actualBIOSValue { get; set; }
        public string authString { get; set; }

    }
}
