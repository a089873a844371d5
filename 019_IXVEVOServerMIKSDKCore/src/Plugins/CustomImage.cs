/*
 * Location and credentials for a custom image source, each defaulting to empty.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    public class CustomImage
    {
        public string CustomLocationURL { get; set; } = string.Empty;

        public string Username { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;
    }
}
