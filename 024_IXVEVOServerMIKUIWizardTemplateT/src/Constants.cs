/*
 * Two internal string constants, visible only inside this assembly; ConfigKey's value is Wake.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight
{
    public static class Constants
    {
        internal const string ConfigKey = "Wake";
        internal const string ConfigurationPayload = "ConfigurationPayload";
    }
}
