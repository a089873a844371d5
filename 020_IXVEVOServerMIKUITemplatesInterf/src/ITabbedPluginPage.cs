namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Subclasses will need to interact with this interface in order to be a used with ITabbedPluginWizardUI
    /// Adding controls to the UserControl that is SubClassed limits the UI options somewhat and customization, 
    /// so this interface was created
    /// </summary>
    public interface ITabbedPluginPage
    {
        /// <summary>
        /// Implementing Class's Method that is responsible for populating UI values from plugin dictionary
        /// </summary>
        void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager);

        /// <summary>
        /// Implementing Class's Method that is responsible for populating plugin dictionary values from UI
        /// </summary>
        void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager);
    }
}
