namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// The delegate used by the IPluginDictionaryChangeNotifier.KeyValueChanged event
    /// </summary>
    /// <param name="paramKey">Plugin dictionary key whose value has changed</param>
    /// <param name="paramValue">The plugin dictionary value for the key passed</param>
    public delegate void NotifyHandler(string paramKey, object paramValue);
}
