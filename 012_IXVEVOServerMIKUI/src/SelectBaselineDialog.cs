/*
 * Lets the user pick an existing configuration baseline from the server, or create an empty one,
 * and exposes the result through SelectdBaseline. Load obtains the MIKCore instance and starts
 * populateBaselinesWorker, which fetches the baselines off the UI thread; its completion handler
 * fills the select control and restores any remembered choice. Creating a baseline runs on
 * createBaselineWorker; on success the dialog switches back to the select tab and reloads the
 * list. Pressing the select button resolves the choice through MIKCore, writes or clears the
 * remembered name and unique ID under HKCU, then closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.AdminConsole.Actions;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.Win32;
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using IXVEVO.Server.MIK.SDKCore;
using System.Reflection;
using IXVEVO.Server.MIK.UI.Controls;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.UI.Properties;
using System.Drawing;

namespace IXVEVO.Server.MIK.UI
{	
	public partial class SelectBaselineDialog : Microsoft.ConfigurationManagement.AdminConsole.SmsCustomDialog
	{
		/// <summary>
		/// Filled on the worker thread and read by the UI handlers; stays null until the first load
		/// has run.
		/// </summary>
		private List<BaselineConfigurationItem> baselineItems;
		/// <summary>
		/// Set by the select button, by a successful creation through its out parameter, and by the
		/// remembered-baseline lookup after each load.
		/// </summary>
		private BaselineConfigurationItem selectedBaseline;
		private MIKCore mikCore;
		/// <summary>
		/// Connection handed in by the caller; used only when the console's own ConnectionManager
		/// fails for a reason other than missing privileges.
		/// </summary>
		private ConnectionManagerBase connectionManagerParam;
		/// <summary>
		/// None loads every baseline; any other value asks MIKCore for the baselines of that
		/// feature only.
		/// </summary>
		private FeatureType specifiedFeatureType;
		private bool policyPresent;

		public SelectBaselineDialog()
		{
			selectedBaseline = null;
			connectionManagerParam = null;
			policyPresent = true;
			InitializeComponent();
		}

		public SelectBaselineDialog(ConnectionManagerBase connectionManager, bool policyPresent)
		{
			selectedBaseline = null;
			connectionManagerParam = connectionManager;
			this.policyPresent = policyPresent;
			specifiedFeatureType = FeatureType.None;
			InitializeComponent();
		}

		// API to select a baseline based on Specific feature. Used by Custom Actions.
		public SelectBaselineDialog(ConnectionManagerBase connectionManager, FeatureType featureType, bool policyPresent)
		{
			selectedBaseline = null;
			this.policyPresent = policyPresent;
			InitializeComponent();
			connectionManagerParam = connectionManager;
			specifiedFeatureType = featureType;
			// The create tab exists only after InitializeComponent, so it is removed here. The
			// load completion handler uses TabCount == 2 to tell whether creation is offered.
			if(!policyPresent)
			{
				tabBaseline.TabPages.Remove(tabPageCreateBaseline);
			}
		}

		/// <summary>
		/// Holds whichever baseline was last assigned: one picked at close, one just created, or
		/// the remembered one.
		/// </summary>
		public BaselineConfigurationItem SelectdBaseline
		{
			get
			{
				return this.selectedBaseline;
			}
		}


		private void SelectBaselineWindow_Load(object sender, EventArgs e)
		{
			try
			{
				// Missing privileges are reported and close the dialog. Because GetInstance threw
				// before assigning, mikCore stays null and the check below returns before any
				// loading starts.
				mikCore = MIKCore.GetInstance(base.ConnectionManager);
			}
            catch (MIKInSufficientPrivilegesException exception)
            {
				LogService.GetInstance().Error(exception.Message.ToString(), "SelectBaselineWindow_Load");
				System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(exception.Message.ToString(), "Error", System.Windows.Forms.MessageBoxButtons.OK);
				if (System.Windows.Forms.DialogResult.OK == result)
				{
					Close();
				}
			}
			catch
			{
				// Any other failure falls back to the caller's connection and hides the plugin
				// label.
				mikCore = MIKCore.GetInstance(connectionManagerParam);
				lblSelectPlugin.Visible = false;
			}

			if(mikCore == null)
			{
				LogService.GetInstance().Error("Unable to create MIK instance", "SelectBaselineWindow_Load");
				return;
			}

			populateBaselinesWorker.RunWorkerAsync();
			bool highContrast = SystemInformation.HighContrast;
			contrastChange(highContrast);
		}


		private void tabBaseline_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// A list that has not loaded yet is treated as empty.
				if(this.baselineItems == null || 0 == this.baselineItems.Count)
				{
					lblNoBaseline.Visible = true;
				}
				else
				{
					lblNoBaseline.Visible = false;
				}

				// Index 1 is the create tab; its inputs are reset each time it is shown.
				if(1 == tabBaseline.SelectedIndex)
				{
					this.createBaseline.ResetControls();
				}

				this.statusPanel.Prompt = "";
			}
			catch
			{
			}
		}

		private void createBaseline_CreateBaselineHandler(string baselineName)
		{
			// Requests that arrive while a creation is still running are ignored.
			if (!this.createBaselineWorker.IsBusy)
			{
				this.btnSelectBaseline.Enabled = false;
				this.createBaselineWorker.RunWorkerAsync(baselineName);
			}
		}

        private void btnSelectBaseline_Click(object sender, EventArgs e)
		{
			KeyValuePair<string, string> selectedItem = this.selectBaseline.SelectedBaseline;

			// A default pair means nothing is selected. With "remember" ticked the dialog stays
			// open; otherwise it closes, clears the stored values and keeps the current
			// selectedBaseline.
			if(selectedItem.Equals(default(KeyValuePair<string, string>)))
			{
				if(this.selectBaseline.RememberSelectedBaseline)
				{
					System.Windows.Forms.MessageBox.Show("Please select a baseline.", this.Text);
					return;
				}
			}
			else
			{
				// The list's key is the baseline's ModelName and is passed as UniqueID.
				this.selectedBaseline = this.mikCore.GetConfigurationBaseline(new ConfigurationBaselineProperties { Name = selectedItem.Value, UniqueID = selectedItem.Key });
			}

			if(this.selectBaseline.RememberSelectedBaseline)
			{
				WinRegistry.Write(RegistryHive.CurrentUser, BaselineHelper.BaselineRegistryPath, BaselineHelper.BaselineName, selectedItem.Value);
				WinRegistry.Write(RegistryHive.CurrentUser, BaselineHelper.BaselineRegistryPath, BaselineHelper.BaselineUniqueName, selectedItem.Key);
			}
			else
			{
				WinRegistry.Write(RegistryHive.CurrentUser, BaselineHelper.BaselineRegistryPath, BaselineHelper.BaselineName, "");
				WinRegistry.Write(RegistryHive.CurrentUser, BaselineHelper.BaselineRegistryPath, BaselineHelper.BaselineUniqueName, "");
			}

			this.Close();
		}

        private void populateBaselinesWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

			// DoWork runs on a worker thread, so UI changes are posted back to the form; the
			// controls stay disabled until the completion handler re-enables them.
			this.BeginInvoke(new Action(() =>
			{
				this.statusPanel.Prompt = Properties.Resources.LoadingBaselines;
				this.statusPanel.Animate = true;
				this.tabBaseline.Enabled = false;
				this.btnSelectBaseline.Enabled = false;
			}));

			if (this.specifiedFeatureType == FeatureType.None)
            {
				this.baselineItems = this.mikCore.GetAllConfigurationBaselines();
			}
			else
            {
				this.baselineItems = this.mikCore.GetSpecificConfigurationBaselines(specifiedFeatureType,policyPresent);
			}
        }

        private void populateBaselinesWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
			LogService.GetInstance().Info($"{MethodBase.GetCurrentMethod().Name}");
			this.statusPanel.Prompt = "";
			this.statusPanel.Animate = false;
			this.tabBaseline.Enabled = true;
			this.btnSelectBaseline.Enabled = true;
			if (e.Error != null)
			{
				LogService.GetInstance().Error(e.Error.Message, MethodBase.GetCurrentMethod().Name);
				return;
			}
			if (0 == this.baselineItems.Count)
			{
				// When the list is empty but the create tab is present, the user is sent there and
				// the empty select page is disabled.
				if (2 == this.tabBaseline.TabCount)
				{
					this.tabBaseline.SelectedTab = this.tabPageCreateBaseline;
					this.tabPageSelectBaseline.Enabled = false;
				}
				else
				{
					LogService.GetInstance().Info($"{MethodBase.GetCurrentMethod().Name}: No baseline found");
				}

				return;
			}

			LogService.GetInstance().Info($"{MethodBase.GetCurrentMethod().Name}: Baselines found. Populating baseline list.");
			Dictionary<string, string> baselineDict = new Dictionary<string, string>();
			foreach (var baseline in this.baselineItems)
			{
                try
                {
					LogService.GetInstance().Info($"Adding baseline detail: Id = {baseline.ModelName}, Name= {baseline.Name}");
					// Dictionary.Add throws on a repeated ModelName, so only the first baseline
					// with that ID is shown. For example, two entries with ModelName "A" yield one
					// list item.
					baselineDict.Add(baseline.ModelName, baseline.Name);
                }
                catch(ArgumentException)
                {
					LogService.GetInstance().Error($"Duplicate Baseline detail enountered. Ignoring.");
				}
			}

			this.selectBaseline.BaselineNames = baselineDict;

			// A remembered baseline that MIKCore can still resolve ticks the "remember" box;
			// otherwise it is unticked.
			this.selectedBaseline = BaselineHelper.GetRememberedBaseline(this.mikCore);
			if (this.selectedBaseline != null)
			{
				this.selectBaseline.RememberSelectedBaseline = true;
			}
			else
			{
				this.selectBaseline.RememberSelectedBaseline = false;
			}
		}

        private void createBaselinesWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
			string baselineName = e.Argument as string;

			this.BeginInvoke(new Action(() =>
			{
				this.statusPanel.Prompt = Properties.Resources.CreatingBaselines;
				this.statusPanel.Animate = true;
				this.createBaseline.EnableCreateButton = false;
				this.tabBaseline.Enabled = false;
			}));
			
			// The out argument writes the new baseline straight into the selectedBaseline field.
			// The boxed MIKResult is unboxed in the completion handler.
			MIKResult result = this.mikCore.CreateEmptyBaseline(baselineName, out selectedBaseline);
			e.Result = result;
		}

        private void createBaselinesWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
			MIKResult result = e.Error == null ? (MIKResult)e.Result : default(MIKResult);
			if (e.Error == null && MIKResult.OK == result)
			{
				this.statusPanel.Prompt = "A new baseline has been successfully created.";
				this.statusPanel.Animate = false;
				// The select page may have been disabled by an empty load, so it is enabled again
				// before the list is reloaded.
				this.tabPageSelectBaseline.Enabled = true;
				this.tabBaseline.SelectedTab = this.tabPageSelectBaseline;
				this.createBaseline.ResetControls();

				this.statusPanel.Prompt = Properties.Resources.LoadingBaselines;
				this.statusPanel.Animate = true;
				if (!this.populateBaselinesWorker.IsBusy)
				{
					this.populateBaselinesWorker.RunWorkerAsync();
				}
			}
			else
			{
				this.statusPanel.Prompt = Properties.Resources.BaselineCreationFailed;
				this.statusPanel.Animate = false;
			}

			// Runs whether or not creation succeeded, so the user can retry after a failure.
			this.tabBaseline.Enabled = true;
			this.createBaseline.EnableCreateButton = true;
			this.btnSelectBaseline.Enabled = true;
		}

		/// <summary>
		/// High contrast gives the tab control, bottom panel and plugin label ControlDark text;
		/// otherwise they use ControlText.
		/// </summary>
		private void contrastChange(bool hc)
		{
			if (hc.Equals(true))
			{
				// User has turned on HighContrast
				tabBaseline.ForeColor = System.Drawing.SystemColors.ControlDark;
				panelBottom.ForeColor = System.Drawing.SystemColors.ControlDark;
				lblSelectPlugin.ForeColor = System.Drawing.SystemColors.ControlDark;
			}
			else
			{
				// User has turned off high contrast
				tabBaseline.ForeColor = System.Drawing.SystemColors.ControlText;
				panelBottom.ForeColor = System.Drawing.SystemColors.ControlText;
				lblSelectPlugin.ForeColor = System.Drawing.SystemColors.ControlText;
			}
		}

		private void lblSelectPlugin_SystemColorsChanged(object sender, EventArgs e)
		{
			// Re-read whenever system colours change, so the text colours follow the contrast
			// setting while the dialog is open.
			bool highContrast = SystemInformation.HighContrast;
			contrastChange(highContrast);
		}
    }
}
