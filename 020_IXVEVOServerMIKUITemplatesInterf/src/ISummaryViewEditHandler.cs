namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Interface to handle the summary view edit events of a selected setting
    /// </summary>
    public interface ISummaryViewEditHandler
    {
        /// <summary>
        /// Returns the tab page equivalent to the selected setting id
        /// </summary>
        /// <param name="settingID">The setting ID whose edit is required</param>
        /// <returns>The tab page to which corresponds to the setting ID</returns>
        string GetTabPageTitleFromSettingID(string settingID);
    }
}
