using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UI.Templates.WizardTemplate;

namespace IXVEVO.Server.MIK.Report
{
    public class ReportWizard : SmsCustomDialog
    {
        public ConnectionManagerBase ConnectionManagerParam { get; set; }
        NavigationNode2 startNode;


        private IContainer components;
        private ElementHost reportWizardHost;
        private WizardTemplateControl wizardTemplateControl;

        public ReportWizard()
        {
            this.InitializeComponent();
            this.ConnectionManagerParam = null;
        }

        /// <summary>
        /// Modifies the x- and y-position of the form such that the form is
        /// displayed directly in the center of the current monitor.
        /// </summary>
        private void CenterFormToScreen()
        {
            // Obtain the bounding Screen instance and the associated working area
            var screen = Screen.FromControl(this);
            var workingArea = screen.WorkingArea;

            // Change the location of the wizard form accordingly
            this.Location = new Point()
            {
                X = Math.Max(workingArea.X, workingArea.X + (workingArea.Width - this.Width) / 2),
                Y = Math.Max(workingArea.Y, workingArea.Y + (workingArea.Height - this.Height) / 2)
            };
        }

        private void ReportWizard_Load(object sender, EventArgs e)
        {
            //Do not show while changing size.
            Visible = false;

            try
            {
                if (this.ConnectionManagerParam != null)
                {
                    ReportUtils.Initialise(this.ConnectionManagerParam);
                }
                else
                {
                    ReportUtils.Initialise(base.ConnectionManager);
                }
                LogService.GetInstance().Info("MIK Report wizard loading");
                //Initializes status panel.
                StatusMessageHelper.Initialize(wizardTemplateControl.StatusPanel);


                // Create and set the IPluginWizardUI derived object
                IPluginWizardUI pluginWizardUI = new HPReportUI();
                wizardTemplateControl.PolicyName = pluginWizardUI.PluginTitle;
                wizardTemplateControl.PolicyIcon = pluginWizardUI.PluginImage;
                wizardTemplateControl.RevokeSupported = pluginWizardUI.IsRevokeSupported;
                wizardTemplateControl.Unmange = pluginWizardUI.IsRevoked;
                wizardTemplateControl.ShowSearchBox = false;

                // Hide the navigation tree.
                wizardTemplateControl.ShowNavigationPanel = false;
                wizardTemplateControl.PreferredMaxSize = false;

                // Retrieving NavigationController2 from pluginWizardUI
                NavigationController2 navigationController = pluginWizardUI.NavigationController;

                // Retrieving NavigationNode2 from NavigationController2's Nodes list.
                startNode = navigationController.Nodes[0];

                //Setting custom start page header
                if (pluginWizardUI.StartPageInfo != null)
                {
                    WPFUserControls.StartPage2 startPage = new WPFUserControls.StartPage2();
                    WPFUserControls.Helper.PageHeaderInfo pageHeaderInfo =
                            new WPFUserControls.Helper.PageHeaderInfo(null, "", "");
                    pageHeaderInfo.Title = pluginWizardUI.StartPageInfo.Title;
                    pageHeaderInfo.Info = pluginWizardUI.StartPageInfo.Info;
                    pageHeaderInfo.ImageSource = pluginWizardUI.StartPageInfo.HeaderImageSource;
                    startPage.PageHeader = pageHeaderInfo;
                    //Image page assigned to start node control.Start node control is the control that gets displayed at the start of the wizard.
                    startNode.PageControl = startPage;
                    //Now assigning start page to the clientPageControls for all forward and backward navigations.
                    navigationController.PageControls[0] = startPage;
                }


                // Setting NavigationController2 and WizardUI2 into wizardTemplateControl
                wizardTemplateControl.PolicyUI = pluginWizardUI;
                wizardTemplateControl.NavigationController = navigationController;

                // Setting clicked starting node as selected to correctly bring up the starting page for each policy.
                navigationController.SelectedNode = startNode;

                    System.Drawing.Rectangle workingArea = Screen.GetWorkingArea(this);
                    Width = workingArea.Width - 100;
                    Height = workingArea.Height - 100;
            }
                catch (Exception ex)
            {
                string message = ex.Message;
                string stackTrace = ex.StackTrace;
                string innMessage = "";
                string innStackTrace = "";
                if (ex.InnerException != null)
                {
                    innMessage = ex.InnerException.Message;
                    innStackTrace = ex.InnerException.StackTrace;
                }
                MessageBox.Show(String.Format("Excecption: {0}\n{1}\nInner Exception: {2}\n{3}",
                               message, stackTrace, innMessage, innStackTrace), Properties.Resources.ErrorMessageTitle);
                LogService.GetInstance().Error("Exception caught while loading rport wizard", ex);
                MessageBox.Show(Properties.Resources.GeneralError, Properties.Resources.ErrorMessageTitle);
                this.Close();
                return;
            }

            //Setting visible.
            Visible = true;
        }

        private void ReportWizard_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Resize wizard according to system font settings
                ResizeWindow();

                // Center form to current screen
                CenterFormToScreen();
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
            }
        }

        private void ResizeWindow()
        {
          
        }

        /// <summary>
        ///Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

 
        #region Windows Form Designer generated code

        /// <summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportWizardHost = new System.Windows.Forms.Integration.ElementHost();
            this.wizardTemplateControl = new IXVEVO.Server.MIK.UI.Templates.WizardTemplate.WizardTemplateControl();
            this.SuspendLayout();
            // 
            // reportWizardHost
            // 
            this.reportWizardHost.AutoSize = true;
            this.reportWizardHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportWizardHost.Location = new System.Drawing.Point(0, 0);
            this.reportWizardHost.Name = "reportWizardHost";
            this.reportWizardHost.Size = new System.Drawing.Size(379, 321);
            this.reportWizardHost.TabIndex = 0;
            this.reportWizardHost.Text = "elementHost1";
            this.reportWizardHost.Child = this.wizardTemplateControl;
            // 
            // ReportWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(379, 321);
            this.Controls.Add(this.reportWizardHost);
            this.Name = "ReportWizard";
            this.Text = "Dashboard";
            this.Title = "Dashboard";
            this.Load += new System.EventHandler(this.ReportWizard_Load);
            this.SizeChanged += new System.EventHandler(this.ReportWizard_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
