/*
 * Builds a single-page wizard plugin that keeps one setting, stored under the key
 * ActivateDeviceGuard as the string "Enable" or "Disable". The constructor creates one navigation
 * node holding a DeviceGuardPage and registers the default dictionary with a
 * CommonInformationManager. It then fills the page from the manager's dictionary.
 * PopulateUIFromPluginDictionary turns the stored string into the page's boolean, and
 * PopulatePluginDictionaryFromUI writes it back. SummaryPageData refreshes the dictionary from the
 * page before building its single summary row. Every path finds the page at PageControls[0], which
 * the constructor adds.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace IXVEVO.Server.MIK.UIWizardTemplate.DeviceGuard
{
    public class DeviceGuard2 : TabbedPluginUIBase2, ISummaryViewEditHandler
    {
        #region Privatre Fields

        /// <summary>
        /// Replaced by whatever the manager returns for featureType each time the UI is populated;
        /// later writes from the page go into that dictionary.
        /// </summary>
        private Dictionary<string, object> pluginDictionary;
        private FeatureType featureType;
        const string ActivateDeviceGuard = "ActivateDeviceGuard";
        /// <summary>
        /// Given to the information manager and used to fill in missing keys, so an absent setting
        /// falls back to Enable.
        /// </summary>
        private Dictionary<string, object> pluginDefaultDictionaryData;        

        public override bool BiosPasswordRequired => true;
        public override System.Drawing.Image PluginImage
        {
            get { return IXVEVO.Server.MIK.UIWizardTemplate.DeviceGuard.Properties.Resources.device_guard; }
        }

        public override string PluginTitle => NodeName.HPDeviceGuard;

        public override Dictionary<string, object> SummaryDataDictionary => throw new NotImplementedException();

        #endregion Private Fields

        #region ctor

        public DeviceGuard2()
        {
            pluginDictionary = new Dictionary<string, object>();
            featureType = FeatureType.MikSDK2;            
            pluginDefaultDictionaryData = new Dictionary<string, object>()
            {
                {ActivateDeviceGuard, "Enable"}
            };

            // creating navigation content            
            navController = new NavigationController2();            
            NavigationNode2 deviceGuardNode = new NavigationNode2
            {
                Parent = null,
                Children = null,
                Title = NodeName.HPDeviceGuard,
                Icon = Properties.Resources.device_guard,
                PageControl = new DeviceGuardPage()
            };
            // The node must be added before the call at the end of the constructor, because
            // PopulateUIFromPluginDictionary looks the page up at PageControls[0].
            navController.Nodes.Add(deviceGuardNode);            
            pluginInfoManager = new CommonInformationManager(FeatureType.MikSDK2, pluginDefaultDictionaryData);            
            pluginInfoManager.SetDictionary(pluginDictionary, FeatureType.MikSDK2);
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;
            PopulateUIFromPluginDictionary(pluginInfoManager);
        }

        #endregion ctor
        protected override void PopulatePluginDictionaryFromUI()
        {
            try
            {
                // Maps the page's boolean to the stored string: true becomes Enable and false
                // becomes Disable.
                string value = (navController.PageControls[0] as DeviceGuardPage).ActivateDeviceGuard ? "Enable" : "Disable";
                pluginDictionary[ActivateDeviceGuard] = value;                               
            }
            catch
            {

            }
        }

        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager plginInformationManager)
        {
            pluginDictionary = plginInformationManager[featureType];
            var userControl = navController.PageControls[0] as DeviceGuardPage;
            // When a default key is missing, the failure is logged and the default values are
            // applied through PluginHelper before the lookup below reads ActivateDeviceGuard.
            if (!PluginHelper.ValidateDictionaryData(pluginDefaultDictionaryData, pluginDictionary))
            {
                //logging missing key-value pair and restoring to default dictionary value
                LogService.GetInstance().Error(string.Format("MIK SDK Device Guard plugin properties dictionary validation failed due to missing key-value pair."));
                PluginHelper.updateDictionaryData(pluginDefaultDictionaryData, pluginDictionary);
            }
            try
            {                
                // Only the exact string Enable activates the page, so Disable, or enable in lower
                // case, leaves it deactivated. A missing key or a non-string value throws into the
                // catch and is only logged, and the page keeps its previous state.
                string activateDeviceGuard = (dynamic)pluginDictionary[ActivateDeviceGuard];
                userControl.ActivateDeviceGuard = (activateDeviceGuard == "Enable") ? true : false;                
            }
            catch
            {
                LogService.GetInstance().Error(string.Format("Failed to fetch the MIK SDK Device Guard plugin properties dictionary data."));
            }
        }       

        /// <summary>
        /// Returns the same group title for every setting ID, since the plugin has one page and one
        /// setting.
        /// </summary>
        public string GetTabPageTitleFromSettingID(string settingID)
        {
            string title ="";
            title = NodeName.HPDeviceGuard;
            return title;
        }

        public override List<WPFUserControls.PluginSummaryData> SummaryPageData
        {
            get
            {                
                // The dictionary is refreshed from the page first, so the stored value matches the
                // row shown.
                PopulatePluginDictionaryFromUI();
                var deviceGuardPage = (navController.PageControls[0] as DeviceGuardPage);
                return new List<WPFUserControls.PluginSummaryData>()
                    {
                  new WPFUserControls.PluginSummaryData
                        {
                            SettingID = ActivateDeviceGuard,
                            SettingGroupName = NodeName.HPDeviceGuard,
                            SettingName = IXVEVO.Server.MIK.UIWizardTemplate.DeviceGuard.Properties.Resources.SummaryStr1,
                            SettingValue = (deviceGuardPage.ActivateDeviceGuard) ? Properties.Resources.Enabled_Opt : Properties.Resources.Disabled_Opt,                            
                                          
                        }
                    };
            }
        }
        private static class NodeName
        {
            public const string HPDeviceGuard = "Microsoft Device Guard";
        }
    }
}
