namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// The answer of CredentialValidator2 for a credential combination about to be added to a policy.
    /// </summary>
    public enum CredentialValidationResult
    {
        SUCCESS,
        INVALID,
        DUPLICATE,
        PRIMARY_PRESENT_ALONE,
        PRIMARY_PRESENT_IN_COMBINATION
    }
}
