/*
 * Builds the client security plugin UI and keeps its pages and setting dictionaries in step. The
 * constructor first creates the pages and the navigation tree, then fills default dictionaries for
 * the four features, with the pre-boot set taken from the core when it has one, and wraps them in
 * an information manager before loading the pages from it. Two override methods move the logon and
 * session policy strings between those pages and the client security dictionary. Change
 * notifications raised by the pages are routed through one handler that updates the tree and
 * related pages. A tab pre-initialise hook syncs checkboxes and credential visibility just before
 * a tab is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.SDKCore.Helper;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages.Controls;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;

using WPFUserControls.Helper;

using Label = WPFUserControls.Helper.Label;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        /// <summary>
        /// A new info object is built on every read, so callers get fresh values and image
        /// instances each time.
        /// </summary>
        public override PluginStartupPageInfo StartPageInfo
        {
            get
            {
                PluginStartupPageInfo info = new PluginStartupPageInfo();
                info.NavigationNodeName = "Client Security Manager";
                info.Title = Properties.Resources.ClientSecuritySuite;
                info.Info = Properties.Resources.CSM_Info;
                info.HeaderImage = IXVEVO.Server.MIK.UI.Properties.Resources.csm_icon3;
                // Pack URI into this assembly's embedded Images folder; the image must be built as
                // a resource under that path for the load to succeed.
                info.HeaderImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity;component/Images/CSMPolicyIcon.png", UriKind.RelativeOrAbsolute));
                return info;
            }
        }

        protected override void PopulatePluginDictionaryFromUI()
        {
            // The base class runs first, and the policy keys below are written after it, so these
            // values override anything the base wrote for the same keys.
            base.PopulatePluginDictionaryFromUI();

            Dictionary<string, object> dict = pluginInfoManager[FeatureType.ClientSecurity];
            try
            {
                // The admin and user keys are both written from the same page property, so they
                // always hold the same policy string after saving.
                dict["LogonPolicyAdmin"] = wlPage.WinLogonPolicy;
                dict["LogonPolicyUser"] = wlPage.WinLogonPolicy;
                // Stored as the strings "True"/"False" because PopulateUIFromPluginDictionary
                // reads the flag back by comparing with "True".
                dict["UseLogonPolicy"] = (wsPage.UseLogonPolicy ? "True" : "False");
                dict["RuntimePolicyAdmin"] = wsPage.WinSessionPolicy;
                dict["RuntimePolicyUser"] = wsPage.WinSessionPolicy;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the keys set before the failing line keep
                // their new values and the rest keep their old ones.
                LogService.GetInstance().Error("Exception caught while setting PluginDictionary from UI.", ex);
            }
        }

        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager)
        {
            base.PopulateUIFromPluginDictionary(pluginInfoManager);

            // Each key is indexed directly, so the dictionary must contain all five policy keys or
            // a KeyNotFoundException is thrown.
            Dictionary<string, dynamic> dict = pluginInfoManager[FeatureType.ClientSecurity];
            wlPage.WinLogonPolicy = dict["LogonPolicyAdmin"];
            wlPage.WinLogonPolicy = dict["LogonPolicyUser"];
            wsPage.WinSessionPolicy = dict["RuntimePolicyAdmin"];
            wsPage.WinSessionPolicy = dict["RuntimePolicyUser"];
            // Only the exact string "True" turns the flag on; "False", "true" or any other value
            // leaves it off.
            wsPage.UseLogonPolicy = dict["UseLogonPolicy"] == "True";
            // The session page keeps its own copy of the logon policy so it can show it when the
            // session uses the logon policy.
            wsPage.WinLogonPolicy = wlPage.WinLogonPolicy;
        }

        //P21 Window get reloaded when tab change. Notification is used to for HEP tab to show right data.
        void NotifyContainer_KeyValueChanged(string paramKey, object paramValue)
        {
            // The keys are matched exactly; any key not listed here is ignored.
            switch (paramKey)
            {
                case "MFAWindowsLogonEnabled":
                    bool logonEnabled = (bool)paramValue;
                    // The tree is only told to refresh; the value itself is not used here.
                    notifyNavigationTreeChanged?.Invoke();
                    break;

                case "Deprovision":
                    // The flag is stored in a field because SetPlatformRecoverySummary checks it
                    // to decide whether to add any recovery rows.
                    p21Deprovisioned = (bool)paramValue;
                    // The nodes are found by their localized titles, so they must match the titles
                    // used when the tree was built in InitializeNavigationController.
                    this.navController.GetNodeFromTitle(Resources.HEP_Title).Exclude = p21Deprovisioned;
                    this.navController.GetNodeFromTitle(Resources.HPPlatformRecovery_Title).Exclude = p21Deprovisioned;
                    // Checkboxes are set to the opposite of the flag: deprovisioning (true)
                    // unchecks both features, and a false value checks them again.
                    hepPage.HEPEnable.IsChecked = !p21Deprovisioned;
                    recoveryPage.plateformRecCB.IsChecked = !p21Deprovisioned;
                    notifyNavigationTreeChanged?.Invoke();
                    break;

                case "LogonPolicyAdmin":
                    // Keeps the session page's copy of the logon policy current whenever the logon
                    // page reports a change.
                    wsPage.WinLogonPolicy = wlPage.WinLogonPolicy;
                    break;
            }
        }
        
        /// <summary>
        /// The order of steps matters: the pages must exist before PopulateUIFromPluginDictionary
        /// writes to them, and the information manager must be built before it is read.
        /// </summary>
        public ClientSecurityUI3(MIKCore mikCore)
        {
            //This event is needed, for CSM standalone execution, as core assembly path is wrong .
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver.CurrentDomain_AssemblyResolve);
            isRevokeSupported = true;

            //Navigation Tree initialisation
            InitializeNavigationController();

            //Dictioanry Initialisation
            InitializeDefaultDictionary(out Dictionary<string, object> csDefaultDict,
                                        out Dictionary<string, object> hepDefaultDict,
                                        out Dictionary<string, object> prDefaultDict,
                                        out Dictionary<string, object> p21DefaultDict);
            // The pre-boot entry is added separately below because it may come from the core
            // rather than from the defaults.
            Dictionary<FeatureType, Dictionary<string, object>> csmDictionary = new Dictionary<FeatureType, Dictionary<string, object>>()
            {
                { FeatureType.ClientSecurity, csDefaultDict },
                { FeatureType.HEP, hepDefaultDict },
                { FeatureType.PlatformRecovery, prDefaultDict },
            };
            // If the core returns no pre-boot dictionary (null), the default from
            // InitializeDefaultDictionary is used instead, so that entry is never null.
            mikCore.RetrievePluginProperties(FeatureType.PreBootAuthentication, BaselineHelper.SelectedBaselineConfigurationItem, out Dictionary<string, object> p21Dict, true);
            csmDictionary.Add(FeatureType.PreBootAuthentication, p21Dict ?? p21DefaultDict);

            //Important Initialisation
            pluginInfoManager = new CSMInformationManager(csmDictionary);
            // Subscribed before the UI is loaded, so changes made while loading also raise the
            // event.
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;

            // This runs before mikCoreObj is assigned on the next line, so nothing reached from
            // here can rely on that field.
            PopulateUIFromPluginDictionary(pluginInfoManager);
            mikCoreObj = mikCore;

            //Initializing Control data
            WindowsLogonData = new FeatureGroupData(Resources.WindowsLogonData_Label1, Resources.WindowsLogonData_Label2);
            PowerOnAuth = new FeatureGroupData(Resources.PowerOnAuth_Label1, Resources.PowerOnAuth_Label2);
            OneStepLogon = new FeatureGroupData(Resources.OneStepLogon_Label1, Resources.OneStepLogon_Label2);
            PasswordManager = new FeatureGroupData(Resources.PasswordManager_Label1, Resources.PasswordManager_Label2);
            SpareKey = new FeatureGroupData(Resources.SpareKey_Label1, Resources.SpareKey_Label2);
            pinOptionFG = new FeatureGroupData(Resources.pinOptionFG_Label1, Resources.pinOptionFG_Label2);
            fingerPrintFG1 = new FeatureGroupData(Resources.fingerPrintFG1_Label1, Resources.fingerPrintFG1_Label2);
            fingerPrintFG2 = new FeatureGroupData(Resources.fingerPrintFG2_Label1, Resources.fingerPrintFG2_Label2);
            smartCardFG = new FeatureGroupData(Resources.smartCardFG_Label1, Resources.smartCardFG_Label2);
            ByPassAttempts = new FeatureGroupData(Resources.BypassAttempts_Label, Resources.BypassAttempts_Desc);
            ByPassGroups = new FeatureGroupData(Resources.BypassGroups_Label, Resources.BypassGroups_Desc);
        }

        private void InitializeNavigationController()
        {
            // Every client security page binds to this object as its DataContext, so their
            // bindings read properties of this class; the HEP and recovery pages created later do
            // not get that DataContext here.
            authPage = new AuthenticationPage2() { DataContext = this };
            advPage = new AdvancedOptionsPage2() { DataContext = this };
            wlPage = new WindowsLogonPage2() { DataContext = this };
            wsPage = new WindowsSessionPage2() { DataContext = this };
            spPage = new SecurityProvisioningPage() { DataContext = this };

            navController = new NavigationController2();

            // The root has a Children collection while each leaf sets Children to null; only the
            // client security node nests pages under it.
            NavigationNode2 ClientSecurityNodeRoot = new NavigationNode2
            {
                Parent = null,
                Title = Resources.ClientSecurityManager,
                Icon = Resources.NI_CSM,
                Children = new System.Collections.ObjectModel.ObservableCollection<NavigationNode2>()
            };
            NavigationNode2 authChildNode1 = new NavigationNode2
            {
                Title = Resources.Authentication_Title,
                Icon = Resources.NI_Authenticate,
                Parent = ClientSecurityNodeRoot,
                PageControl = authPage,
                Children = null
            };
            NavigationNode2 wlogonNode = new NavigationNode2
            {
                Title = Resources.WindowsLogonPolicy_Title,
                Icon = Resources.NI_Wlp,
                Parent = ClientSecurityNodeRoot,
                PageControl = wlPage,
                Children = null
            };
            NavigationNode2 wsessionNode = new NavigationNode2
            {
                Title = Resources.WindowsSessionPolicy_Title,
                Icon = Resources.NI_Wsp,
                Parent = ClientSecurityNodeRoot,
                PageControl = wsPage,
                Children = null
            };
            NavigationNode2 advOpsNode = new NavigationNode2
            {
                Title = Resources.AdvancedOptions_Title,
                Icon = Resources.NI_AdvancedOptions,
                Parent = ClientSecurityNodeRoot,
                PageControl = advPage,
                Children = null
            };


            // Child order here is the order shown in the tree: authentication, logon policy,
            // session policy, advanced options.
            ClientSecurityNodeRoot.Children.Add(authChildNode1);
            ClientSecurityNodeRoot.Children.Add(wlogonNode);
            ClientSecurityNodeRoot.Children.Add(wsessionNode);
            ClientSecurityNodeRoot.Children.Add(advOpsNode);
            navController.Nodes.Add(ClientSecurityNodeRoot);

            // Security provisioning, HEP and recovery are added as separate top-level nodes with
            // no parent.
            NavigationNode2 spRoot = new NavigationNode2
            {
                Title = Resources.SecurityProvisioning_Title,
                Icon = Resources.NI_Sp,
                Parent = null,
                PageControl = spPage,
                Children = null
            };
            navController.Nodes.Add(spRoot);


            hepPage = new HEPPage();
            NavigationNode2 hepnode = new NavigationNode2
            {
                Title = Resources.HEP_Title,
                Icon = Resources.NI_HEP,
                Parent = null,
                PageControl = hepPage,
                Children = null
            };
            navController.Nodes.Add(hepnode);

            recoveryPage = new PlatformRecovery();
            NavigationNode2 plateformRecovery = new NavigationNode2
            {
                Title = Resources.HPPlatformRecovery_Title,
                Icon = Resources.NI_PR,
                Parent = null,
                PageControl = recoveryPage,
                Children = null
            };
            navController.Nodes.Add(plateformRecovery);

            // This runs after all nodes are added, so every page in the tree that implements the
            // notifier interface, including the HEP and recovery pages, is wired to the change
            // handler.
            foreach (Control cont in navController.PageControls)
            {
                var provider = cont as IPluginDictionaryChangeNotifier;
                if (provider != null)
                    provider.KeyValueChanged += NotifyContainer_KeyValueChanged;
            }
        }

        private void InitializeDefaultDictionary(out Dictionary<string, object> csDefaultDict,
                                        out Dictionary<string, object> hepDefaultDict,
                                        out Dictionary<string, object> prDefaultDict,
                                        out Dictionary<string, object> p21DefaultDict)
        {

            // dynamic is object at run time, so these dictionaries can be returned through the
            // object-typed out parameters and later read as dynamic.
            csDefaultDict = new Dictionary<string, dynamic>();
            hepDefaultDict = new Dictionary<string, dynamic>();
            prDefaultDict = new Dictionary<string, dynamic>();
            p21DefaultDict = new Dictionary<string, dynamic>();

            csDefaultDict.Add("MFAWindowsLogonEnabled", "True");
            csDefaultDict.Add("MFAOneStepLogonEnabled", "True");
            csDefaultDict.Add("MFAPreBootLogonEnabled", "False");
            csDefaultDict.Add("PasswordManagerDisabled", "False");
            csDefaultDict.Add("SpareKeyOnWindowsLogonEnabled", "True");
            csDefaultDict.Add("PasswordBypassGroups", ActiveDirectoryBypassUser.ActiveDirectory_DefaultSID);
            // Stored as a uint rather than a string, unlike the other client security values; the
            // summary calls ToString on it.
            csDefaultDict.Add("PasswordBypassMaxAttempts", (uint)5);
            csDefaultDict.Add("LogonPolicyAdmin", "1,4,16,32,2,640,4096");
            csDefaultDict.Add("LogonPolicyUser", "1,4,16,32,2,640,4096");
            csDefaultDict.Add("UseLogonPolicy", "False");
            csDefaultDict.Add("RuntimePolicyAdmin", "1,4,16,32,256,4096,2,640");
            csDefaultDict.Add("RuntimePolicyUser", "1,4,16,32,256,4096,2,640");
            csDefaultDict.Add("ForceFingerPrintEnrolled", "1");
            csDefaultDict.Add("FingerprintsMinFingers", "2");
            csDefaultDict.Add("FingerprintsMaxFingers", "7");
            csDefaultDict.Add("FingerprintsFalseAcceptRate", "10000");
            csDefaultDict.Add("SmartcardLockUponRemoval", "True");
            csDefaultDict.Add("PinMinLength", "5");
            csDefaultDict.Add("PinMaxLength", "10");

            hepDefaultDict.Add("HEPEnabled", ENABLED);
            string manifestPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml");
            // A missing manifest next to the executable makes this throw, and because the
            // constructor calls this method, the plugin cannot be created.
            if (!File.Exists(manifestPath))
                throw new Exception("Unable to initialize plugin. HP Sure Run Missing Manifest File.");
            ManifestObject hepmanifestObject = XMLHelper.LoadObjectFromFile(manifestPath);
            string manifestString = hepmanifestObject.ToString();
            hepDefaultDict.Add("Manifest", manifestString);

            // Indexer assignment instead of Add: a repeated key would overwrite rather than throw.
            prDefaultDict["PlatformRecovery"] = "Enable";
            prDefaultDict["SecureErase"] = "Enable";
            prDefaultDict["SchedulePlatformRecovery"] = "Disable";
            prDefaultDict["DayOfTheWeek"] = PRDayOfTheWeek.None;
            prDefaultDict["Hour"] = "9";
            prDefaultDict["Minute"] = "15";
            prDefaultDict["RecoveryEnvironmentLocation"] = PRRecoveryEnvironmentLocation.HP_WEBSITE;
            prDefaultDict["RecoveryImageLocation"] = PRRecoveryImageLocation.CREATESOFTPAQ;
            // An empty list serializes to an empty JSON array, which SetPlatformRecoverySummary
            // can deserialize and then add no custom image rows.
            prDefaultDict["CustomPlatformImageSourceList"] = Newtonsoft.Json.JsonConvert.SerializeObject(
                new List<IXVEVO.Server.MIK.SDKCore.CustomImage>(),
                Newtonsoft.Json.Formatting.Indented);
            prDefaultDict["CustomKeyForRecoveryPath"] = "";
            prDefaultDict["PlatformDriver"] = "Enable";
            prDefaultDict["HPImageType"] = 1;
            prDefaultDict["WolfSecurity"] = "Disable";
            prDefaultDict["RecoveryAgentImageLocation"] = PRAgentRecoveryImageLocation.HP_WEBSITE;
            prDefaultDict["CustomAgentRecoveryLocation"] = "http://www.vendor.example";
            prDefaultDict["CustomAgentKeyForRecoveryPath"] = "";
            prDefaultDict["AgentUsername"] = "";
            prDefaultDict["AgentPassword"] = "";
            prDefaultDict["ScheduleImageDownload"] = "Disable";
            prDefaultDict["ImageDownloadDays"] = "None";
            prDefaultDict["ImageDownloadTime"] = "09:00";
            prDefaultDict["NumberOfRetryAttempts"] = "3";
            prDefaultDict["DelayBetweenRetries"] = "5";

            p21DefaultDict.Add("SigningKeyPath", "");
            p21DefaultDict.Add("KEKeyCertificatePath", "");
            p21DefaultDict.Add("P21CommandType", P21Commands.CreatePackage);
        }
        /// <summary>
        /// Each read wraps TestCSDictForEquality in a new delegate.
        /// </summary>
        public override IXVEVO.Server.MIK.UI.Templates.Interfaces.DictionaryCompareHandler DictionaryComparer => new DictionaryCompareHandler(TestCSDictForEquality);

        bool ITabPageNavigationNotifier.PreInitialise(string currentTabPageName)
        {
            // Tab names are compared as fixed English strings, so they must match the names the
            // host passes exactly.
            switch (currentTabPageName)
            {
                case "Windows Logon Policy":
                    FactorContainer.CredeVisibility = new WinLogonCredentialVisibility();
                    // Shows the logon page's checkbox from the session page's current
                    // UseLogonPolicy flag, mirroring what PostValidate writes back when leaving
                    // either page.
                    wlPage.SessionPolicychk.IsChecked = wsPage.UseLogonPolicy;
                    break;
                case "Windows Session Policy":
                    FactorContainer.CredeVisibility = new WinSessionCredeVisibility();
                    // The copy-settings checkbox always mirrors the flag: checked when the session
                    // uses the logon policy, cleared otherwise.
                    if (wsPage.UseLogonPolicy)
                        wsPage.CopySettings.IsChecked = true;
                    else
                        wsPage.CopySettings.IsChecked = false;
                    break;
                case "Security Provisioning":
                    MIKCore mikCore = MIKCore.GetInstance();
                    // If no core instance exists the provisioning page is left as it was, and the
                    // method still returns true.
                    if (mikCore != null)
                    {
                        if (mikCoreObj.CheckForP21Keys() == MIKResult.Success)
                            spPage.DisplayCertInfo = Visibility.Visible;
                        else
                            spPage.DisplayCertInfo = Visibility.Collapsed;

                        MIKResult result = mikCore.CheckForP21KEKKey();
                        // Any result other than Success disables both the deprovision and update
                        // options and shows the certificate error; success enables them and clears
                        // the status text.
                        if (result != MIKResult.Success)
                        {
                            spPage.optDeprov.IsEnabled = false;
                            spPage.optUpdateProv.IsEnabled = false;
                            spPage.StatusLbl.Content = Properties.Resources.Provisioning_Cert_Error;
                        }
                        else
                        {
                            spPage.optDeprov.IsEnabled = true;
                            spPage.optUpdateProv.IsEnabled = true;
                            spPage.StatusLbl.Content = string.Empty;
                        }
                    }
                    break;
            }
            // Returning true lets every tab open; this hook never blocks navigation.
            return true;
        }
    }
}
