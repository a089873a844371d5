namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    /// <summary>
    /// Value kinds of the add-on properties a plugin stores (MIKPlugin.addOnPluginPropertiesStoreList values).
    /// </summary>
    internal static class PropertyValueType
    {
        public const int STRING = 1;
    }

    /// <summary>
    /// Lists a plugin property can be put on; the add-on store list is the only one used.
    /// </summary>
    internal enum PluginListType
    {
        PLGLIST_TYPE_ADDONLYMGMT = 1
    }
}
