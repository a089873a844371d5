using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>   
    /// This interface defines all properties that needs to be implemented by a plugin.
    /// </summary>
    public interface IPluginWizardUI
    {
        /// <summary>
        /// Title of the plugin
        /// </summary>
        string PluginTitle { get; }
        /// <summary>
        /// Information about the plugin start page.
        /// </summary>
        PluginStartupPageInfo StartPageInfo { get; }
        /// <summary>
        /// Gives the plugin image
        /// </summary>
        Image PluginImage { get; }
        /// <summary>
        /// Number of pages to be plugged into the navigation view
        /// </summary>
        int PagesCount { get; }
        /// <summary>
        /// DataManager instance implementing IPluginInformationManager interface for managing plugin information.
        /// </summary>
        IPluginInformationManager PluginDataManager { get; }
        /// <summary>
        /// Gets the list of <group name, population method> pairs. Each plugin has to implement this method.
        /// </summary>
        Dictionary<string, string> SummaryGroups { get; }
        /// <summary>
        /// Gets the Data that need to be shown in grid view section.
        /// Each plugin has to implement this method.
        /// </summary>
        Dictionary<string, Object> SummaryDataDictionary { get; }
        /// <summary>
        /// Gets List of PluginSummaryData with summary data(define what you want to show in summary page). The returned value is populated in the summary page. Each plugin has to implement this method.
        /// </summary>
        List<WPFUserControls.PluginSummaryData> SummaryPageData { get; }
        /// <summary>
        /// Drafting with Adapter in Mind... ITabPageNavigationNotifier implementation for all the pages. To retrieve corresponding tab control given index. 
        /// </summary>
        /// <param name="index"> Index which has tab control to retrieve</param>
        /// <returns> Tab Control corresponding to index. If return value is null, no customer page is returned.</returns>
        Control GetTabPageControl(int index);
        /// <summary>
        /// To hold plugin pages details
        /// </summary>
        NavigationController2 NavigationController { get; set; }
        /// <summary>
        /// To unmanage corresponding policy. (Property can be get and set.)
        /// </summary>
        bool IsRevoked { get; set; }
        /// <summary>
        /// To fetch the plugin supports revoke or not
        /// </summary>
        bool IsRevokeSupported { get; }
        /// <summary>
        /// To compare two feature dictionaries, especially useful for single-check lock feature.
        /// </summary>
        DictionaryCompareHandler DictionaryComparer { get; }
        /// <summary>
        ///  Delegate for navigation tree change event used by PluginGUI
        /// </summary>
        event NavigationTreeChangedHandler NavigationTreeChanged;
        /// <summary>
        /// Delegate for view close policy event used by PluginGUI 
        /// </summary>
        event ClosePolicyHandler ClosePolicy;
        /// <summary>
        /// To fetch whether bios password required or not
        /// </summary>
        bool BiosPasswordRequired { get; }
        /// <summary>
        /// To fetch the bios passowrd - The bios password has to move to the "DaaS" dictionary rather than from dictionary.
        /// </summary>
        string BaselineBiosPassword { set; }
        /// <summary>
        /// To fetch featureType (DaaS, ClientSecurity) supported by this plugin.
        /// </summary>
        List<FeatureType> SupportedFeatureList { get; }
        /// <summary>
        /// To distinguish between edit/create mode.
        /// </summary>
        bool IsEditPolicy { get; set; }
        /// <summary>
        /// To fetch whether bottom navigation required or not
        /// </summary>
        bool IsBottomNavigationRequired { get; set; }
        /// <summary>
        /// To fetch whether its TS or non-TS policy
        /// </summary>
        bool IsTaskSequencePolicy { get; set; }
    }
}
