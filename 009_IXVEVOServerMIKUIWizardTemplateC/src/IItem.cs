namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// An entry of the HEP manifest model: a group, a watched item or an option.
    /// </summary>
    public interface IItem
    {
        string Name { get; }
    }
}
