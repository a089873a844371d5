namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Implementing this interface by the TabbedPlugin UI will lead to the settings tab publishing
    /// change events whenever the plugin property dictionary values are altered.
    /// </summary>
    /// <remarks>Implementing this interface has negative performance impact given the amount of
    /// communication being done in event firing.
    /// </remarks>
    public interface IPluginDictionaryChangeNotifier
    {
        /// <summary>
        /// Notification event to be broadcasted when a Plugin dictionary property is altered
        /// </summary>
        /// <param name="paramKey">Dictionary key that is changed</param>
        /// <param name="paramValue">Dictionary Value for the key passed</param>
        event NotifyHandler KeyValueChanged;
    }
}
