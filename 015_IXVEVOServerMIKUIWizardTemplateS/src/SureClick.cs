using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.SureClick.Properties;
using WPFUserControls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureClick
{
    /// <summary>
    /// Configuration wizard plugin that lets the user activate Sure Click, force its enablement
    /// and prevent local users from disabling it.
    /// </summary>    
    public class SureClick : TabbedPluginUIBase2, ISummaryViewEditHandler
    {
        private static string lastSavedValue = "False";

        /// <summary>
        /// Static node names
        /// </summary>
        static class NodeName
        {
            public const string HPSureClick = "IXVEVO Sure Click";
        }        

        private Dictionary<string, dynamic> pluginDictionary;

        /// <summary>
        /// plugin properties dictionary data with key-value pair
        /// </summary>
        private Dictionary<string, object> pluginDefaultDictionaryData;

        /// <summary>
        /// Gets the image shown for the plugin.
        /// </summary>        
        public override System.Drawing.Image PluginImage
        {
            get
            {
                return IXVEVO.Server.MIK.UI.Properties.Resources.sureview_pluginui;
            }
        }

        /// <summary>
        /// Gets the title to be displayed to the user as the label for the plugin.
        /// </summary>
        /// <value>
        /// The plugin Title.
        /// </value>        
        public override string PluginTitle
        {
            get
            {
                return Properties.Resources.PluginTitle;
            }
        }

        /// <summary>
        /// Holds the values that need to be persisted on the Summary page.
        /// </summary>
        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                PopulatePluginDictionaryFromUI();
                Dictionary<string, object> temp = new Dictionary<string, object>();
                temp.Add("SureClickState", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.SureClick])["SureClickState"]);
                return temp;
            }
        }

        /// <summary>
        /// Populates the UI from Plugin Information Manager.
        /// </summary>
        /// <param name="plginInformationManager">The plgin information manager.</param>
        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager plginInformationManager)
        {
            this.pluginDictionary = plginInformationManager[FeatureType.SureClick];
            SureClickUI pluginUI = navController.PageControls[(int)PageIndex.SureClickPage] as SureClickUI;

            if (!PluginHelper.ValidateDictionaryData(pluginDefaultDictionaryData, pluginDictionary))
            {
                LogService.GetInstance().Error(String.Format("MIK SDK Sure Click plugin properties dictionary validation failed due to missing key-value pair."));
                PluginHelper.updateDictionaryData(pluginDefaultDictionaryData, pluginDictionary);
            }

            try
            {
                if (this.IsEditPolicy)
                {
                    // To disable the Activate button as soon as the policy is loaded so that a user can force enable or force disable if weird scenario occurs in which a user is trying to
                    // force enable while Sure click is in Pending Enabled State or is trying to force disable while Sure Click in Pending Disabled State
                    if (!(pluginDictionary["IsActivated"] == "False"))
                    {
                        if (lastSavedValue != pluginDictionary["IsActivated"])
                        {
                            pluginUI.EnableActivateSureClick = false;
                        }
                    }
                    else
                    {
                        pluginUI.EnableActivateSureClick = true;
                    }
                }
                else
                {
                    pluginUI.EnableActivateSureClick = true;
                }

                pluginUI.ActivateSureClick = pluginDictionary["IsActivated"];
                pluginUI.ForceEnablementHPSureClick = pluginDictionary["IsEnabled"];
                pluginUI.PreventDisableHPSureClick = pluginDictionary["AdvancedProtection"];
            }
            catch
            {
                LogService.GetInstance().Error(String.Format("Failed to fetch the MIK SDK Sure Click plugin properties dictionary data."));
            }
        }

        /// <summary>
        /// Holds the data that needs to be shown on summary page.
        /// </summary>
        public override List<PluginSummaryData> SummaryPageData
        {
            get
            {
                PopulatePluginDictionaryFromUI();
                SureClickUI pluginUI = navController.PageControls[(int)PageIndex.SureClickPage] as SureClickUI;

                return new List<PluginSummaryData>()
                {
                    new PluginSummaryData() { SettingID = "1", SettingGroupName = NodeName.HPSureClick, SettingName = Resources.activateSureClick, SettingValue = pluginUI.ActivateSureClick == "True" ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled },
                    new PluginSummaryData() { SettingID = "2", SettingGroupName = NodeName.HPSureClick, SettingName = Resources.ForceEnablement, SettingValue = pluginUI.ForceEnablementHPSureClick == "True" ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled },
                    new PluginSummaryData() { SettingID = "3", SettingGroupName = NodeName.HPSureClick, SettingName = Resources.PreventLocalUser, SettingValue = pluginUI.PreventDisableHPSureClick == "True" ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled }
                };
            }
        }

        /// <summary>
        /// This prop tells whether plugin requires authentication or not.
        /// </summary>
        public override bool BiosPasswordRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Function to get tab page title 
        /// </summary>
        public string GetTabPageTitleFromSettingID(string settingID)
        {
            return NodeName.HPSureClick;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SureClick" /> class.
        /// </summary>
        public SureClick()
        {
            pluginDictionary = new Dictionary<string, object>();
            pluginDefaultDictionaryData = new Dictionary<string, object>
            {
                { "IsActivated", "False" },
                { "IsEnabled", "True" },
                { "AdvancedProtection", "True" }
            };

            //Setting up the order of tabs to be loaded
            navController = new NavigationController2();

            navController.Nodes.Add(new NavigationNode2() {
                Title = NodeName.HPSureClick,
                Icon = IXVEVO.Server.MIK.UI.Properties.Resources.sureview_pluginui,
                PageControl = new SureClickUI(),
                Parent = null,
                Children = null
            });

            pluginInfoManager = new CommonInformationManager(FeatureType.SureClick, pluginDefaultDictionaryData);
            pluginInfoManager.SetDictionary(pluginDictionary, FeatureType.SureClick);
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;
            PopulateUIFromPluginDictionary(pluginInfoManager);
        }        

        /// <summary>
        /// Populates the Plugin Dictionary from UI..
        /// </summary>
        protected override void PopulatePluginDictionaryFromUI()
        {
            try
            {
                SureClickUI Ui = navController.PageControls[(int)PageIndex.SureClickPage] as SureClickUI;

                if (this.IsEditPolicy)
                {
                    lastSavedValue = Ui.ActivateSureClick;                    
                }

                pluginDictionary["IsActivated"] = Ui.ActivateSureClick;
                pluginDictionary["IsEnabled"] = Ui.ForceEnablementHPSureClick;
                pluginDictionary["AdvancedProtection"] = Ui.PreventDisableHPSureClick;
            }
            catch
            {
                LogService.GetInstance().Error(String.Format("Failed to populate the MIK SDK Sure Click plugin properties dictionary data."));
            }
        }

        string ISummaryViewEditHandler.GetTabPageTitleFromSettingID(string settingID)
        {
            return NodeName.HPSureClick;
        }

        /// <summary>
        /// Dictionary compare handler
        /// </summary>
        public override DictionaryCompareHandler DictionaryComparer
        {
            get
            {
                return TestSureClickDictForEquality;
            }
        }

        /// <summary>
        /// Test whether two SureClick dictionaries are equivalent
        /// </summary>
        static bool TestSureClickDictForEquality(Dictionary<string, object> dict1, Dictionary<string, object> dict2)
        {
            if (dict1.Count != dict2.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, object> kvp in dict1)
            {                
                dict2.TryGetValue(kvp.Key, out object value);
                if (value == null || !(value.Equals(kvp.Value)))
                {
                    if (kvp.Key == "TrustedSites")
                    {
                        string newValues = value as string;
                        string oldValues = kvp.Value as string;
                        string[] sites = newValues.Split(',');
                        List<string> newSites = new List<string>();
                        List<string> oldSites;
                        for (int i = 0; i < sites.Length; i++)
                        {
                            if (sites[i].Length > 0)
                            {
                                newSites.Add(sites[i]);
                            }
                        }
                        sites = oldValues.Split(',');
                        oldSites = new List<string>();
                        for (int i = 0; i < sites.Length; i++)
                        {
                            if (sites[i].Length > 0)
                            {
                                oldSites.Add(sites[i]);
                            }
                        }
                        newSites.Sort();
                        oldSites.Sort();
                        if (newSites.SequenceEqual(oldSites))
                        {
                            continue;
                        }
                    }
                    return false;
                }                
            }
            return true;
        }
    }
}
