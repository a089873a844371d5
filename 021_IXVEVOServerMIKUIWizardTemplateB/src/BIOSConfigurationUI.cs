/*
 * Defines the BIOS Configuration policy wizard as a single navigation node holding
 * BIOSConfigurationPage, with a BCUInformationManager that keeps the plugin dictionary under
 * FeatureType.BCU. Every summary, save and validation goes through that page.
 * SummaryDataDictionary first copies the page's current selection into the dictionary,
 * PopulateUIFromPluginDictionary swaps in the given manager and loads the page from it, and
 * PostValidate and PreSavePolicyCheck both depend on Page.ValidateSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BCU
{
    /// <summary>
    /// BIOS Configuration policy wizard (created by name by PluginUIFactory): one page, BIOSConfigurationPage, whose
    /// selected settings are kept as BCUData entries of the BCU dictionary in BCUInformationManager.
    /// </summary>
    public class BIOSConfigurationUI : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        private const string PageTitle = "BIOS Configuration";
        private const FeatureType featureType = FeatureType.BCU;

        public BIOSConfigurationUI()
        {
            // Revocation is allowed for this policy. The one node has no parent or children, so
            // the wizard shows a single page.
            isRevokeSupported = true;
            navController = new NavigationController2();
            navController.Nodes.Add(new NavigationNode2
            {
                Parent = null,
                Children = null,
                Title = PageTitle,
                Icon = IXVEVO.Server.MIK.UI.Properties.Resources.bios_config_logo,
                PageControl = new BIOSConfigurationPage()
            });
            // The constructor's manager is subscribed to FeatureDictionaryChanged; a manager
            // passed in later replaces it.
            pluginInfoManager = new BCUInformationManager(featureType);
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;
        }

        /// <summary>
        /// The page is found as the first page control; as returns null if that control is some
        /// other type.
        /// </summary>
        private BIOSConfigurationPage Page => navController.PageControls[0] as BIOSConfigurationPage;

        /// <summary>
        /// Saving this policy always asks for a BIOS password.
        /// </summary>
        public override bool BiosPasswordRequired => true;

        public override Image PluginImage => IXVEVO.Server.MIK.UI.Properties.Resources.bios_config_logo;

        public override string PluginTitle => PageTitle;

        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                // The dictionary is refreshed from the page first, so the summary shows unsaved
                // edits. A shallow copy is returned, so changes by the caller do not reach the
                // manager.
                PopulatePluginDictionaryFromUI();
                return new Dictionary<string, object>(pluginInfoManager[featureType]);
            }
        }

        public override List<WPFUserControls.PluginSummaryData> SummaryPageData => Page.GetSummaryPageData();

        /// <summary>
        /// Replaces the BCU settings of the dictionary with the page's selection; other entries (Unmanage, withPassword) stay.
        /// </summary>
        protected override void PopulatePluginDictionaryFromUI()
        {
            try
            {
                // A null result from the page counts as no selection, which together with the
                // clear below leaves no BCU settings.
                Dictionary<string, object> settings = new Dictionary<string, object>(Page.GeneratePluginDictionaryFromUI() ?? new Dictionary<string, object>());
                ((BCUInformationManager)pluginInfoManager).ClearAllBCUData();
                // After the BCU entries are cleared, each page setting is written by key. An
                // exception is only logged, which can leave the dictionary cleared but not
                // refilled.
                Dictionary<string, object> pluginDictionary = pluginInfoManager[featureType];
                foreach (KeyValuePair<string, object> setting in settings)
                {
                    pluginDictionary[setting.Key] = setting.Value;
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Failed to populate the MIK SDK BIOS Configuration plugin properties dictionary data.", ex);
            }
        }

        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            // The given manager replaces the current one before the page reads its BCU dictionary.
            pluginInfoManager = pluginInformationManager;
            Page.LoadUIFromPluginDictionary(pluginInformationManager[featureType]);
        }

        public bool PreInitialise(string currentTabPageName)
        {
            return true;
        }

        /// <summary>
        /// Leaving the page applies the same check as saving.
        /// </summary>
        public bool PostValidate(string tabPageName, out string message)
        {
            return PreSavePolicyCheck(out message);
        }

        public bool PreSavePolicyCheck(out string errorMessage)
        {
            errorMessage = string.Empty;
            // A single invalid value fails the whole check with one generic message.
            if (!Page.ValidateSettings())
            {
                errorMessage = "One or more selected BIOS settings have a value that does not match the format the setting requires.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every setting ID maps to the same title because there is only one page.
        /// </summary>
        public string GetTabPageTitleFromSettingID(string settingID)
        {
            return PageTitle;
        }
    }
}
