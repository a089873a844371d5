/*
 * Builds a wizard plugin page for BIOS protection settings. It keeps one BIOS-type settings
 * dictionary in a CommonInformationManager, seeds it with default values, and shows it through a
 * navigation tree of three tab pages that all use this object as their DataContext. The
 * constructor sets the order: label groups, then the manager and its change handler, the
 * navigation tree, the default values, the summary grouping, and last the filling of the UI from
 * the manager. Both summary properties first write the UI back into the dictionary and then read
 * the same string keys that the defaults seed, so a renamed key has to change everywhere it
 * appears. The setting IDs "1" to "10" link each summary row to the title of the tab that edits
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.SDKCore;
using WPFUserControls;
using WPFUserControls.Helper;
using IXVEVO.Server.MIK.UIWizardTemplate.SureStart.Properties;
using System.Collections.Generic;
using IXVEVO.Server.MIK.UI.Templates;
using System.Windows.Media.Imaging;
using System.Dynamic;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureStart
{
    /// <summary>
    /// ISummaryViewEditHandler is implemented explicitly, so GetTabPageTitleFromSettingID can only
    /// be called through a reference of that interface type.
    /// </summary>
    public class SureStartUI3 : TabbedPluginUIBase2, ISummaryViewEditHandler
    {
        private const FeatureType featureType = FeatureType.BIOS;

        /// <summary>
        /// Each FeatureGroupData is built from two resource label texts and an empty third
        /// argument. The tab pages receive this object as DataContext, so these public properties
        /// are the members they can reach.
        /// </summary>
        private FeatureGroupData _bootBlockData;
        public FeatureGroupData BootBlockData { get { return _bootBlockData; } set { _bootBlockData = value; } }

        private FeatureGroupData _runtimeScanning;
        public FeatureGroupData RuntimeScanning { get { return _runtimeScanning; } set { _runtimeScanning = value; } }

        private FeatureGroupData _lockBiosVersion;
        public FeatureGroupData LockBiosVersion { get { return _lockBiosVersion; } set { _lockBiosVersion = value; } }

        private FeatureGroupData _biosSettingsProtection;
        public FeatureGroupData BiosSettingsProtection { get { return _biosSettingsProtection; } set { _biosSettingsProtection = value; } }

        private FeatureGroupData _firmwareRuntime;
        public FeatureGroupData FirmwareRuntime { get { return _firmwareRuntime; } set { _firmwareRuntime = value; } }

        private FeatureGroupData _sureStartSecurityEvent;
        public FeatureGroupData SureStartSecurityEvent { get { return _sureStartSecurityEvent; } set { _sureStartSecurityEvent = value; } }

        private FeatureGroupData _logEvent;
        public FeatureGroupData LogEvent { get { return _logEvent; } set { _logEvent = value; } }

        private FeatureGroupData _powerOffSystem;
        public FeatureGroupData PowerOffSystem { get { return _powerOffSystem; } set { _powerOffSystem = value; } }

        private FeatureGroupData _biosDataRecovery;
        public FeatureGroupData BIOSDataRecovery { get { return _biosDataRecovery; } set { _biosDataRecovery = value; } }

        private FeatureGroupData _networkController;
        public FeatureGroupData NetworkController { get { return _networkController; } set { _networkController = value; } }

        private FeatureGroupData _saveRestoreHardDrive;
        public FeatureGroupData SaveRestoreHardDrive { get { return _saveRestoreHardDrive; } set { _saveRestoreHardDrive = value; } }
        /// <summary>
        /// Creates all label groups before the manager exists, so they do not depend on any
        /// dictionary value.
        /// </summary>
        public SureStartUI3()
        {
            BootBlockData = new FeatureGroupData(Resources.VerifyBoot_Label1,
            Resources.VerifyBoot_Label2, "");

            RuntimeScanning = new FeatureGroupData(Resources.RuntimeScanning_Label1, Resources.RuntimeScanning_Label2, "");
            LockBiosVersion = new FeatureGroupData(Resources.LockBiosVersion_Label1, Resources.LockBiosVersion_Label2, "");
            BiosSettingsProtection = new FeatureGroupData(Resources.BiosSettingsProtection_Label1, Resources.BiosSettingsProtection_Label2, "");
            FirmwareRuntime = new FeatureGroupData(Resources.FirmwareRuntime_Label1, Resources.FirmwareRuntime_Label2, "");
            SureStartSecurityEvent = new FeatureGroupData(Resources.SureStartSecurityEvent_Label1, Resources.SureStartSecurityEvent_Label2, "");
            LogEvent = new FeatureGroupData(Resources.SureStartSecurityEvent_Label1, Resources.SureStartSecurityEvent_Label2, "");
            PowerOffSystem = new FeatureGroupData(Resources.LogEvent_Label, "", "");
            BIOSDataRecovery = new FeatureGroupData(Resources.BiosDataRecovery_label1, Resources.BiosDataRecovery_label2, "");
            NetworkController = new FeatureGroupData(Resources.NetworkController_Label1, Resources.NetworkController_Label2, "");
            SaveRestoreHardDrive = new FeatureGroupData(Resources.SaveRestoreHardDrive_label1, Resources.SaveRestoreHardDrive_label2, "");

            // The manager starts from an empty dictionary for the BIOS feature. The change handler
            // is attached before any defaults are added or the UI is filled.
            pluginInfoManager = new CommonInformationManager(FeatureType.BIOS, new Dictionary<string, object>());
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;

            // The navigation tree is built first, then the defaults are added, and
            // PopulateUIFromPluginDictionary runs last. This means the UI is filled only after the
            // BIOS keys exist in the manager.
            InitializeNavigationController();
            InitializeDefaultDictionary();
            InitializeSummaryGroups();

            PopulateUIFromPluginDictionary(pluginInfoManager);
        }
        /// <summary>
        /// Always true for this plugin. No setting in this class changes it.
        /// </summary>
        public override bool BiosPasswordRequired
        {
            get { return true; }
        }
        public override System.Drawing.Image PluginImage
        {
            get
            {
                return SureStart.Properties.Resources.SureStart;
            }
        }

        public override string PluginTitle
        {
            get
            {
                return Properties.Resources.Title;
            }
        }

        /// <summary>
        /// Maps the human-readable row labels to the raw stored values, such as "Enable" or
        /// "Automatic", without turning them into display text. The labels are the same strings
        /// registered in InitializeSummaryGroups.
        /// </summary>
        public override Dictionary<string, dynamic> SummaryDataDictionary
        {
            get
            {
                // Copies the current UI state into the manager first, so the values read below
                // reflect unsaved edits rather than only the defaults.
                PopulatePluginDictionaryFromUI();

                var dict = new Dictionary<string, dynamic>();

                // The Dictionary indexer throws KeyNotFoundException for any key that
                // InitializeDefaultDictionary did not seed. Every key read here must therefore
                // match one added there character for character.
                dict.Add("Verify Boot Block on every boot", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["BootImagePreBootVerification"]);
                dict.Add("Dynamic Runtime Scanning of Boot Block", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["BootImageRuntimeVerification"]);
                dict.Add("Lock BIOS version", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["LockBIOSVersion"]);
                dict.Add("SureStart BIOS setting protection", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SureStartBIOSSettingsProtection"]);
                dict.Add("Enhanced IXVEVO Firmware runtime intrusion prevention and detection", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["RuntimeFWIntrusionPreventionAndOrDetection"]);
                dict.Add("SureStart security event policy", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SureStartSecurityEventPolicy"]);
                dict.Add("SureStart recovery policy", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SureStartRecoveryPolicy"]);
                dict.Add("Prompt on network controller configuration change", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["PromptOnNetworkControllerConfigChange"]);
                dict.Add("Save/Restore hard drive partition table", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SaveRestoreSystemHardDrivePartitionTable"]);
                dict.Add("Gather event logs", ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["AuditLog"]);
                
                return dict;
            }
        }

        /// <summary>
        /// Returns a new PluginStartupPageInfo and a new BitmapImage on every get. The pack URI
        /// loads SureStartPolicyIcon.png from the Images folder compiled into the named assembly,
        /// so moving or renaming that file breaks the load at runtime.
        /// </summary>
        public override PluginStartupPageInfo StartPageInfo
        {
            get
            {
                return new IXVEVO.Server.MIK.UI.Templates.Interfaces.PluginStartupPageInfo()
                {
                    NavigationNodeName = Properties.Resources.Title,
                    Title = Properties.Resources.Title,
                    Info = Properties.Resources.SureStartInfo_Label,
                    HeaderImage = IXVEVO.Server.MIK.UI.Properties.Resources.sure_start_icon1,
                    HeaderImageSource = new BitmapImage(new Uri("pack://application:,,,/IXVEVO.Server.MIK.UIWizardTemplate.SureStart;component/Images/SureStartPolicyIcon.png", UriKind.RelativeOrAbsolute))
                };
            }
        }

        /// <summary>
        /// Builds a two-level tree: one top node with no parent and three leaf tab nodes whose
        /// Children are null. Only the top node is added to navController.Nodes, and the tabs are
        /// reached through it.
        /// </summary>
        private void InitializeNavigationController()
        {
            navController = new NavigationController2();
            NavigationNode2 top = new NavigationNode2()
            {
                Title = Properties.Resources.Title,
                Parent = null,
                Icon = Properties.Resources.SureStart,
                Children = new System.Collections.ObjectModel.ObservableCollection<NavigationNode2>()
            };

            // Each page control gets this object as DataContext, so all three pages share one
            // instance and its FeatureGroupData properties.
            NavigationNode2 securityTab = new NavigationNode2
            {
                Title = Properties.Resources.BiosSecuritySettings_Title,
                Children = null,
                Parent = top,
                PageControl = new BiosSecuritySettings2() { DataContext = this },
                Icon = Properties.Resources.BiosSecurity
            };

            NavigationNode2 recoveryTab = new NavigationNode2
            {
                Title = Properties.Resources.EventsAndRecovery_settings_Title,
                Children = null,
                Parent = top,
                PageControl = new EventsAndRecoverySettings2() { DataContext = this },
                Icon = Properties.Resources.EventsAndRecovery
            };

            NavigationNode2 logTab = new NavigationNode2
            {
                Title = Properties.Resources.AuditLog_Title,
                Children = null,
                Parent = top,
                PageControl = new AuditLog2() { DataContext = this },
                Icon = Properties.Resources.AuditLog
            };

            // Children are added in the order security, recovery, audit log, and the
            // ObservableCollection keeps that order.
            top.Children.Add(securityTab);
            top.Children.Add(recoveryTab);
            top.Children.Add(logTab);

            navController.Nodes.Add(top);
        }

        /// <summary>
        /// Seeds the BIOS defaults as strings. Dictionary.Add throws ArgumentException if a key is
        /// already present, so this works only when the dictionary returned by GetDefaultDictionary
        /// does not yet hold these keys, which is why the constructor calls it just once.
        /// </summary>
        private void InitializeDefaultDictionary()
        {
            Dictionary<string, object> BIOSSettings = pluginInfoManager.GetDefaultDictionary(FeatureType.BIOS);
            BIOSSettings.Add("BootImagePreBootVerification", "Enable");
            BIOSSettings.Add("BootImageRuntimeVerification", "Enable");
            BIOSSettings.Add("LockBIOSVersion", "Enable");
            BIOSSettings.Add("SureStartBIOSSettingsProtection", "Enable");
            BIOSSettings.Add("RuntimeFWIntrusionPreventionAndOrDetection", "Enable");
            BIOSSettings.Add("SureStartSecurityEventPolicy", "Log Event and notify user");
            BIOSSettings.Add("SureStartRecoveryPolicy", "Automatic");
            BIOSSettings.Add("PromptOnNetworkControllerConfigChange", "Enable");
            // This default is stored as "Enabled" while the others use "Enable". SummaryPageData
            // accepts both spellings for this key, so the default still shows as enabled there.
            BIOSSettings.Add("SaveRestoreSystemHardDrivePartitionTable", "Enabled");
            BIOSSettings.Add("AuditLog", "Enable");
        }

        /// <summary>
        /// Assigns each summary label to a group heading. The labels are identical to the keys
        /// built in SummaryDataDictionary, and a label changed in one place no longer matches the
        /// other.
        /// </summary>
        private void InitializeSummaryGroups()
        {
            summaryGroups.Add("Verify Boot Block on every boot", "BIOS Security Settings");
            summaryGroups.Add("Dynamic Runtime Scanning of Boot Block", "BIOS Security Settings");
            summaryGroups.Add("Lock BIOS version", "BIOS Security Settings");
            summaryGroups.Add("SureStart BIOS setting protection", "BIOS Security Settings");
            summaryGroups.Add("Enhanced IXVEVO Firmware runtime intrusion prevention and detection", "BIOS Security Settings");
            summaryGroups.Add("SureStart security event policy", "Events and Recovery Settings");
            summaryGroups.Add("SureStart recovery policy", "Events and Recovery Settings");
            summaryGroups.Add("Prompt on network controller configuration change", "Events and Recovery Settings");
            summaryGroups.Add("Save/Restore hard drive partition table", "Events and Recovery Settings");
            summaryGroups.Add("Gather event logs", "Audit Logs");
        }
        /// <summary>
        /// Matches the SettingID values given in SummaryPageData. For example, "1" to "5" return
        /// the BIOS security tab title, "6" to "9" return the events and recovery title, and "10"
        /// returns the audit log title.
        /// </summary>
        string ISummaryViewEditHandler.GetTabPageTitleFromSettingID(string settingID)
        {
            switch (settingID)
            {
                case "1":
                case "2":
                case "3":
                case "4":
                case "5": return Properties.Resources.BiosSecuritySettings_Title;
                case "6":
                case "7":
                case "8":
                case "9": return Properties.Resources.EventsAndRecovery_settings_Title;
                case "10": return Properties.Resources.AuditLog_Title;
            }
            // Any other ID, including an empty string, falls through to an empty title.
            return "";
        }
        /// <summary>
        /// Turns the stored policy string into the int that SummaryPageData casts to EventPolicy.
        /// Log-only maps to 0, power-off to 1 and notify-user to 2, so these numbers must keep
        /// lining up with the EventPolicy members.
        /// </summary>
        private int SetSecurityEventPolicy(string eventpolicy)
        {
            // A string matching none of the three constants keeps 0 and is shown as the log-only
            // policy. A null argument throws NullReferenceException at the first Equals call.
            int item = 0;
            if (eventpolicy.Equals(Constants.eventpolicylogonly))
            {
                item = 0;
            }
            if (eventpolicy.Equals(Constants.eventpolicynotifyuser))
            {
                item = 2;
            }
            if (eventpolicy.Equals(Constants.eventpolicypoweroff))
            {
                item = 1;
            }
            return item;
        }
        /// <summary>
        /// Produces ten ordered rows, with IDs "1" to "10", that show localized text instead of raw
        /// values. Each rebuild first syncs the dictionary from the UI.
        /// </summary>
        public override List<PluginSummaryData> SummaryPageData
        {
            get
            {
                // Like SummaryDataDictionary, this syncs first so the rows reflect the current UI
                // state.
                PopulatePluginDictionaryFromUI();

                var dataList = new List<PluginSummaryData>();

                // The value is dynamic, so == is resolved at runtime. For a string it does a
                // case-sensitive content comparison, so "Enable" gives chkBox_Enabled, while
                // "enable" or "Disable" gives chkBox_Disabled.
                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "1",
                    SettingGroupName = Resources.BiosSecuritySettings_Title,
                    SettingName = Resources.VerifyBoot_Label1,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["BootImagePreBootVerification"] == "Enable" ? 
                    Resources.chkBox_Enabled : Resources.chkBox_Disabled
                });

                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "2",
                    SettingGroupName = Resources.BiosSecuritySettings_Title,
                    SettingName = Resources.RuntimeScanning_Label1,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["BootImageRuntimeVerification"] == "Enable" ? 
                    Resources.chkBox_Enabled : Resources.chkBox_Disabled
                });

                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "3",
                    SettingGroupName = Resources.BiosSecuritySettings_Title,
                    SettingName = Resources.LockBiosVersion_Label1,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["LockBIOSVersion"] == "Enable" ? 
                    Resources.chkBox_Enabled : Resources.chkBox_Disabled
                });

                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "4",
                    SettingGroupName = Resources.BiosSecuritySettings_Title,
                    SettingName = Resources.BiosSettingsProtection_Label1,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SureStartBIOSSettingsProtection"] == "Enable" ? 
                    Resources.chkBox_Enabled : Resources.chkBox_Disabled
                });

                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "5",
                    SettingGroupName = Resources.BiosSecuritySettings_Title,
                    SettingName = Resources.FirmwareRuntime_Label1,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["RuntimeFWIntrusionPreventionAndOrDetection"] == "Enable" ? 
                    Resources.chkBox_Enabled : Resources.chkBox_Disabled
                });

                // The stored string passes through SetSecurityEventPolicy and the EventPolicy
                // cast, and GetDescription then supplies the display text. Because the argument is
                // dynamic, a value that is not a string fails at runtime when the call is bound.
                var policy = (EventPolicy)this.SetSecurityEventPolicy(((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SureStartSecurityEventPolicy"]);
                string securityEvent = policy.GetDescription();
                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "6",
                    SettingGroupName = Resources.EventsAndRecovery_settings_Title,
                    SettingName = Resources.SureStartSecurityEvent_Label1,
                    SettingValue = securityEvent
                });

                // Only the exact string "Automatic" shows Resources.Automatic. Any other stored
                // value shows Resources.Manual.
                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "7",
                    SettingGroupName = Resources.EventsAndRecovery_settings_Title,
                    SettingName = Resources.BiosDataRecovery_label1,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SureStartRecoveryPolicy"] == "Automatic" ? 
                    Resources.Automatic : Resources.Manual
                });

                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "8",
                    SettingGroupName = Resources.EventsAndRecovery_settings_Title,
                    SettingName = Resources.NetworkController_Label1,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["PromptOnNetworkControllerConfigChange"] == "Enable" ? 
                    Resources.chkBox_Enabled : Resources.chkBox_Disabled
                });

                // This key may hold "Enable" from the UI or "Enabled" from the seeded default, so
                // both count as enabled. For example, the untouched default "Enabled" shows
                // chkBox_Enabled, and anything else shows chkBox_Disabled.
                var savehdsetting = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["SaveRestoreSystemHardDrivePartitionTable"];
                string savehdsettingvalue;

                if ((savehdsetting == "Enable") || (savehdsetting == "Enabled"))
                    savehdsettingvalue = Resources.chkBox_Enabled;
                else
                    savehdsettingvalue = Resources.chkBox_Disabled;
               
                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "9",
                    SettingGroupName = Resources.EventsAndRecovery_settings_Title,
                    SettingName = Resources.SaveRestoreHardDrive_label1,
                    SettingValue = savehdsettingvalue
                });

                // The row name comes from GatherSureStartEventLog, while the value is read from
                // the "AuditLog" key that the "Gather event logs" summary label also uses.
                dataList.Add(new PluginSummaryData()
                {
                    SettingID = "10",
                    SettingGroupName = Resources.AuditLog_Title,
                    SettingName = Resources.GatherSureStartEventLog,
                    SettingValue = ((Dictionary<string, dynamic>)pluginInfoManager[FeatureType.BIOS])["AuditLog"] == "Enable" ? 
                    Resources.chkBox_Enabled : Resources.chkBox_Disabled
                });

                return dataList;
            }
        }
    }
}
