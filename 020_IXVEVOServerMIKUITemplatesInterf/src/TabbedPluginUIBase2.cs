using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Abstract class, implements IPluginWizardUI. Define the behavior of tab based plugin GUIs
    /// </summary>
    public abstract class TabbedPluginUIBase2 : IPluginWizardUI
    {
        #region Fields
        /// <summary>
        /// Holds policy information for the plugin. Provides TabbedPlugin UI with access to policy information
        /// </summary>
        protected IPluginInformationManager pluginInfoManager;
        /// <summary>
        /// Constant defining whether this plugin supports revoke
        /// </summary>
        protected bool isRevokeSupported;
        /// <summary>
        /// Event handler delegate for NavigationTreeChanged
        /// </summary>
        protected NavigationTreeChangedHandler notifyNavigationTreeChanged;
        /// <summary>
        /// Event handler delegate for ClosePolicy
        /// </summary>
        protected ClosePolicyHandler notifyClosePolicy;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// TabbedPluginUIBase constructor
        /// </summary>
        public TabbedPluginUIBase2()
        {
            isRevokeSupported = false;
        }
        #endregion Constructors

        #region Events
        /// <summary>
        /// Event emitted from Client TabbedPluginUI when the tree structure needs to change. Propagated from PluginPage control
        /// </summary>
        public event NavigationTreeChangedHandler NavigationTreeChanged
        {
            add { notifyNavigationTreeChanged += value; }
            remove { notifyNavigationTreeChanged -= value; }
        }
        /// <summary>
        /// Delegate for view close policy event used by PluginGUI 
        /// </summary>
        public event ClosePolicyHandler ClosePolicy
        {
            add { notifyClosePolicy += value; }
            remove { notifyClosePolicy -= value; }
        }
        #endregion Events

        protected bool editPolicy          = false;
        protected bool taskSequencePolicy  = false;
        protected bool bottomNavigationRequired = true;
        /// <summary>
        /// Returns the number of pages
        /// </summary>
        public int PagesCount
        {
            get
            {
                return navController.PageControls.Count;
            }
        }

        #region Properties
        /// <summary>
        /// To fetch the plugin information manager
        /// </summary>
        public virtual IPluginInformationManager PluginDataManager
        {
            get
            {
                PopulatePluginDictionaryFromUI();

                return pluginInfoManager;
            }
        }
        
        /// <summary>
        /// Gets List of PluginSummaryData with summary data(define what you want to show in summary page). The returned value is populated in the summary page. Each plugin has to implement this method.
        /// </summary>
        public virtual List<WPFUserControls.PluginSummaryData> SummaryPageData
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the list of <group name, population method> pairs. Each plugin has to implement this method.
        /// </summary>
        public virtual Dictionary<string, string> SummaryGroups
        {
            get
            {
                return summaryGroups;
            }
        }
        /// <summary>
        /// Gets the summary Data dictionary to be used in the summary view
        /// </summary>
        /// <remarks>
        /// Each plugin needs to implement this method if they intend to provide summary information
        /// </remarks>
        public abstract Dictionary<string, Object> SummaryDataDictionary
        {
            get;
        }
        /// <summary>
        /// Gets the information about the plugin start page
        /// </summary>
        public virtual PluginStartupPageInfo StartPageInfo
        {
            get
            {
                return null;
            }
        }
        public bool IsRevoked
        {
            get { if (IsRevokeSupported) return pluginInfoManager.Unmanage; else return false; }
            set { if (IsRevokeSupported) pluginInfoManager.Unmanage = value; }
        }

        protected Dictionary<string, string> summaryGroups = new Dictionary<string, string>();
        protected NavigationController2 navController = null;
        public abstract bool BiosPasswordRequired
        {
            get;
        }

        public NavigationController2 NavigationController
        {
            get 
            {
                return navController;
            }
            set
            {
                navController = value;
            }
        }

        /// <summary>
        /// Gets the System.Windows.Forms.Control corresponding to the tab page for the given index.
        /// If the return value is null, no customer page is returned.
        /// </summary>
        public Control GetTabPageControl(int index)
        {
            return null;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Populates the plugin property values based on the UI settings
        /// </summary>
        protected virtual void PopulatePluginDictionaryFromUI()
        {
            foreach (var v in navController.PageControls)
            {
                ITabbedPluginPage i = v as ITabbedPluginPage;
                if (i == null) continue;
                try
                {
                    i.PopulatePluginDictionaryFromUI(pluginInfoManager);
                }
                catch (Exception ex)
                {
                    LogService.GetInstance().Error(string.Format("Failed to load {0} policy data from UI.", PluginTitle), ex);
                }
            }
        }

        /// <summary>
        /// Populates the UI values based on the plugin property values
        /// </summary>
        /// <param name="pluginInformationManager">IPluginInformation Manager object</param>
        protected virtual void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            pluginInfoManager = pluginInformationManager;

            // Verify dictionary of each FeatureType doesn't miss key-value pair
            foreach (var featureType in pluginInfoManager.SupportedFeatureList)
            {
                Dictionary<string, Object> defaultDictionary = pluginInfoManager.GetDefaultDictionary(featureType);
                Dictionary<string, Object> loadedDictionary = pluginInfoManager.GetDictionary(featureType);

                bool validate = PluginHelper.ValidateDictionaryData(defaultDictionary, loadedDictionary);
                
                if (!validate)
                {
                    LogService.GetInstance().Error(string.Format("MIK SDK {0} plugin properties dictionary validation failed due to missing key-value pair.", PluginTitle));
                    PluginHelper.updateDictionaryData(defaultDictionary, loadedDictionary);
                }
            }

            foreach (var v in navController.PageControls)
            {
                ITabbedPluginPage i = v as ITabbedPluginPage;
                if (i == null) continue;
                try
                {
                    i.PopulateUIFromPluginDictionary(pluginInfoManager);
                }
                catch (Exception ex)
                {
                    LogService.GetInstance().Error(string.Format("Failed to load {0} policy data from dictionary.", PluginTitle), ex);
                }
            }
        }

        /// <summary>
        /// To return the dictionary comparer used by the single check lock feature.
        /// </summary>
        public virtual DictionaryCompareHandler DictionaryComparer
        {
            get { return null; }
        }

        /// <summary>
        /// Call to UI plugin to update BIOS password in settings page.
        /// </summary>
        public virtual string BaselineBiosPassword
        {
            set
            {
                FeatureType firstType = default(FeatureType);
                try
                {
                    firstType = SupportedFeatureList[0];
                }
                catch {
                    return;
                }

                if (firstType == default(FeatureType)) return;

                Dictionary<string, object> dict = pluginInfoManager[firstType];
                dict["withPassword"] = value;
            }
        }

        /// <summary>
        /// To fetch the featureType (DaaS, ClientSecurity) supported by this plugin.
        /// </summary>
        public List<FeatureType> SupportedFeatureList
        {
            get { return pluginInfoManager.SupportedFeatureList; }
        }

        /// <summary>
        /// Callback method to launch when a feature dictionary is changed.
        /// </summary>
        /// <param name="featureType">Callback with which featureType is changed.</param>
        /// <param name="featureDictionary">Callback with the feature type corresponding dictionary</param>
        protected virtual void FeatureDictionaryChanged(FeatureType featureType, Dictionary<string, object> featureDictionary)
        {
            PopulateUIFromPluginDictionary(pluginInfoManager);
        }


        #endregion
        #region Abstract Methods and Properties
         

        /// <summary>
        /// List of TabPages that define plugin behavior
        /// </summary>
        public virtual List<System.Windows.Controls.Control> TabPages
        {
            get {return null;}
        }

        public bool IsRevokeSupported
        {
            get
            {
                return isRevokeSupported;
            }
        }

        public bool IsEditPolicy 
        { 
            get
            {
                return editPolicy;
            }

            set
            {
                editPolicy = value;
            }
        }

        public bool IsBottomNavigationRequired
        {
            get
            {
                return bottomNavigationRequired;
            }
            set
            {
                bottomNavigationRequired = value;
            }
        }

        public bool IsTaskSequencePolicy
        {
            get
            {
                return taskSequencePolicy;
            }
            set
            {
                taskSequencePolicy = value;
            }
        }

        public abstract Image PluginImage
        {
            get;
        }
        public abstract string PluginTitle
        {
            get;
        }

        #endregion

    }
}
