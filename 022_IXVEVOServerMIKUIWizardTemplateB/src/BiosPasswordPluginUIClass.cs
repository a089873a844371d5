/*
 * Builds a settings wizard for BIOS authentication, with a start page and three child pages: BIOS
 * password, security provisioning and BEAM mode. It also turns the pages' control values into a
 * plugin dictionary and into numbered summary rows. The constructor sets up an information
 * manager, creates the pages, loads a P21 configuration (or defaults) and then fills the UI from
 * the stored dictionary. After that, the host calls the navigation hooks (PreInitialise,
 * PostValidate, PreSavePolicyCheck) and the summary getters. The password page and the dictionary
 * are kept in step in both directions by PopulateUIFromPluginDictionary and
 * PopulatePluginDictionaryFromUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UI;
using System.Windows.Media.Imaging;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    public class BiosPasswordPluginUIClass:TabbedPluginUIBase2, ITabPageNavigationNotifier,ISummaryViewEditHandler
    {
        /// <summary>
        /// Maps dictionary property keys to the labels used as keys in
        /// GenerateSummaryDataDictionary. The two plain-text keys map to an empty label.
        /// </summary>
        Dictionary<string, string> propertyDisplayNames=new Dictionary<string,string>();
        /// <summary>
        /// Tab page names that PreInitialise and PostValidate switch on. A case only runs when the
        /// host passes exactly one of these literal strings. BEAMmode is also used as the summary
        /// group name and as a settingIndex key.
        /// </summary>
        private static class NodeName
        {
            public const string StartPage = "BIOS Authentication Management";
            public const string BIOSPassword = "BIOS Password";
            public const string BEAMmode = "IXVEVO Sure Admin";
            public const string Summarypage = "Summary";
            public const string ProvisionPage = "Security Provisioning";
        }
        /// <summary>
        /// The BiosAuth feature dictionary currently held by the manager. Values are dynamic, so
        /// the entries read out as BCUData are cast at run time.
        /// </summary>
        Dictionary<string, dynamic> pluginDictionary;
        FeatureType featureType = FeatureType.BiosAuth;
        MIKCore mikCoreObj;
        bool DoEditPolicy;
        EnhancedBIOSAuthMode authMode;
        BiosPassswordManager biosPwdMgr;
        BiosStartPage biosStartPage;
        ProvisioningPage provisionPage;
        WPFUserControls.PluginSummaryView summaryView;
        /// <summary>
        /// Summary group name mapped to (row count before the group, row count after it), filled as
        /// each summary section is built. Example: a BIOS password section of two rows followed by
        /// three provisioning rows records (0,2) and then (2,5).
        /// </summary>
        Dictionary<string, Tuple<int, int>> settingIndex = new Dictionary<string, Tuple<int, int>>();

        /// <summary>
        /// isEditPolicy is passed on to each child page. The order of the calls below matters: a
        /// manager must exist before InitialisePluginDictionary stores into it, and the pages and
        /// summaryView must exist before the UI is populated and the summary list is assigned.
        /// </summary>
        public BiosPasswordPluginUIClass(IXVEVO.Server.MIK.SDKCore.MIKCore mikCore, bool isEditPolicy)
        {
            // Temporary manager, so that InitialisePluginDictionary has something to index into.
            // It is replaced at the BiosPasswordPluginManager line below.
            pluginInfoManager = new CommonInformationManager(featureType, new Dictionary<string, object>());
            mikCoreObj = mikCore;
            DoEditPolicy = isEditPolicy;            
            InitialisePropertyDisplayNames();
            InitialisePluginDictionary();
            InitializeNavigationController();
            // Default P21 values, used only when no P21 configuration is found for the selected
            // baseline.
            InitializeDefaultDictionary(out Dictionary<string, object> p21DefaultDict);
            Dictionary<FeatureType, Dictionary<string, object>> baselineFeatureList = new Dictionary<FeatureType, Dictionary<string, object>>
            {
                { FeatureType.BiosAuth, new Dictionary<string, object>() }
            };
            // Loads the P21Config properties for the selected baseline item. A null result falls
            // back to the defaults built above, so the manager always receives a P21Config entry.
            mikCore.RetrievePluginProperties(FeatureType.P21Config, BaselineHelper.SelectedBaselineConfigurationItem, out Dictionary<string, object> p21Dict,true);
            if (p21Dict == null)
                baselineFeatureList.Add(FeatureType.P21Config, p21DefaultDict);
            else
                baselineFeatureList.Add(FeatureType.P21Config, p21Dict);
            pluginInfoManager = new BiosPasswordPluginManager(baselineFeatureList);
            // Subscribes before the first UI population, so dictionary changes raised during and
            // after loading reach FeatureDictionaryChanged.
            pluginInfoManager.FeatureDictionaryChanged += new DictionaryChangedHndler(FeatureDictionaryChanged);
            PopulateUIFromPluginDictionary(pluginInfoManager);
            // SummaryPageData is a computed getter, so this assigns a snapshot built from the
            // freshly populated pages. Building it also refreshes pluginDictionary from the UI.
            summaryView.SummaryDataList = SummaryPageData;
        }

        /// <summary>
        /// Baseline P21 dictionary with empty key paths and the Create_Config command.
        /// </summary>
        private void InitializeDefaultDictionary(out Dictionary<string, object> p21DefaultDict)
        {
            p21DefaultDict = new Dictionary<string, object>();
            p21DefaultDict.Add("SigningKeyPath", "");
            p21DefaultDict.Add("KEKeyCertificatePath", "");
            p21DefaultDict.Add("P21CommandType", P21Commands.Create_Config);
        }

        /// <summary>
        /// Builds a two-level tree: one root start page with the password, provisioning and BEAM
        /// pages as children, added in that order. Other methods read PageControls[1] and
        /// PageControls[2] for the password and provisioning pages.
        /// </summary>
        private void InitializeNavigationController()
        {
            navController = new NavigationController2();

            biosStartPage = new BiosStartPage();
            NavigationNode2 biosStartPageNode = new NavigationNode2()
            {
                Title = Properties.Resources.BAMstartPage,
                Icon = Properties.Resources.bios_pwd_manager,
                Parent = null,
                Children = new ObservableCollection<NavigationNode2>(),
                PageControl = biosStartPage
            };

            biosPwdMgr = new BiosPassswordManager(mikCoreObj, DoEditPolicy);
            NavigationNode2 biosPassMgrNode = new NavigationNode2()
            {
                Title = Properties.Resources.BIOSPassword,
                Icon = Properties.Resources.bios_pwd_manager,
                PageControl = biosPwdMgr,
                Children = null,
                Parent = biosStartPageNode,
            };

            provisionPage = new ProvisioningPage(mikCoreObj, DoEditPolicy);
            NavigationNode2 provisionPageNode = new NavigationNode2()
            {
                Title = Properties.Resources.PR_SecurityProvisioning_Title,
                Icon = Properties.Resources.NI_Wsp,
                PageControl = provisionPage,
                Children = null,
                Parent = biosStartPageNode,
            };

            authMode = new EnhancedBIOSAuthMode(mikCoreObj, DoEditPolicy);
            NavigationNode2 biosAuthModeNode = new NavigationNode2()
            {
                Title = Properties.Resources.BEAMmode,
                PageControl = authMode,
                Icon = Properties.Resources.sureadmin,
                Children = null,
                Parent = biosStartPageNode
            };

            // The summary view is not added as a navigation node. It is only configured here and
            // given data in the constructor.
            summaryView = new WPFUserControls.PluginSummaryView();
            summaryView.ShowNavigationButtons = true;
            summaryView.ShowNextPage = true;
            summaryView.SaveButtonEnabled = true;

            biosStartPageNode.Children.Add(biosPassMgrNode);
            biosStartPageNode.Children.Add(provisionPageNode);
            biosStartPageNode.Children.Add(biosAuthModeNode);
            navController.Nodes.Add(biosStartPageNode);               
        }

        /// <summary>
        /// Startup page metadata. NavigationNodeName must equal NodeName.StartPage so the host can
        /// locate the root node.
        /// </summary>
        public override PluginStartupPageInfo StartPageInfo
        {
            get
            {
                return new PluginStartupPageInfo()
                {
                    Title = "IXVEVO Client Security Suite",
                    Info = Properties.Resources.BEAMpage,
                    NavigationNodeName = "BIOS Authentication Management",
                    HeaderImage =UI.Properties.Resources.csm_icon3,
                    HeaderImageSource = new BitmapImage(new Uri("pack://application:,,,/IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin;component/Images/Warning_Icon.png", UriKind.RelativeOrAbsolute)),
                };
            }
        }

        /// <summary>
        /// Labels for the BIOS password keys. Calling this twice would throw, because
        /// Dictionary.Add rejects duplicate keys.
        /// </summary>
        private void InitialisePropertyDisplayNames()
        {
            propertyDisplayNames.Add("CurrentPassword", "Current Password");
            propertyDisplayNames.Add("IsSetPassword", "Apply New Password");
            propertyDisplayNames.Add("_SetupPassword", "New Password");
            propertyDisplayNames.Add("CurrentPasswordPlainText", "");
            propertyDisplayNames.Add("_SetupPasswordPlaintText", "");
        }
        /// <summary>
        /// Returns the display label, or an empty string for an unknown key. A null key also ends
        /// up in the catch, because the indexer throws for both.
        /// </summary>
        public string GetPropertyDisplayName(string propertyName)
        {
            try
            {
                return propertyDisplayNames[propertyName];
            }
            catch
            {
                return "";
            }
        }

        public override bool BiosPasswordRequired
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Creates an empty BiosAuth dictionary and registers it with the current manager.
        /// PopulateUIFromPluginDictionary later reassigns the field from the replacement manager.
        /// </summary>
        private void InitialisePluginDictionary()
        {
            pluginDictionary = new Dictionary<string, object>();
            pluginInfoManager[featureType] = pluginDictionary;
        }

        /// <summary>
        /// Builds label-to-text pairs from BCUData entries. Example: IsSetPassword "True" with a
        /// non-empty _SetupPassword gives "Apply New Password"="True" and "New Password"="Set".
        /// With an empty new password the result is "Remove BIOS Password", and with "False" it is
        /// "Not Set".
        /// </summary>
        private Dictionary<string, object> GenerateSummaryDataDictionary(Dictionary<string, dynamic> pluginDict)
        {
            Dictionary<string, object> summaryDataDict = new Dictionary<string, object>();

            if (pluginDict.ContainsKey("CurrentPassword"))
            {
                BCUData bcu = pluginDict["CurrentPassword"];
                string strCurPswdText = bcu.propertyValue;
                if (strCurPswdText != null && strCurPswdText.Length > 0)
                {
                    summaryDataDict[propertyDisplayNames["CurrentPassword"]] = "Set";
                }
                else
                {
                    // In this branch the raw key "CurrentPassword" is used rather than its display
                    // label.
                    summaryDataDict["CurrentPassword"] = "Currently BIOS Password Not Set";
                }
            }
            if (pluginDict.ContainsKey("IsSetPassword"))
            {             
               BCUData bcu = pluginDict["IsSetPassword"];
               string strresult = bcu.propertyValue;
               summaryDataDict[propertyDisplayNames["IsSetPassword"]] = strresult;
               // Contains is a substring test, so any value holding "True" takes this branch. It
               // then expects a _SetupPassword entry, which PopulatePluginDictionaryFromUI writes
               // whenever ApplyNewPassword is "True".
               if (strresult.Contains("True"))
               {
                   BCUData bcuSetupPswd = pluginDict["_SetupPassword"];
                   string strnewPswd = bcuSetupPswd?.propertyValue;
                   if (bcuSetupPswd != null && strnewPswd != null && strnewPswd.Length > 0)
                       summaryDataDict[propertyDisplayNames["_SetupPassword"]] = "Set";
                   else
                       summaryDataDict[propertyDisplayNames["_SetupPassword"]] = "Remove BIOS Password";
               }
               else
               {
                    summaryDataDict[propertyDisplayNames["_SetupPassword"]] = "Not Set";
               }                 
            }
            return summaryDataDict;
        }

        /// <summary>
        /// Returns the base class's summaryGroups field unchanged.
        /// </summary>
        public override Dictionary<string, string> SummaryGroups
        {
            get
            {
                return summaryGroups;
            }
        }

        /// <summary>
        /// Pass property information from plugin UI to plugin dictionary
        /// </summary>
        protected override void PopulatePluginDictionaryFromUI()
        {
            try
            {
                // The base class runs first, so the password keys written below take precedence
                // over anything the base class puts in the dictionary.
                base.PopulatePluginDictionaryFromUI();
                // The password page is expected at position 1 of PageControls. This local shadows
                // the biosPwdMgr field.
                BiosPassswordManager biosPwdMgr = navController.PageControls[1] as BiosPassswordManager;
                pluginDictionary["CurrentPassword"] = biosPwdMgr.CurrentPassword;
                // Each plain-text entry is stored as a new BCUData with RWV access and enforcement
                // on, next to the masked value from the page.
                pluginDictionary["CurrentPasswordPlainText"] = new BCUData()
                {
                    propertyAccessMode = PropertyAccessMode.RWV,
                    propertyEnforcement = true,
                    propertyValue = biosPwdMgr.CurrentPasswordText
                };
                pluginDictionary["IsSetPassword"] = biosPwdMgr.ApplyNewPassword;
                // Equals is an exact, case-sensitive match here, unlike the substring test in
                // GenerateSummaryDataDictionary.
                if (biosPwdMgr.ApplyNewPassword.propertyValue.Equals("True"))
                {
                    pluginDictionary["_SetupPassword"] = biosPwdMgr.NewPassword;
                    pluginDictionary["_SetupPasswordPlainText"] = new BCUData()
                    {
                        propertyAccessMode = PropertyAccessMode.RWV,
                        propertyEnforcement = true,
                        propertyValue = biosPwdMgr.NewPasswordText
                    };
                }
                else
                {
                    // When no new password is applied, both setup keys are dropped, so neither the
                    // summary nor the saved dictionary keeps an earlier new password.
                    if (pluginDictionary.ContainsKey("_SetupPassword"))
                    {
                        pluginDictionary.Remove("_SetupPassword");
                    }
                    if (pluginDictionary.ContainsKey("_SetupPasswordPlainText"))
                    {
                        pluginDictionary.Remove("_SetupPasswordPlainText");
                    }
                }
            }
            catch
            {

            }
      }

        /// <summary>
        /// Fills the password page from the stored dictionary. The base call and the final
        /// pluginDictionary both come from the pluginInfoManager field, and the parameter is only
        /// read in between.
        /// </summary>
        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager plginInformationManager)
        {
            base.PopulateUIFromPluginDictionary(pluginInfoManager);
            pluginDictionary = plginInformationManager[FeatureType.BiosAuth];
            BiosPassswordManager ui = navController.PageControls[1] as BiosPassswordManager;     
            pluginDictionary = pluginInfoManager[featureType];
            var defaultDict = pluginInfoManager.GetDefaultDictionary(featureType);
            // When the dictionary does not validate against the manager's defaults,
            // updateDictionaryData is run with both before any keys are read.
            bool result = PluginHelper.ValidateDictionaryData(defaultDict, pluginDictionary);
            if (!result)
            {
                PluginHelper.updateDictionaryData(defaultDict, pluginDictionary);
            }
            try
            {
            // When a new password is stored, it fills both the new and confirm fields. This path
            // also requires a _SetupPasswordPlainText entry.
            if (pluginDictionary.ContainsKey("_SetupPassword"))
            {
                ui.NewPassword = pluginDictionary["_SetupPassword"];
                ui.ConfirmNewPassword = pluginDictionary["_SetupPassword"];
                ui.CurrentPassword =  pluginDictionary["CurrentPassword"];
                BCUData bcu = pluginDictionary["_SetupPasswordPlainText"];
                ui.NewPasswordText = bcu.propertyValue;
                bcu = pluginDictionary["CurrentPasswordPlainText"];
                ui.CurrentPasswordText = bcu.propertyValue;
            }
            else
            { 
                ui.CurrentPassword = pluginDictionary["CurrentPassword"];
                BCUData bcu = pluginDictionary["CurrentPasswordPlainText"];
                ui.CurrentPasswordText = bcu.propertyValue;
            }

            ui.ApplyNewPassword = pluginDictionary["IsSetPassword"];
            // Reached only when every read above succeeds. Any missing key or failed cast skips it
            // through the empty catch.
            IsRevoked = false;
            }
            catch { }
        }

        /// <summary>
        /// Reading this property also pulls the current UI values into pluginDictionary before the
        /// summary pairs are built.
        /// </summary>
        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                PopulatePluginDictionaryFromUI();
                return GenerateSummaryDataDictionary(pluginDictionary);
            }
        }

        /// <summary>
        /// Runs three checks before saving. First, the password page's warning: Cancel aborts the
        /// save. Second, BEAM enabled with no modulus, unless deprovisioning: always aborts. Third,
        /// a certificate not submitted: Cancel aborts. Returns true only after passing all three.
        /// </summary>
        bool ITabPageNavigationNotifier.PreSavePolicyCheck(out string message)
        {
            StringBuilder signatureConfig = new StringBuilder();
            BiosPassswordManager ui = navController.PageControls[1] as BiosPassswordManager;
            ui.PreSavePolicyWarning(out message);
            // An empty warning skips the dialog. Choosing OK on a warning lets the checks
            // continue.
            if (!String.IsNullOrEmpty(message))
            {
                System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(message, PluginTitle,
                                     System.Windows.Forms.MessageBoxButtons.OKCancel,
                                     System.Windows.Forms.MessageBoxIcon.Warning);

                if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    message = "";
                    return false;
                }
            }
            message = "";
            // The same BEAM condition is tested in PostValidate for the BEAM tab, so it is
            // enforced both when leaving that tab and at save time.
            if (authMode.IsBeamEnabled && String.IsNullOrEmpty(authMode.Modulus) && provisionPage.ProvisioningType() != Properties.Resources.PR_Deprovision_Label)
            {
                System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(Properties.Resources.beamError1, PluginTitle,
                                     System.Windows.Forms.MessageBoxButtons.OK,
                                     System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            else if (!provisionPage.IsCertificateSubmitted)
            {
                // The three resource strings are joined with newlines into one dialog message.
                message = Properties.Resources.PR_Error1 + "\n" + Properties.Resources.PR_Error2 + "\n" + Properties.Resources.PR_Error3;
                System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(message, PluginTitle,
                                                                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                    System.Windows.Forms.MessageBoxIcon.Warning);
                if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    message = "";
                    return false;
                }
            }
            // signatureConfig receives nothing in this method, so a successful check returns an
            // empty message.
            message = signatureConfig.ToString();
            return true;
        }

        /// <summary>
        /// To handle Provision and Update Provision case
        /// </summary>
        public bool PreInitialise(string currentTabPageName)
        {
            // The provisioning page is expected at position 2 of PageControls. It is read here
            // even for tabs that do not use it.
            ProvisioningPage provisioningPage =  navController.PageControls[2] as ProvisioningPage;
            switch (currentTabPageName)
            {
                case NodeName.ProvisionPage:
                    // With P21 keys present, the certificate details are shown. Without them, the
                    // details are hidden and the deprovision and update options are disabled,
                    // leaving only the first-time provisioning choices.
                    if (mikCoreObj.CheckForP21Keys() == MIKResult.MIK_OK)
                        provisioningPage.DisplayCertInfo = Visibility.Visible;
                    else
                    {
                        provisioningPage.DisplayCertInfo = Visibility.Collapsed;
                        provisioningPage.optDeprov.IsEnabled = false;
                        provisioningPage.optUpdateProv.IsEnabled = false;
                    }
                    break;
                case NodeName.BEAMmode:
                    // BEAM is treated as provisioned only when P21 keys exist and the provisioning
                    // choice is not deprovision. The same rule is applied again in PostValidate
                    // when leaving the provisioning tab.
                    if (provisioningPage.ProvisioningType() != Properties.Resources.PR_Deprovision_Label && mikCoreObj.CheckForP21Keys() == MIKResult.MIK_OK)
                        authMode.IsSecurityProvisioned = true;
                    else
                        authMode.IsSecurityProvisioned = false;
                    break;
            }
            // Returns true for every tab name, including names not listed here.
            return true;
            
        }

        /// <summary>
        /// Validates the tab being left. Returning false keeps the user on it. The password tab
        /// reports errors in a dialog.
        /// </summary>
        bool ITabPageNavigationNotifier.PostValidate(string tabPageName, out string message)
        {
            bool isValid = true;
            message = "";
            switch (tabPageName)
            {
                case NodeName.BIOSPassword:
                    BiosPassswordManager ui = navController.PageControls[1] as BiosPassswordManager;
                    isValid = ui.PreSavePolicyErrorCheck(out message);
                    if (!isValid)
                    {
                        if (!String.IsNullOrEmpty(message))
                            System.Windows.Forms.MessageBox.Show(message, PluginTitle,
                                       System.Windows.Forms.MessageBoxButtons.OK,
                                       System.Windows.Forms.MessageBoxIcon.Error);
                    }
                    break;
                // Recomputes the BEAM provisioned flag from the provisioning choice just made, so
                // the BEAM tab reflects it before it is shown.
                case NodeName.ProvisionPage:
                    if (provisionPage.ProvisioningType() != Properties.Resources.PR_Deprovision_Label && mikCoreObj.CheckForP21Keys() == MIKResult.MIK_OK)
                        authMode.IsSecurityProvisioned = true;
                    else
                        authMode.IsSecurityProvisioned = false;
                    break;
                case NodeName.BEAMmode:
                    // Enabling BEAM needs a modulus, unless deprovisioning is selected.
                    if (authMode.IsBeamEnabled && String.IsNullOrEmpty(authMode.Modulus) && provisionPage.ProvisioningType() != Properties.Resources.PR_Deprovision_Label)
                    {
                        System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(Properties.Resources.beamError1, PluginTitle,
                                             System.Windows.Forms.MessageBoxButtons.OK,
                                             System.Windows.Forms.MessageBoxIcon.Warning);
                        return false;
                    }
                    else if (!String.IsNullOrEmpty(authMode.Modulus))
                    {
                        // With a modulus present and the keys changed, the tab is always blocked.
                        // Choosing OK only calls RetainBEAMSettings before returning false.
                        if (authMode.IsBeamKeysChanged())
                        {
                            System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(Properties.Resources.BEAM_Key_Error, PluginTitle,
                                                               System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                               System.Windows.Forms.MessageBoxIcon.Warning);
                            if (dialogResult == System.Windows.Forms.DialogResult.OK)
                            {
                                authMode.RetainBEAMSettings();
                            }
                            return false;
                        }
                    }
                    break;                          
            }
            // Message is cleared to null before returning, so password-tab error text is only
            // shown in the dialog and is not passed back.
            message = null;
            return isValid;
        }

        /// <summary>
        /// Checks whether BEAM keys changed in create mode
        /// </summary>
        /// <returns>True if keys are generated</returns>
        private bool IsBeamKeysChangedStatusInCreate()
        {
            // Returns true when no temporary key pair exists, or when any key that also appears in
            // pluginDictionary has a different value. Keys absent from the dictionary are skipped.
            if(authMode.TempBEAMKeysPair == null)
                return true;
            else
            {
                foreach (var item in authMode.TempBEAMKeysPair)
                {
                    if (pluginDictionary.ContainsKey(item.Key))
                    {
                        if (pluginDictionary[item.Key] != item.Value)
                            return true;
                    }
                }
                return false;//Keys not generated
            }
        }

        /// <summary>
        /// Maps a summary row ID to the tab that owns it, using fixed ranges: 1–2 password, 3–5
        /// provisioning, 6–11 BEAM. Example: "4" returns the provisioning title, while "12" or any
        /// unlisted ID returns an empty string.
        /// </summary>
        public string GetTabPageTitleFromSettingID(string settingID)
        {
            switch (settingID)
            {
                case "1":
                case "2":
                    return Properties.Resources.BIOSPassword;
                case "3":
                case "4":
                case "5":
                    return Properties.Resources.PR_SecurityProvisioning_Title;
                case "6":
                case "7":
                case "8":
                case "9":
                case "10":
                case "11":
                    return Properties.Resources.BEAMmode;
            }
            return "";
        }

        #region Plugin Information Details

        public override System.Drawing.Image PluginImage
        {
            get
            {
                return Properties.Resources.bios_pwd_manager;
            }
        }

        public override string PluginTitle
        {
            get
            {
                return Properties.Resources.BAMstartPage;
            }
        }


        /// <summary>
        /// Writes the same value into withPassword and withPasswordPlainText of the P21Config
        /// dictionary, but only when P21Config is among SupportedFeatureList and its dictionary is
        /// not null. Any exception abandons the update.
        /// </summary>
        public override string BaselineBiosPassword
        {
            set
            {
               FeatureType fType = FeatureType.None;
                    try
                    {
                        foreach (FeatureType featureType in base.SupportedFeatureList)
                        {
                            if (featureType == FeatureType.P21Config)
                            {
                                fType = featureType;
                                Dictionary<string, object> dict = pluginInfoManager[fType];
                                if (dict == null)
                                    continue;
                                dict["withPassword"] = value;
                                dict["withPasswordPlainText"] = value;
                            }
                        }
                    }
                    catch
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Builds the summary in a fixed order: password, then provisioning, then BEAM. Each row's
        /// SettingID is the running count plus one, so IDs run on across sections.
        /// </summary>
        public override List<WPFUserControls.PluginSummaryData> SummaryPageData
        {
            get
            {
                List<WPFUserControls.PluginSummaryData> summaryData = new List<WPFUserControls.PluginSummaryData>();
                BiosPwdMgrSummaryData(summaryData);
                ProvinPageSummaryDate(summaryData);
                BEAMPageSummaryData(summaryData);
                return summaryData;
            }
        }

        /// <summary>
        /// Always adds three rows: the provisioning type, the signing key path and the key
        /// endorsement certificate path. Labels lose their trailing colon. Example: starting at
        /// count 2, the rows get IDs 3–5 and the recorded range is (2,5).
        /// </summary>
        private void ProvinPageSummaryDate(List<WPFUserControls.PluginSummaryData> summaryData)
        {
            int totalCount = summaryData.Count;
            summaryData.Add(new WPFUserControls.PluginSummaryData()
            {
                SettingID = (summaryData.Count + 1).ToString(),
                SettingGroupName = Properties.Resources.PR_SecurityProvisioning_Title,
                SettingName = Properties.Resources.PR_SelectProvisioning_Label.TrimEnd(':'),
                SettingValue = provisionPage.ProvisioningType()
            });
            summaryData.Add(new WPFUserControls.PluginSummaryData()
            {
                SettingID = (summaryData.Count + 1).ToString(),
                SettingGroupName = Properties.Resources.PR_SecurityProvisioning_Title,
                SettingName = Properties.Resources.PR_SigningKey_Label.TrimEnd(':'),
                SettingValue = provisionPage.tbSigningKey.Text
            });
            summaryData.Add(new WPFUserControls.PluginSummaryData()
            {
                SettingID = (summaryData.Count + 1).ToString(),
                SettingGroupName = Properties.Resources.PR_SecurityProvisioning_Title,
                SettingName = Properties.Resources.PR_KeyEndorsement_Label.TrimEnd(':'),
                SettingValue = provisionPage.tbKeyEndorCert.Text
            });
            settingIndex["Security Provisioning"] = new Tuple<int, int>(totalCount, summaryData.Count);
        }

        private void BEAMPageSummaryData(List<WPFUserControls.PluginSummaryData> summaryData)
        {
            int totalCount = summaryData.Count;        
            // The cast requires IsChecked to be non-null. A null (indeterminate) check box state
            // would throw here.
            bool BEAMEnable= (bool)authMode.chkEnableAuthMode.IsChecked;
            // When enabled, writes three fixed rows, then rows chosen by export type. When
            // disabled, writes one row. Example after five earlier rows: disabled adds ID 6 and
            // records (5,6).
            if (BEAMEnable)
            {
                summaryData.Add(new WPFUserControls.PluginSummaryData()
                {
                    SettingID = (summaryData.Count + 1).ToString(),
                    SettingGroupName = NodeName.BEAMmode,
                    SettingName = Properties.Resources.EnableBEAM,
                    SettingValue = Properties.Resources.Enabled
                });
                summaryData.Add(new WPFUserControls.PluginSummaryData()
                {
                    SettingID = (summaryData.Count + 1).ToString(),
                    SettingGroupName = NodeName.BEAMmode,
                    SettingName = Properties.Resources.selectCreationType.TrimEnd(':'),
                    SettingValue = authMode.GetExportTypeName()
                });
                summaryData.Add(new WPFUserControls.PluginSummaryData()
                {
                    SettingID = (summaryData.Count + 1).ToString(),
                    SettingGroupName = NodeName.BEAMmode,
                    SettingName = Properties.Resources.KeyNameLabel.TrimEnd(':'),
                    SettingValue = authMode.txtBoxKeyName.Text
                });

                // CREATE_EXPORT adds the path and passphrase. CREATE_EXPORT_REVOCE adds the AD
                // group, path and passphrase. The OneDrive type adds the group, OneDrive text and
                // passphrase. KMS adds the group and the KMS text. Other types add nothing more.
                switch (authMode.GetExportType())
                {
                    case EXPORT_TYPE.CREATE_EXPORT:
                        this.ExportPathSummary(summaryData);
                        this.PassPhraseSummary(summaryData);
                        break;
                    case EXPORT_TYPE.CREATE_EXPORT_REVOCE:
                        this.ADGroupSummary(summaryData);
                        this.ExportPathSummary(summaryData);
                        this.PassPhraseSummary(summaryData);
                        break;
                    case EXPORT_TYPE.CREATE_EXPORT_ONE_DRIVE:
                        this.ADGroupSummary(summaryData);
                        summaryData.Add(new WPFUserControls.PluginSummaryData()
                        {
                            SettingID = (summaryData.Count + 1).ToString(),
                            SettingGroupName = NodeName.BEAMmode,
                            SettingName = Properties.Resources.oneDrive.TrimEnd(':'),
                            SettingValue = authMode.txtBoxOneDrive.Text
                        });
                        this.PassPhraseSummary(summaryData);
                        break;
                    case EXPORT_TYPE.CREATE_EXPORT_KMS:
                        this.ADGroupSummary(summaryData);
                        summaryData.Add(new WPFUserControls.PluginSummaryData()
                        {
                            SettingID = (summaryData.Count + 1).ToString(),
                            SettingGroupName = NodeName.BEAMmode,
                            SettingName = Properties.Resources.AzureKMS,
                            SettingValue = authMode.txtKms.Text
                        });
                        break;
                    default:
                        break;
                }
                
            }
            else
            {
                summaryData.Add(new WPFUserControls.PluginSummaryData()
                {
                    SettingID = (summaryData.Count + 1).ToString(),
                    SettingGroupName = NodeName.BEAMmode,
                    SettingName = Properties.Resources.EnableBEAM,
                    SettingValue = Properties.Resources.Disabled
                });      
            }
            settingIndex[NodeName.BEAMmode] = new Tuple<int, int>(totalCount, summaryData.Count);

        }

        /// <summary>
        /// Adds the export key path row for the export types that write a file.
        /// </summary>
        private void ExportPathSummary(List<WPFUserControls.PluginSummaryData> summaryData)
        {
            summaryData.Add(new WPFUserControls.PluginSummaryData()
            {
                SettingID = (summaryData.Count + 1).ToString(),
                SettingGroupName = NodeName.BEAMmode,
                SettingName = Properties.Resources.ExportPathLabel.TrimEnd(':'),
                SettingValue = authMode.ExportKeyPath
            });
        }

        /// <summary>
        /// Adds the passphrase row with the passphrase text box's value.
        /// </summary>
        private void PassPhraseSummary(List<WPFUserControls.PluginSummaryData> summaryData)
        {
            summaryData.Add(new WPFUserControls.PluginSummaryData()
            {
                SettingID = (summaryData.Count + 1).ToString(),
                SettingGroupName = NodeName.BEAMmode,
                SettingName = Properties.Resources.PassphraseLabel.TrimEnd(':'),
                SettingValue = authMode.txtBoxPassphrase.Text
            });
        }

        /// <summary>
        /// Adds a row only when a group is selected. The selected item must be a string dictionary
        /// with a "Name" key.
        /// </summary>
        private void ADGroupSummary(List<WPFUserControls.PluginSummaryData> summaryData)
        {
            Dictionary<string, string> adGroup = (Dictionary<string, string>)authMode.cmbGroupName.SelectedItem;
            if (adGroup != null)
            {
                summaryData.Add(new WPFUserControls.PluginSummaryData()
                {
                    SettingID = (summaryData.Count + 1).ToString(),
                    SettingGroupName = NodeName.BEAMmode,
                    SettingName = Properties.Resources.AzureADgroupNameLabel,
                    SettingValue = adGroup["Name"]
                });
            }        
        }

        /// <summary>
        /// Refreshes pluginDictionary first, then writes an action row and one or two status rows.
        /// The status rows show only whether each password box is empty, never its content.
        /// </summary>
        private void BiosPwdMgrSummaryData(List<WPFUserControls.PluginSummaryData> summaryData)
        {
            int totalCount = summaryData.Count;
            PopulatePluginDictionaryFromUI();
            string strActiontext = string.Empty;
            // With the option box unchecked, the action is entering the current password. With it
            // checked, set, remove and change are tested in that order, and the first checked one
            // wins. If none is checked, the action text stays empty.
            if (!biosPwdMgr.passwordOptionCB.IsChecked.Value)
            {
                strActiontext = Properties.Resources.EnterCurrentPass;
            }
            else
            {
                if (biosPwdMgr.setPassCB.IsChecked.Value)
                {
                    strActiontext = Properties.Resources.setBP;
                }
                else if (biosPwdMgr.remPassCB.IsChecked.Value)
                {
                    strActiontext = Properties.Resources.removeBP;
                }
                else if (biosPwdMgr.changePassCB.IsChecked.Value)
                {
                    strActiontext = Properties.Resources.changeBP;
                }
            }

            summaryData.Add(new WPFUserControls.PluginSummaryData()
            {
                SettingID = (summaryData.Count + 1).ToString(),
                SettingGroupName = Properties.Resources.BIOSPassword,
                SettingName = Properties.Resources.BIOSPasswordManager_Action,
                SettingValue = strActiontext
            });

            // Row counts: unchecked, set and remove each give two rows, change gives three, and a
            // checked option with no mode gives one. Example for change: rows 1–3 and range (0,3).
            if (!biosPwdMgr.passwordOptionCB.IsChecked.Value)
            {
                string status;
                if (biosPwdMgr.curPassBox.Password.Length == 0)
                {
                    status = Properties.Resources.PasswordNotSet;
                }
                else
                {
                    status = Properties.Resources.PasswordSet;
                }

                summaryData.Add(new WPFUserControls.PluginSummaryData()
                {
                    SettingID = (summaryData.Count + 1).ToString(),
                    SettingGroupName = Properties.Resources.BIOSPassword,
                    SettingName = Properties.Resources.CurPass,
                    SettingValue = status
                });
            }
            else
            {
                if (biosPwdMgr.setPassCB.IsChecked.Value)
                {
                    if (biosPwdMgr.newPassBox.Password.Length > 0)
                    {
                        strActiontext = Properties.Resources.PasswordSet;
                    }
                    else
                    {
                        strActiontext = Properties.Resources.PasswordNotSet;
                    }
                    summaryData.Add(new WPFUserControls.PluginSummaryData()
                    {
                        SettingID = (summaryData.Count + 1).ToString(),
                        SettingGroupName = Properties.Resources.BIOSPassword,
                        SettingName = Properties.Resources.NewPassword,
                        SettingValue = strActiontext
                    });
                }
                else if (biosPwdMgr.remPassCB.IsChecked.Value)
                {
                    if (biosPwdMgr.curPassBox.Password.Length > 0)
                    {
                        strActiontext = Properties.Resources.PasswordSet;
                    }
                    else
                    {
                        strActiontext = Properties.Resources.PasswordNotSet;
                    }
                    summaryData.Add(new WPFUserControls.PluginSummaryData()
                    {
                        SettingID = (summaryData.Count + 1).ToString(),
                        SettingGroupName = Properties.Resources.BIOSPassword,
                        SettingName = Properties.Resources.CurrentPassword,
                        SettingValue = strActiontext
                    });
                }
                else if (biosPwdMgr.changePassCB.IsChecked.Value)
                {
                    if (biosPwdMgr.curPassBox.Password.Length > 0)
                    {
                        strActiontext = Properties.Resources.PasswordSet;
                    }
                    else
                    {
                        strActiontext = Properties.Resources.PasswordNotSet;
                    }

                    summaryData.Add(new WPFUserControls.PluginSummaryData()
                    {
                        SettingID = (summaryData.Count + 1).ToString(),
                        SettingGroupName = Properties.Resources.BIOSPassword,
                        SettingName = Properties.Resources.CurrentPassword,
                        SettingValue = strActiontext
                    });
                    if (biosPwdMgr.newPassBox.Password.Length > 0)
                    {
                        strActiontext = Properties.Resources.PasswordSet;
                    }
                    else
                    {
                        strActiontext = Properties.Resources.PasswordNotSet;
                    }
                    summaryData.Add(new WPFUserControls.PluginSummaryData()
                    {
                        SettingID = (summaryData.Count + 1).ToString(),
                        SettingGroupName = Properties.Resources.BIOSPassword,
                        SettingName = Properties.Resources.NewPassword,
                        SettingValue = strActiontext
                    });
                }
            }
            // The range is keyed by the resource title, while the BEAM range uses a NodeName
            // constant and the provisioning range uses a literal.
            settingIndex[Properties.Resources.BIOSPassword] = new Tuple<int, int>(totalCount, summaryData.Count);
        }
        #endregion
    }
}
