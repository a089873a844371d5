/*
 * The kinds that an identity-authentication factor or parameter definition carries
 * (IAFactorDefinition, IAParameterDefinition): whether the factor is shown in the UI, how it is
 * secured, and whether a parameter holds a number or text.
 */
namespace IXVEVO.Server.MIK.UI
{
    public enum IAUISettingType
    {
        Yes
    }

    public enum IAFactorSecurityType
    {
        OPEN,
        INTERNAL,
        SECURE
    }

    public enum IAParameterType
    {
        NUMERIC,
        TEXT
    }
}
