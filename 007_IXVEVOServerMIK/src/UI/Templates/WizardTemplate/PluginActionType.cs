namespace IXVEVO.Server.MIK.UI.Templates.WizardTemplate
{
    /// <summary>
    /// The action named after the comma of the custom data string ("Create" or "Edit").
    /// </summary>
    public enum PluginActionType
    {
        CREATE,
        EDIT,
        INVALID_ACTION
    }
}
