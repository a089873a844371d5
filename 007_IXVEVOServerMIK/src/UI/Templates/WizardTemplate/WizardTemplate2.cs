/*
 * Hosts a plugin policy wizard, either inside the Configuration Manager console or started on its
 * own, and drives it from connection setup to save and deploy. The Load handler works out the
 * feature and action, initialises the MIK SDK core and the baseline, and builds the plugin UI. It
 * then runs the BIOS password step, snapshots the plugin's property dictionaries and wires the
 * navigation nodes into the hosted WPF WizardTemplateControl. Saving runs on a worker thread
 * against a cloned copy of those dictionaries, and on success the snapshot is refreshed and the
 * wizard moves to the deploy page. On closing, the snapshot is compared with the current data so
 * the user can be warned about unsaved changes.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UI.Templates.PluginFactory;
using IXVEVO.Server.MIK.UI.Templates.WizardTemplate.Properties;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Control = System.Windows.Forms.Control;
using FormClosingEventArgs = System.Windows.Forms.FormClosingEventArgs;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Drawing.Point;

namespace IXVEVO.Server.MIK.UI.Templates.WizardTemplate
{
    /// <summary>
    /// A Windows Forms dialog whose whole client area is an ElementHost showing the WPF wizard
    /// control; any of the three constructors may be used, and all real setup is deferred to the
    /// Load event.
    /// </summary>
    public class WizardTemplate2 : SmsCustomDialog
    {
        #region SCCM wizard specific definitions
        /// <summary>
        /// Created in the Load handler by PluginUIFactory; it stays null if setup fails early or if
        /// the BIOS password cannot be found, and the close-time unsaved-data check is skipped
        /// while it is null.
        /// </summary>
        private IPluginWizardUI pluginUI;
        private MIKCore objMIKCore;
        private bool editPolicy;
        private FeatureType featureType;
        private PluginActionType actionType;
        /// <summary>
        /// Snapshot of every supported feature's properties as last loaded or saved, keyed by
        /// feature; the close handler compares the live data against it.
        /// </summary>
        private Dictionary<FeatureType, Dictionary<string, object>> lastSavedPropertiesDictionaryMap;
        /// <summary>
        /// Custom form data passed to a constructor, used only when reading the form's own
        /// CustomFormData throws.
        /// </summary>
        private string customFormDataParam;
        /// <summary>
        /// Left null by the standalone constructor; together with ConnectionManager it decides
        /// whether Load takes the standalone or the console path.
        /// </summary>
        private ConnectionManagerBase connectionManagerParam;
        private BaselineConfigurationItem configurationBaseline;
        private string taskSequence;
        #endregion

        #region Standalone wizard specific defintions
        private NavigationNode2 startNode;
        /// <summary>
        /// Summary and deploy nodes are built once per form and appended to the plugin's navigation
        /// nodes during Load.
        /// </summary>
        private readonly NavigationNode2 summaryNode;
        private readonly NavigationNode2 deployNode;
        #endregion

        /// <summary>
        /// Copied into the deploy page's HideDeployButton, so the deploy button is shown only when
        /// this is false.
        /// </summary>
        private bool launchedFromSCCM;

        private System.ComponentModel.IContainer components = null;
        private ElementHost wizardControlHost;
        private WizardTemplateControl wizardTemplateControl;

        /// <summary>
        /// Shared by every constructor; it must run before Load, because Load writes to
        /// wizardTemplateControl, which InitializeComponent creates.
        /// </summary>
        private void InitialiseTemplateForm()
        {
            InitializeComponent();
            this.lastSavedPropertiesDictionaryMap = new Dictionary<FeatureType, Dictionary<string, object>>();
        }

        #region Constructors

        /// <summary>
        /// This constructor is used when plugin template is launched from a standalone application.
        /// </summary>
        public WizardTemplate2() : base()
        {
            //Create a ControlHost only here, avoid disposl exception. Or else its created once and reused.

            summaryNode = new NavigationNode2
            {
                Parent = null,
                Children = null,
                Icon = Resources.Summary,
                Title = Resources.SummaryTitle,
                PageControl = new WPFUserControls.PluginSummaryView()
            };
            // The deploy node is hidden from the navigation and shows the save-completion page
            // that offers the deploy action.
            deployNode = new NavigationNode2 { Parent = null, Children = null, Title = "Deploy", Hide = true, PageControl = new WPFUserControls.PolicySaveCompletionWindow() };

            this.launchedFromSCCM = false;
            InitialiseTemplateForm();
            
            // A null connection here, with no console connection on the form either, sends Load
            // down the standalone path.
            connectionManagerParam = null;
        }

        /// <summary>
        /// This constructor is used when plugin template is launched from a SCCM application.
        /// </summary>
        /// <param name="cmBase"></param>
        /// <param name="customDataParam"></param>
        public WizardTemplate2(ConnectionManagerBase cmBase, string customDataParam)
        {
            //Create a ControlHost only here, avoid disposl exception. Or else its created once and reused.

            summaryNode = new NavigationNode2
            {
                Parent = null,
                Children = null,
                Icon = Resources.Summary,
                Title = Resources.SummaryTitle,
                PageControl = new WPFUserControls.PluginSummaryView()
            };
            deployNode = new NavigationNode2 { Parent = null, Children = null, Title = "Deploy", Hide = true, PageControl = new WPFUserControls.PolicySaveCompletionWindow() };

            // Only the connection and custom data are stored here; the baseline is resolved later
            // in InitialisePolicyCreation.
            this.launchedFromSCCM = true;
            InitialiseTemplateForm();

            connectionManagerParam = cmBase;
            this.customFormDataParam = customDataParam;
        }

        /// <summary>
        /// This constructor is used when plugin template is opened from within SCCM.
        /// </summary>
        /// <param name="cmBase"></param>
        /// <param name="baselineItem"></param>
        /// <param name="customDataParam"></param>
        /// <param name="launchedFromSCCM"></param>
        public WizardTemplate2(ConnectionManagerBase cmBase, BaselineConfigurationItem baselineItem, string customDataParam, bool launchedFromSCCM)
        {
            //Create a ControlHost only here, avoid disposl exception. Or else its created once and reused.
            summaryNode = new NavigationNode2
            {
                Parent = null,
                Children = null,
                Icon = Resources.Summary,
                Title = Resources.SummaryTitle,
                PageControl = new WPFUserControls.PluginSummaryView()
            };
            deployNode = new NavigationNode2 { Parent = null, Children = null, Title = "Deploy", Hide = true, PageControl = new WPFUserControls.PolicySaveCompletionWindow() };
            
            this.launchedFromSCCM = true;
            InitialiseTemplateForm();
            
            connectionManagerParam = cmBase;
            configurationBaseline = baselineItem;
            this.customFormDataParam = customDataParam;
            // The parameter overrides the true set above; the nested BIOS password wizard passes
            // false, so its deploy button stays visible.
            this.launchedFromSCCM = launchedFromSCCM;
        }
        #endregion
                
        /// <summary>
        /// Resolves the feature and action from the custom form data, sets editPolicy, creates the
        /// MIK core and logs the connected server. Each failure queues a close and returns early,
        /// and Load then carries on until the queued close runs.
        /// </summary>
        private void InitialiseCMConnection()
        {
            LogService.GetInstance().Info(string.Format("{0}", System.Reflection.MethodBase.GetCurrentMethod().Name));

            // A connection passed to a constructor takes priority over the one the console assigns
            // to the form.
            if (connectionManagerParam == null)
            {
                connectionManagerParam = this.ConnectionManager;
            }

            // If reading CustomFormData throws, the same parsing is retried on the string passed
            // to the constructor, so a form built with customDataParam works either way.
            try
            {
                featureType = SCCMCustomDataHelper.GetFeatureType(this.CustomFormData);
                actionType = SCCMCustomDataHelper.GetActionType(this.CustomFormData);
            }
            catch
            {
                featureType = SCCMCustomDataHelper.GetFeatureType(customFormDataParam);
                actionType = SCCMCustomDataHelper.GetActionType(customFormDataParam);

            }

            // FeatureType.None means the custom data named no supported plugin.
            if (featureType == FeatureType.None)
            {
                LogService.GetInstance().Error("Unable to initialise plugin.");
                MessageBox.Show(Resources.PolicyNotImplementedMessage, Resources.Error);
                // Close is queued with BeginInvoke rather than called directly because this runs
                // inside the Load handler.
                this.BeginInvoke((MethodInvoker)this.Close);
                return;
            }
            // Only the EDIT action opens an existing policy; any other action is treated as
            // creation.
            if (actionType == PluginActionType.EDIT)
            {
                editPolicy = true;
            }
            else
            {
                editPolicy = false;
            }

            //
            // Initialise mik SDK core
            //  
            LogService.GetInstance().Info("MIKCore get Instance called.");

            // The form itself is passed so the SDK can be tied to this dialog.
            objMIKCore = PluginHelper.InitialiseSDK(this, connectionManagerParam);

            if (objMIKCore == null)
            {
                LogService.GetInstance().Error("Unable to create MIK instance");
                this.BeginInvoke((MethodInvoker)this.Close);
                return;
            }

            // Both lookups index the connection's named values directly, so the keys must already
            // exist at this point.
            string serverName = (string)connectionManagerParam.NamedValueDictionary["ServerName"];
            string siteCode = (string)connectionManagerParam.NamedValueDictionary["ConnectedSiteCode"];
            LogService.GetInstance().Info($"Server Name = {serverName}, Site Code = {siteCode}");
        }

        /// <summary>
        /// Stands in for a console connection when the wizard runs on its own, fixing the feature
        /// to SecureBoot and creating a new policy with no connection.
        /// </summary>
        private void InitialiseFakeCMConnection()
        {
            // For standalone only
            featureType = FeatureType.SecureBoot;
            // With the action fixed to CREATE, the check below always leaves editPolicy false.
            actionType = PluginActionType.CREATE;

            if (actionType == PluginActionType.EDIT)
            {
                editPolicy = true;
            }
            else
            {
                editPolicy = false;
            }

            //
            // Initialise mik SDK core
            //  
            LogService.GetInstance().Info("MIKCore get Instance called.");

            // A null connection is handed to the SDK in standalone mode.
            objMIKCore = PluginHelper.InitialiseSDK(this, null);

            if (objMIKCore == null)
            {
                LogService.GetInstance().Error("Unable to create MIK instance");
                this.BeginInvoke((MethodInvoker)this.Close);
                return;
            }
        }

        /// <summary>
        /// Makes sure a baseline exists, creating or choosing one through PluginHelper when none
        /// was supplied. The baseline then sets the form title and becomes the shared
        /// BaselineHelper selection that later helpers read.
        /// </summary>
        private bool InitialisePolicyCreation()
        {
            // A baseline passed into the four-argument constructor, as the nested BIOS password
            // wizard does, skips InitialiseBaseline entirely.
            if (configurationBaseline == null)
            {
                //
                // This means no baseline has been launched from SCCM.
                // Create Policy is launched from Hardware Management Console
                if (!PluginHelper.InitialiseBaseline(this, ref configurationBaseline, connectionManagerParam, editPolicy, featureType, objMIKCore))
                {
                    return false;
                }
            }

            this.Text = configurationBaseline.Name;
            // LaunchBaselinePasswordWorkflow later reads this shared selection when it fetches
            // certificate management properties.
            BaselineHelper.SelectedBaselineConfigurationItem = configurationBaseline;
            return true;
        }

        /// <summary>
        /// Edit path: makes sure a baseline is chosen, then loads the existing policy data for the
        /// feature into the plugin's data manager. Every failure is raised as
        /// PolicyNotInitializedException, which Load turns into a close.
        /// </summary>
        private void LoadPolicy()
        {
            // The last argument is true only when creating, so the selection dialog knows which
            // mode it serves.
            if (configurationBaseline == null)
            {
                //
                // Show the baseline selection dialog
                // This happens when we are editing a stand alone
                // baseline
                configurationBaseline = BaselineUIHelper.SelectBaseline(connectionManagerParam, objMIKCore, featureType, !editPolicy);
            }

            if (configurationBaseline == null)
            {
                throw new PolicyNotInitializedException("No Configuration Baseline Selected");
            }

            // This loads the feature's configuration item from the baseline before RetrievePolicy
            // reads its data.
            objMIKCore.GetSpecificConfigurationItemFromBaseline(featureType, configurationBaseline);

            List<string> errorList;
            // A false result means the baseline holds no policy for this feature; the user is told
            // so before the exception ends Load.
            if (!pluginUI.PluginDataManager.RetrievePolicy(objMIKCore, configurationBaseline, out errorList))
            {
                string pluginName = MIKPlugin.GetPluginName(featureType);
                string message = string.Format(Resources.PolicyDoesNotExistFormatMessage, pluginName, configurationBaseline.Name);
                MessageBox.Show(message, pluginName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                throw new PolicyNotInitializedException(message);
            }

            this.Text = configurationBaseline.Name;
        }

        /// <summary>
        /// Makes sure the plugin has the baseline's BIOS password when it needs one. When creating,
        /// it first starts a nested BIOS password wizard if the baseline lacks that policy, and it
        /// preloads certificate management data. Must run after pluginUI exists and before the
        /// snapshot in Load.
        /// </summary>
        private void LaunchBaselinePasswordWorkflow()
        {
            LogService.GetInstance().Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}");

            string baselinePassword = null;

            //
            // If BIOS Password is unconfigured or disabled at Global Levl
            // We will have no passwird, thats typical
            if (!editPolicy && pluginUI.BiosPasswordRequired)
            {
                //
                // If BIOS Password policy already exists. If it does not 
                // exist launch BIOSPassWordCreationForm.
                if (BaselineHelper.IsPolicyPresent(FeatureType.BIOSPassword, configurationBaseline, objMIKCore))
                {
                    // In creation mode with an existing BIOS password policy, the password is read
                    // here and read again below, which also covers edit mode.
                    baselinePassword = BaselineHelper.GetBaselinePassword(configurationBaseline, featureType, objMIKCore);
                }
                else
                {
                    // This form is hidden while the modal nested wizard creates the BIOS password
                    // policy on the same baseline; it is shown again below only once a password is
                    // found.
                    this.Visible = false;
                    // The custom data pairs a feature with an action, as InitialiseCMConnection
                    // parses it; false keeps the nested form's deploy button visible.
                    WizardTemplate2 biosPasswordForm = new WizardTemplate2(connectionManagerParam, configurationBaseline, "BIOS Password,Create", false);
                    biosPasswordForm.ShowDialog();
                }

                //
                // If Certificate Management is present retrieve current state of deployed Cert Management Data
                // If dont do this, we would have created one.
                if (BaselineHelper.IsPolicyPresent(FeatureType.CertificateManagement, configurationBaseline, objMIKCore))
                {
                    Dictionary<string, object> certManagementPropertyDict;
                    // Loads the deployed certificate management properties so they become part of
                    // the snapshot taken in Load and the data saved later.
                    objMIKCore.RetrievePluginProperties(FeatureType.CertificateManagement, BaselineHelper.SelectedBaselineConfigurationItem, out certManagementPropertyDict, true);
                    if (certManagementPropertyDict != null)
                    {
                        pluginUI.PluginDataManager[FeatureType.CertificateManagement] = certManagementPropertyDict;
                    }
                }
            }

            // This block runs in both create and edit mode, so the password is fetched after any
            // nested wizard has had a chance to create it.
            if (pluginUI.BiosPasswordRequired)
            {
                //
                // Signing on of Bios password, against the selected baseline...Plugin specific 

                baselinePassword = BaselineHelper.GetBaselinePassword(configurationBaseline, featureType, objMIKCore);

                // If the nested wizard was cancelled or failed, no password exists and the user is
                // told the baseline needs one.
                if (baselinePassword != null)
                {
                    pluginUI.BaselineBiosPassword = baselinePassword;
                }
                else
                {
                    string pluginName = MIKPlugin.GetPluginName(featureType);
                    string message = string.Format(Resources.BiosPasswordNeeded_FormatMessage, configurationBaseline.Name);
                    MessageBox.Show(message, pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Clearing pluginUI makes the close handler skip its unsaved-data comparison
                    // for this aborted form.
                    pluginUI = null;
                    throw new PolicyNotInitializedException(message);
                }
                // Restores visibility after the nested wizard hid the form; the exception path
                // above leaves it hidden, because Load closes the form.
                this.Visible = true;
            }
        }

        /// <summary>
        /// Replaces dest's contents with source's entries; values are shared references, not deep
        /// copies.
        /// </summary>
        private void CopyDict(Dictionary<string, object> source, Dictionary<string, object> dest)
        {
            LogService.GetInstance().Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}");
            dest.Clear();
            foreach (KeyValuePair<string, object> kvp in source)
            {
                dest.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Order-insensitive equality on keys and values via Equals. Any null value counts as
        /// different, so {a:1} against {a:1} is equal, while {a:null} against {a:null} is not.
        /// </summary>
        private bool TestDictEqual(Dictionary<string, object> dict1, Dictionary<string, object> dict2)
        {
            LogService.GetInstance().Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}");
            if (dict1.Count != dict2.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, object> kvp in dict1)
            {
                object value2;
                // A key missing from dict2 leaves value2 null, which the next check treats as a
                // mismatch.
                dict2.TryGetValue(kvp.Key, out value2);
                if (value2 == null || !value2.Equals(kvp.Value))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a new map with a fresh dictionary for each supported feature, so later edits in
        /// the plugin do not change the copy. A null manager or feature list gives an empty map.
        /// </summary>
        private Dictionary<FeatureType, Dictionary<string, object>> CloneDictionaryMap(IPluginInformationManager pluginInformationManager)
        {
            LogService.GetInstance().Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}");
            Dictionary<FeatureType, Dictionary<string, object>> dictionaryMap = new Dictionary<FeatureType, Dictionary<string, object>>();
            if (pluginInformationManager != null && pluginInformationManager.SupportedFeatureList != null)
            {
                foreach (FeatureType featureType in pluginInformationManager.SupportedFeatureList)
                {
                    Dictionary<string, object> source = pluginInformationManager[featureType];
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    // Each feature's dictionary in the manager must be non-null here, because
                    // CopyDict enumerates it.
                    CopyDict(source, dict);
                    dictionaryMap.Add(featureType, dict);
                }
            }
            return dictionaryMap;
        }

        /// <summary>
        /// Center Form to the current screen/monitor
        /// </summary>
        private void CenterFormToScreen()
        {
            // Centres within the working area of the monitor the form is on, clamped to its
            // top-left corner. For a 1920-wide area at X=0 and a 1248-wide form, X = max(0, 336) =
            // 336; a 2000-wide form gives max(0, -40) = 0.
            Rectangle workingArea = Screen.FromControl(this).WorkingArea;
            Point startingLocation = new Point()
            {
                X = Math.Max(workingArea.X, workingArea.X + (workingArea.Width - this.Width) / 2),
                Y = Math.Max(workingArea.Y, workingArea.Y + (workingArea.Height - this.Height) / 2)
            };
            this.Location = startingLocation;
        }

        #region Event handlers
        /// <summary>
        /// Runs the whole setup sequence in order: connection, baseline, plugin UI, optional policy
        /// load, password step, snapshot, then navigation and event wiring. Any exception closes
        /// the form, and only unexpected exceptions are shown to the user.
        /// </summary>
        private void WizardTemplate2_Load(object sender, EventArgs e)
        {
            try
            {
                LogService.GetInstance().Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}");

                #region SCCM INTEGRATION NOTE:
                //Normally you would initialize you plugin UI here.
                //
                //Note:
                //  You can also initialize your p in the constructor
                //  but it will not be displayed unless its called from this function.
                //  Because the custom form data is not passed in the form constructor.
                //
                #endregion
                if (connectionManagerParam == null && this.ConnectionManager == null)
                {
                    // Started on its own (Program.Main): no console connection was handed in
                    this.InitialiseFakeCMConnection();
                }
                else
                {
                    // Used whenever either a constructor connection or a console connection is
                    // present.
                    this.InitialiseCMConnection();
                }

                // A false result means no baseline could be set up, so nothing beyond this point
                // would have one.
                if (this.InitialisePolicyCreation() == false)
                {
                    throw new PolicyNotInitializedException("Policy creation failed.");
                }

                // The factory gets the edit flag so the plugin can build pages for creating or
                // updating.
                pluginUI = PluginUIFactory.CreatePluginUI2(featureType, objMIKCore, editPolicy);

                if (pluginUI == null)
                {
                    throw new PolicyNotInitializedException($"Unable to create {featureType.ToString()} user interface");
                }

                pluginUI.IsEditPolicy = editPolicy;

                // Must follow plugin UI creation, because LoadPolicy fills
                // pluginUI.PluginDataManager.
                if (editPolicy)
                {
                    LoadPolicy();
                }

                wizardTemplateControl.ShowBottomPanel = pluginUI.IsBottomNavigationRequired;
                wizardTemplateControl.CreatePolicy = !editPolicy;

                // Task sequence policies are not tied to a baseline, so they skip both the
                // baseline check and the BIOS password step.
                if (pluginUI.IsTaskSequencePolicy == false)
                {
                    if (configurationBaseline == null)
                    {
                        throw new PolicyNotInitializedException("No Configuration Baseline Selected");
                    }
                    LaunchBaselinePasswordWorkflow();
                }

                // Taken after loading and the password step, so data read from the baseline counts
                // as saved and does not trigger the unsaved-data prompt.
                lastSavedPropertiesDictionaryMap = CloneDictionaryMap(pluginUI.PluginDataManager);

                //
                // This is needed for the status panel
                wizardTemplateControl.PolicyName = pluginUI.PluginTitle;
                wizardTemplateControl.PolicyIcon = pluginUI.PluginImage;
                wizardTemplateControl.RevokeSupported = pluginUI.IsRevokeSupported;
                wizardTemplateControl.Unmange = pluginUI.IsRevoked;
                NavigationController2 navigationController = pluginUI.NavigationController;

                // Everything below depends on the plugin's navigation nodes and page controls.
                if (navigationController == null)
                {
                    throw new PolicyNotInitializedException($"Plugin implementation does not have a valid navigation object");
                }
                //
                // Add a summary page only when we are not using a task sequence
                // Task sequence require all policies to be checked before shwoing the summary.
                //
                if (pluginUI.IsTaskSequencePolicy == false)
                {
                    // Task sequence plugins supply their own summary page among the start node's
                    // children.
                    navigationController.Nodes.Add(summaryNode);
                }

                // The plugin's first node is the start node, and the plugin must supply at least
                // one node.
                startNode = navigationController.Nodes[0];

                var startPageInfo = pluginUI.StartPageInfo;
                if (startPageInfo != null)
                {
                    // A start page is generated from StartPageInfo only when the plugin left its
                    // first page control empty; its start event advances to the next node.
                    if (navigationController.PageControls[0] == null)
                    {
                        WPFUserControls.StartPage2 startPage = new WPFUserControls.StartPage2();
                        var startPageHeader = new WPFUserControls.Helper.PageHeaderInfo(null, "", "");

                        startPageHeader.Title = pluginUI.StartPageInfo.Title;
                        startPageHeader.Info = pluginUI.StartPageInfo.Info;
                        startPageHeader.ImageSource = pluginUI.StartPageInfo.HeaderImageSource;
                        startPage.PageHeader = startPageHeader;

                        startPage.StartPolicyHandler += StartPageControl_StartPolicHandler;

                        startNode.PageControl = startPage;
                        // Node and controller are both updated so they refer to the same page.
                        navigationController.PageControls[0] = startPage;
                    }
                }

                ((WPFUserControls.PolicySaveCompletionWindow)deployNode.PageControl).HideDeployButton = launchedFromSCCM;

                ((WPFUserControls.PolicySaveCompletionWindow)deployNode.PageControl).DeployPolicy += WizardTemplate2_DeployPolicy;

                // The deploy page hides its button when launched from the console, and its deploy
                // event deploys and closes. The node is appended last, so in task sequence mode it
                // is the node marked Exclude below.
                navigationController.Nodes.Add(deployNode);

                wizardTemplateControl.PolicyUI = pluginUI;
                wizardTemplateControl.NavigationController = navigationController;

                if (pluginUI.IsTaskSequencePolicy == false)
                {
                    if (editPolicy)
                    {
                        // Edit mode opens on the summary page, because existing data is already
                        // loaded.
                        navigationController.SelectedNode = summaryNode;
                        wizardTemplateControl.PolicyState = PolicyState.Updating;
                    }
                    else
                    {
                        navigationController.SelectedNode = startNode;
                        wizardTemplateControl.PolicyState = PolicyState.Creating;
                    }
                }
                else
                {
                    //
                    // Go to the Prerequisite Check Page
                    // Prerequisites = 1, Settings = 2, Tools = 3, Summary = 4
                    if (editPolicy)
                    {
                        // The fourth child of the start node is the task sequence summary,
                        // matching the 1-based numbering in the comment above; it gets fresh
                        // summary data before being shown.
                        NavigationNode2 SummaryNode = startNode.Children[3];
                        ((WPFUserControls.PluginSummaryView)SummaryNode.PageControl).SummaryDataList = pluginUI.SummaryPageData;
                        navigationController.SelectedNode = SummaryNode;
                    }
                    else
                    {
                        navigationController.SelectedNode = startNode;
                    }
                    //
                    // Donot add this to path
                    navigationController.Nodes.Last().Exclude = true;
                }

                // The same close handler serves both the plugin's own close request and the
                // control's close button.
                pluginUI.ClosePolicy += WizardTemplateControl_ClosePolicy;
                wizardTemplateControl.SavePolicy += WizardTemplateControl_SavePolicy;
                wizardTemplateControl.ClosePolicy += WizardTemplateControl_ClosePolicy;
            }
            catch (PolicyNotInitializedException pEx)
            {
                // These exceptions have already been reported to the user where they were thrown,
                // so they are only logged here.
                LogService.GetInstance().Error(pEx.Message);
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
                LogService.GetInstance().Error(ex.Message);
                this.Close();
            }
        }
        /// <summary>
        /// Deploys through the data manager and then closes, so the close handler still runs its
        /// unsaved-data check.
        /// </summary>
        private void WizardTemplate2_DeployPolicy()
        {
            pluginUI.PluginDataManager.DeployPlugin();
            this.Close();
        }

        private void WizardTemplateControl_ClosePolicy()
        {
            this.Close();
        }

        /// <summary>
        /// Runs the plugin's pre-save check, disables the UI while a worker thread saves a
        /// snapshot, and then either shows the failures or records the saved state and moves to the
        /// deploy page.
        /// </summary>
        private async void WizardTemplateControl_SavePolicy()
        {
            ITabPageNavigationNotifier navigationNotifier = pluginUI as ITabPageNavigationNotifier;
            // Plugins without the notifier interface skip the pre-save check; a failed check with
            // an empty message cancels silently.
            if (navigationNotifier != null && !navigationNotifier.PreSavePolicyCheck(out string message))
            {
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, pluginUI.PluginTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            #region SCCM INTEGRATION NOTE:
            // Here you should add any logic that is
            // required to be used when saving policy data.
            // Make sure to add the data to the configuration item
            // before saving it.
            #endregion

            if (pluginUI.IsTaskSequencePolicy == false)
            {
                if (editPolicy)
                {
                    wizardTemplateControl.PolicyState = PolicyState.Updating;
                    wizardTemplateControl.StatusPanel.Prompt = Resources.UpdatingPolicy;
                }
                else
                {
                    wizardTemplateControl.PolicyState = PolicyState.Saving;
                    wizardTemplateControl.StatusPanel.Prompt = Resources.SavingPolicy;
                }
            }

            wizardTemplateControl.StatusPanel.Visibility = System.Windows.Visibility.Visible;
            wizardTemplateControl.StatusPanel.Animate = true;
            // The control stays disabled until the save finishes on either outcome, which stops a
            // second save from starting.
            wizardTemplateControl.IsEnabled = false;

            // Read the pages here, on the thread that owns them; the save below runs on a worker thread
            IPluginInformationManager pluginDataManager = pluginUI.PluginDataManager;
            // The worker thread only receives this clone and the manager reference, not the live
            // pages.
            var dictMap = CloneDictionaryMap(pluginDataManager);

            SavePolicyResult saveReport = null;
            if (pluginUI.IsTaskSequencePolicy)
            {
                // Task sequence policies save against the task sequence string and other policies
                // against the baseline; both go through the same helper as an object.
                saveReport = await Task.Run(() => SavePolicy(pluginDataManager, objMIKCore, taskSequence, dictMap, editPolicy));
            }
            else
            {
                saveReport = await Task.Run(() => SavePolicy(pluginDataManager, objMIKCore, configurationBaseline, dictMap, editPolicy));
            }

            // Any failed policy keeps the form in its current state so the user can correct and
            // retry.
            if (saveReport.FailedPolicies.Count != 0)
            {
                wizardTemplateControl.StatusPanel.Animate = false;
                wizardTemplateControl.StatusPanel.Prompt = Resources.UnableToSavePolicy;
                // The failed-policy list is added only when the save covered more than one
                // feature; with a single feature, the prompt alone is enough.
                if (dictMap.Count > 1)
                {
                    StringBuilder details = new StringBuilder();
                    details.Append(Resources.FailedPolicies);
                    foreach (string failedPolicyName in saveReport.FailedPolicies)
                    {
                        details.Append("\n");
                        details.Append(failedPolicyName);
                    }
                    wizardTemplateControl.StatusPanel.Details = details.ToString();
                }
                
                wizardTemplateControl.IsEnabled = true;
                return;
            }

            // Each supported feature needs an entry in the snapshot from Load, because the indexer
            // is used without a check.
            foreach (FeatureType featureType in pluginUI.SupportedFeatureList)
            {
                var destPropertiesDict = lastSavedPropertiesDictionaryMap[featureType];

                var sourcePropertiesDict = pluginUI.PluginDataManager[featureType];
                if (sourcePropertiesDict != null)
                {
                    CopyDict(sourcePropertiesDict, destPropertiesDict);
                }
            }

            // After the first successful save, later saves update the policy rather than create it
            // again.
            editPolicy = true;
            wizardTemplateControl.IsEnabled = true;
            // Moving to the hidden deploy node shows the completion page with its deploy action.
            wizardTemplateControl.NavigationController.SelectedNode = deployNode;
            wizardTemplateControl.StatusPanel.Visibility = System.Windows.Visibility.Collapsed;
            wizardTemplateControl.StatusPanel.Prompt = "";
            wizardTemplateControl.StatusPanel.Details = "";
            wizardTemplateControl.StatusPanel.Animate = false;

            if (pluginUI.IsTaskSequencePolicy == false)
            {
                wizardTemplateControl.PolicyState = PolicyState.Deploying;
            }
        }

        private void StartPageControl_StartPolicHandler()
        {
            NavigationNode2 nextNode = wizardTemplateControl.NavigationController.GetNextNode();
            wizardTemplateControl.NavigationController.SelectedNode = nextNode;
        }

        /// <summary>
        /// Runs off the UI thread, so it touches only its arguments; the failure list from the data
        /// manager becomes the result read back on the UI thread.
        /// </summary>
        private SavePolicyResult SavePolicy(IPluginInformationManager pluginDataManager, MIKCore mikCore, object baselineConfigurationItem, Dictionary<FeatureType, Dictionary<string, object>> dictionaryMap, bool policyEditFlag)
        {
            SavePolicyResult result = new SavePolicyResult();
            result.Success = pluginDataManager.SavePolicy(
                    mikCore,
                    baselineConfigurationItem,
                    dictionaryMap,
                    out List<string> failures,
                    policyEditFlag
                    );

            result.FailedPolicies = failures;
            return result;
        }

        /// <summary>
        /// Asks for confirmation at the first feature whose live data differs from the snapshot;
        /// choosing Cancel keeps the form open. Features with no live dictionary are skipped.
        /// </summary>
        private void WizardTemplate2_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (lastSavedPropertiesDictionaryMap != null && pluginUI != null)
            {
                foreach (KeyValuePair<FeatureType, Dictionary<string, object>> dictSource in lastSavedPropertiesDictionaryMap)
                {
                    FeatureType mikSDKFeatureType = dictSource.Key;
                    Dictionary<string, object> sourcePropertiesDict = dictSource.Value;
                    Dictionary<string, object> localPropertiesDict = pluginUI.PluginDataManager[mikSDKFeatureType];
                    if (localPropertiesDict != null)
                    {
                        // A plugin-supplied comparer replaces the default comparison, for plugins
                        // whose values do not compare well with Equals.
                        var isSame = pluginUI.DictionaryComparer == null ?
                            TestDictEqual(sourcePropertiesDict, localPropertiesDict) :
                            pluginUI.DictionaryComparer(sourcePropertiesDict, localPropertiesDict);
                        if (!isSame)
                        {
                            // OK means discard changes and close; only one prompt is shown,
                            // however many features differ.
                            if (MessageBox.Show(Resources.UnsavedDataAlert, Resources.UnsavedData, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                            {
                                break;
                            }
                            // Cancelling the close keeps the form and its data as they are.
                            e.Cancel = true;
                            break;
                        }
                    }
                }
                // Runs whenever the snapshot and plugin UI exist, whether or not the close was
                // cancelled.
                objMIKCore.ResetBeamManager();
            }
        }

        /// <summary>
        /// Re-centres after every resize; errors are only logged, so a failed lookup never breaks
        /// resizing.
        /// </summary>
        private void WizardTemplate2_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                CenterFormToScreen();
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the hosted controls belong to the
            // form's Controls collection and are handled by the base Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes the form to 65% of the primary screen's width and 60% of its height, so a
        /// 1920x1080 screen gives 1248x648. It also docks the WPF wizard control to fill the form
        /// and hooks the Load, FormClosing and SizeChanged handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Resources));
            this.Icon = (System.Drawing.Icon)resources.GetObject("hplogoblue");
            this.wizardControlHost = new ElementHost();
            this.wizardTemplateControl = new WizardTemplateControl();
            this.SuspendLayout();
            // 
            // wizardControlHost
            // 
            this.wizardControlHost.AutoSize = true;
            this.wizardControlHost.Dock = DockStyle.Fill;
            this.wizardControlHost.Location = new Point(0, 0);
            this.wizardControlHost.Name = "wizardControlHost";
            this.wizardControlHost.Size = new System.Drawing.Size(Convert.ToInt32(SystemParameters.PrimaryScreenWidth * 0.65), Convert.ToInt32(SystemParameters.PrimaryScreenHeight * 0.6));
            this.wizardControlHost.TabIndex = 0;
            this.wizardControlHost.Child = this.wizardTemplateControl;
            // 
            // WizardTemplate2
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(Convert.ToInt32(SystemParameters.PrimaryScreenWidth * 0.65), Convert.ToInt32(SystemParameters.PrimaryScreenHeight * 0.6));
            this.Controls.Add(this.wizardControlHost);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.Name = "WizardTemplate2";
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.FormClosing += new FormClosingEventHandler(this.WizardTemplate2_FormClosing);
            this.Load += new EventHandler(this.WizardTemplate2_Load);
            this.SizeChanged += new EventHandler(this.WizardTemplate2_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
