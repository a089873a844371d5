/*
 * Presents a presence-aware (time-of-flight) settings page in a wizard and keeps a string
 * dictionary in step with that page's view model, which holds five on/off toggles and two interval
 * strings. The constructor builds the page, fills the dictionary from the UI, and hands it to an
 * information manager seeded with the defaults below. PopulateUIFromPluginDictionary reads the
 * manager's dictionary, repairs it against the defaults and builds a fresh view model from it.
 * PopulatePluginDictionaryFromUI writes the view model back as "On"/"Off" strings. Both summary
 * properties refresh the dictionary from the UI before they read the view model.
 */
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight.ViewModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight
{
    public sealed class TimeOfFlight : TabbedPluginUIBase2, ISummaryViewEditHandler
    {
        /// <summary>
        /// Values are dynamic so they can be compared to "On" and assigned to view-model strings
        /// without casts; PopulateUIFromPluginDictionary replaces this reference with the manager's
        /// dictionary.
        /// </summary>
        private Dictionary<string, dynamic> _pluginDictionary = new Dictionary<string, dynamic>();
        /// <summary>
        /// Serves two roles: it seeds the information manager, and it is the reference set used to
        /// validate and repair incoming dictionaries. Intervals are kept as strings such as "5",
        /// not numbers.
        /// </summary>
        private readonly Dictionary<string, object> _pluginDefaultDictionaryData = new Dictionary<string, object>
        {
            { "EnablePresenceAware", "Off" },
            { "Lock", "Off" },
            { "EnableLockWithExternalMonitor", "Off" },
            { "Wake", "Off" },
            { "EnableWakeWithExternalMonitor", "Off" },
            { "PreDimInterval", "5" },
            { "LockAfterDimInterval", "5" }
        };
        public TimeOfFlight()
        {
            navController = new NavigationController2();
            isRevokeSupported = true;
            // There is only one node, with no parent or children, and the rest of the class looks
            // up its page as PageControls[0].
            NavigationNode2 node1 = new NavigationNode2 { Parent = null, Children = null };
            node1.Title = Properties.Resources.PluginTitle;
            node1.Icon = Properties.Resources.presence_aware_white;
            node1.PageControl = new TimeOfFlightUI();
            NavigationNode2 node = node1;
            navController.Nodes.Add(node);

            // If the new page has no view model yet, this call only sets "ConfigurationPayload" to
            // an empty string and leaves the toggle keys unset.
            PopulatePluginDictionaryFromUI();
            pluginInfoManager = new CommonInformationManager(IXVEVO.Server.MIK.SDKCore.FeatureType.TimeOfFlight, _pluginDefaultDictionaryData);
            pluginInfoManager.SetDictionary(_pluginDictionary, IXVEVO.Server.MIK.SDKCore.FeatureType.TimeOfFlight);
            pluginInfoManager.FeatureDictionaryChanged += this.FeatureDictionaryChanged;
        }

        public override System.Drawing.Image PluginImage => Properties.Resources.presence_aware_white;

        public override string PluginTitle => Properties.Resources.PluginTitle;

        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                // Brings the dictionary up to date with the UI before the summary is built.
                PopulatePluginDictionaryFromUI();

                var dataDirectory = new Dictionary<string, object>();
                TimeOfFlightUI gotPage = navController.PageControls[0] as TimeOfFlightUI;

                // A missing page or a null DataContext yields an empty dictionary; a DataContext
                // of any other type makes the direct cast throw.
                TimeOfFlightViewModel viewModel = (TimeOfFlightViewModel)gotPage?.DataContext;
                if (viewModel == null)
                {
                    return dataDirectory;
                }

                // The state value is read from the manager's dictionary, not from the view model.
                dataDirectory.Add("TimeOfFlightState", pluginInfoManager[IXVEVO.Server.MIK.SDKCore.FeatureType.TimeOfFlight]["TimeOfFlightState"]);
                dataDirectory.Add("EnablePresenceAware", viewModel.PresenceAware.ToString());
                dataDirectory.Add("Lock", viewModel.Lock.ToString());
                dataDirectory.Add("EnableLockWithExternalMonitor", viewModel.EnableLockWhenMonitorAttached.ToString());
                dataDirectory.Add("Wake", viewModel.Wake.ToString());
                dataDirectory.Add("EnableWakeWithExternalMonitor", viewModel.EnableWakeWhenMonitorAttached.ToString());
                // A null interval falls back to "5", matching the defaults.
                dataDirectory.Add("PreDimInterval", viewModel.PreDimInterval ?? "5");
                dataDirectory.Add("LockAfterDimInterval", viewModel.LockAfterDimInterval ?? "5");

                return dataDirectory;
            }
        }

        public override List<WPFUserControls.PluginSummaryData> SummaryPageData
        {
            get
            {
                List<WPFUserControls.PluginSummaryData> dataList = new List<WPFUserControls.PluginSummaryData>();

                // Builds seven rows with IDs "1" to "7", grouped under presence aware, wake and
                // lock, with each boolean shown as localized Enabled or Disabled text.
                TimeOfFlightUI gotPage = navController.PageControls[0] as TimeOfFlightUI;

                if (gotPage != null)
                {
                    PopulatePluginDictionaryFromUI();
                    TimeOfFlightViewModel viewModel = (TimeOfFlightViewModel)gotPage.DataContext;

                    dataList.Add(new WPFUserControls.PluginSummaryData
                    {
                        SettingID = "1",
                        SettingGroupName = Properties.Resources.PresenceAware,
                        SettingName = Properties.Resources.PresenceAware,
                        SettingValue = viewModel.PresenceAware ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    });
                    dataList.Add(new WPFUserControls.PluginSummaryData
                    {
                        SettingID = "2",
                        SettingGroupName = Properties.Resources.Wake,
                        SettingName = Properties.Resources.Wake,
                        SettingValue = viewModel.Wake ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    });
                    dataList.Add(new WPFUserControls.PluginSummaryData
                    {
                        SettingID = "3",
                        SettingGroupName = Properties.Resources.Wake,
                        SettingName = Properties.Resources.WakeEnabledWhenMonitorAttached,
                        SettingValue = viewModel.EnableWakeWhenMonitorAttached ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    });
                    dataList.Add(new WPFUserControls.PluginSummaryData
                    {
                        SettingID = "4",
                        SettingGroupName = Properties.Resources.Lock,
                        SettingName = Properties.Resources.Lock,
                        SettingValue = viewModel.Lock ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    });
                    dataList.Add(new WPFUserControls.PluginSummaryData
                    {
                        SettingID = "5",
                        SettingGroupName = Properties.Resources.Lock,
                        SettingName = Properties.Resources.WalkEnabledWhenMonitorAttached,
                        SettingValue = viewModel.EnableLockWhenMonitorAttached ? Properties.Resources.chkBox_Enabled : Properties.Resources.chkBox_Disabled
                    });
                    // The interval is joined to its unit text with a space, so "5" becomes "5 "
                    // followed by the TimeInterval resource.
                    dataList.Add(new WPFUserControls.PluginSummaryData
                    {
                        SettingID = "6",
                        SettingGroupName = Properties.Resources.Lock,
                        SettingName = Properties.Resources.PreDimInterval,
                        SettingValue = viewModel.PreDimInterval + " " + Properties.Resources.TimeInterval
                    });
                    dataList.Add(new WPFUserControls.PluginSummaryData
                    {
                        SettingID = "7",
                        SettingGroupName = Properties.Resources.Lock,
                        SettingName = Properties.Resources.LockAfterDimInterval,
                        SettingValue = viewModel.LockAfterDimInterval + " " + Properties.Resources.TimeInterval
                    });
                }
                return dataList;
            }
        }

        public override bool BiosPasswordRequired => false;

        string ISummaryViewEditHandler.GetTabPageTitleFromSettingID(string settingId)
        {
            // There is a single tab, so every setting ID maps to the plugin title.
            return Properties.Resources.PluginTitle;
        }

        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            _pluginDictionary = pluginInformationManager[IXVEVO.Server.MIK.SDKCore.FeatureType.TimeOfFlight];
            TimeOfFlightUI gotPage = navController.PageControls[0] as TimeOfFlightUI;

            if (gotPage != null)
            {
                // If any default key is missing, the failure is logged and the dictionary is
                // passed with the defaults to updateDictionaryData before any values are read.
                if (!PluginHelper.ValidateDictionaryData(_pluginDefaultDictionaryData, _pluginDictionary))
                {
                    LogService.GetInstance().Error("MIK SDK Time of Flight properties dictionary validation failed due to missing key-value pair.");
                    PluginHelper.updateDictionaryData(_pluginDefaultDictionaryData, _pluginDictionary);
                }

                try
                {
                    // The view model is rebuilt only when "Wake" is present and non-empty;
                    // otherwise the page keeps whatever DataContext it already had.
                    if (_pluginDictionary.ContainsKey("Wake") &&
                              !string.IsNullOrEmpty(_pluginDictionary["Wake"]))
                    {
                        // Only the exact, case-sensitive string "On" turns a toggle on, so "on" or
                        // "Off" both give false. Interval strings are copied unchanged. A missing
                        // key throws KeyNotFoundException, which is caught and logged below.
                        TimeOfFlightViewModel viewModel = new TimeOfFlightViewModel()
                        {
                            PresenceAware = _pluginDictionary["EnablePresenceAware"] == "On",
                            Lock = _pluginDictionary["Lock"] == "On",
                            EnableLockWhenMonitorAttached = _pluginDictionary["EnableLockWithExternalMonitor"] == "On",
                            Wake = _pluginDictionary["Wake"] == "On",
                            EnableWakeWhenMonitorAttached = _pluginDictionary["EnableWakeWithExternalMonitor"] == "On",
                            PreDimInterval = _pluginDictionary["PreDimInterval"],
                            LockAfterDimInterval = _pluginDictionary["LockAfterDimInterval"]
                        };
                        // A new view model replaces the old one instead of updating it in place.
                        gotPage.DataContext = viewModel;
                    }
                }
                catch (Exception ex)
                {
                    LogService.GetInstance().Error("Failed to fetch the MIK SDK Time of Flight plugin properties dictionary data. " + ex.Message);
                }
            }
        }
        protected override void PopulatePluginDictionaryFromUI()
        {
            try
            {
                TimeOfFlightUI gotPage = navController.PageControls[0] as TimeOfFlightUI;

                TimeOfFlightViewModel viewModel = (TimeOfFlightViewModel)(gotPage?.DataContext);
                if (viewModel == null)
                {
                    // With no view model, only this key is cleared, and the toggle and interval
                    // entries keep their previous values.
                    _pluginDictionary["ConfigurationPayload"] = string.Empty;
                    return;
                }

                if (viewModel != null)
                {
                    // Booleans are written as "On"/"Off", the same form that
                    // PopulateUIFromPluginDictionary compares against, so values survive a round
                    // trip.
                    _pluginDictionary["EnablePresenceAware"] = viewModel.PresenceAware ? "On" : "Off";
                    _pluginDictionary["Lock"] = viewModel.Lock ? "On" : "Off";
                    _pluginDictionary["EnableLockWithExternalMonitor"] = viewModel.EnableLockWhenMonitorAttached ? "On" : "Off";
                    _pluginDictionary["Wake"] = viewModel.Wake ? "On" : "Off";
                    _pluginDictionary["EnableWakeWithExternalMonitor"] = viewModel.EnableWakeWhenMonitorAttached ? "On" : "Off";
                    // Intervals are stored as they are, null included; only SummaryDataDictionary
                    // substitutes "5" for a null.
                    _pluginDictionary["LockAfterDimInterval"] = viewModel.LockAfterDimInterval;
                    _pluginDictionary["PreDimInterval"] = viewModel.PreDimInterval;
                }
                gotPage.DataContext = viewModel;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers such as the summary getters go
                // on with whatever the dictionary held when the error occurred.
                LogService.GetInstance().Error("Failed to populate the MIK SDK Time of Flight plugin properties dictionary data.", ex);
            }
        }
    }
}
