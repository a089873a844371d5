namespace IXVEVO.Server.MIK.BCU.UI
{
    public class Constants
    {
        // Minimum password length
        internal static int PasswordMinLength = 8;
    }
}
