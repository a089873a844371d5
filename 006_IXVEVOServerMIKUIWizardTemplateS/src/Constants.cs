/*
 * Holds three display texts for event policies as shared static fields, read without creating an
 * instance.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.SureStart
{
    class Constants
    {
        public Constants()
        {
        }
        public static string eventpolicylogonly = "Log Event Only";
        public static string eventpolicypoweroff = "Log Event and power off system";
        public static string eventpolicynotifyuser = "Log Event and notify user";
    }
}
