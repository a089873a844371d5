/*
 * Deploys a configuration baseline to a collection. The dialog lists the site's collections with
 * whether the baseline is already deployed to each (DeployedYes/DeployedNo); the user picks one and
 * presses Deploy, which resolves the collection's ID and calls MIKCore.DeployPolicy. Listing and
 * deploying run on background workers; the status panel shows progress and the outcome, and a
 * successful deploy marks the row as deployed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Controls;
using IXVEVO.Server.MIK.UI.Properties;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace IXVEVO.Server.MIK.UI
{
    public class DeploymentDialog2 : Form
    {
        private readonly BaselineConfigurationItem baseline;
        /// <summary>
        /// Both background workers read baseline and mikCore; the dialog does not change either of
        /// them.
        /// </summary>
        private readonly MIKCore mikCore;
        private readonly ListView listCollections = new ListView();
        private readonly StatusPanel statusPanel = new StatusPanel();
        private readonly HPButton btnDeploy = new HPButton();
        /// <summary>
        /// loadWorker runs once, when the form loads; deployWorker runs once for each accepted
        /// Deploy click.
        /// </summary>
        private readonly BackgroundWorker loadWorker = new BackgroundWorker();
        private readonly BackgroundWorker deployWorker = new BackgroundWorker();

        /// <summary>
        /// editFlag is true once the policy has been saved into the baseline (every caller passes it
        /// after a save); the dialog deploys whatever the baseline holds.
        /// </summary>
        public DeploymentDialog2(BaselineConfigurationItem configurationBaseline, MIKCore objMIKCore, bool editFlag)
        {
            baseline = configurationBaseline;
            mikCore = objMIKCore;

            Text = Resources.DeployBaseline;
            Size = new Size(560, 420);
            MinimumSize = new Size(420, 300);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;

            // The resource is a format string, and its {0} receives the baseline name.
            Label lblDescription = new Label { Dock = DockStyle.Top, Height = 48, Padding = new Padding(8), Text = string.Format(Resources.DeployBselineDescription, baseline?.Name) };

            listCollections.Dock = DockStyle.Fill;
            listCollections.View = View.Details;
            listCollections.FullRowSelect = true;
            listCollections.MultiSelect = false;
            listCollections.HideSelection = false;
            // Column 0 holds the collection name, which the Deploy click sends to the worker.
            // Column 1 holds the deployed text, which a successful deploy rewrites.
            listCollections.Columns.Add("Collection", 360);
            listCollections.Columns.Add("Deployed", 140);

            statusPanel.Dock = DockStyle.Fill;
            btnDeploy.Text = Resources.DeployBaseline;
            btnDeploy.Dock = DockStyle.Right;
            btnDeploy.Width = 140;
            btnDeploy.Click += btnDeploy_Click;
            Panel panelBottom = new Panel { Dock = DockStyle.Bottom, Height = 40, Padding = new Padding(6) };
            panelBottom.Controls.Add(statusPanel);
            panelBottom.Controls.Add(btnDeploy);

            // Dock layout handles the last-added control first. So lblDescription takes the top,
            // panelBottom takes the bottom, and the list fills the middle. Inside the panel,
            // btnDeploy takes the right and the status panel fills the rest.
            Controls.Add(listCollections);
            Controls.Add(panelBottom);
            Controls.Add(lblDescription);

            // DoWork runs off the UI thread; anything it throws arrives in the completion handler
            // as e.Error.
            loadWorker.DoWork += (s, e) => e.Result = GetCollections(mikCore, baseline);
            loadWorker.RunWorkerCompleted += loadWorker_RunWorkerCompleted;
            // The collection name is read on the UI thread at click time, so the worker never
            // touches the ListView.
            deployWorker.DoWork += (s, e) => e.Result = DeployToCollection(mikCore, baseline, (string)e.Argument);
            deployWorker.RunWorkerCompleted += deployWorker_RunWorkerCompleted;
            // Loading starts when the form is first shown, not when it is constructed.
            Load += DeploymentDialog2_Load;
        }

        /// <summary>Every collection of the site, paired with whether the baseline is deployed to it.</summary>
        internal static List<KeyValuePair<string, bool>> GetCollections(MIKCore core, BaselineConfigurationItem baseline)
        {
            // This makes one IsBaselineDeployed call per name, and the rows keep the order that
            // GetAllCollectionNames returns.
            return core.GetAllCollectionNames()
                .Select(name => new KeyValuePair<string, bool>(name, BaselineHelper.IsBaselineDeployed(baseline, name)))
                .ToList();
        }

        /// <summary>
        /// Deploys the baseline to the named collection. An unknown name gives no ID, which
        /// DeployPolicy answers with INVALID_COLLECTION_POOL.
        /// </summary>
        internal static MIKResult DeployToCollection(MIKCore core, BaselineConfigurationItem baseline, string collectionName)
        {
            LogService.GetInstance().Info(string.Format("Deploying baseline \"{0}\" to collection \"{1}\"", baseline.Name, collectionName));
            MIKResult result = core.DeployPolicy(baseline, core.GetCollectionID(collectionName));
            // The result is written by its enum name, for example SUCCESS or
            // INVALID_COLLECTION_POOL.
            LogService.GetInstance().Info(string.Format("Deployment of baseline \"{0}\" to collection \"{1}\": {2}", baseline.Name, collectionName, result));
            return result;
        }

        private void DeploymentDialog2_Load(object sender, EventArgs e)
        {
            statusPanel.Prompt = Resources.LoadingCollection;
            statusPanel.Animate = true;
            // The button stays disabled until the list has loaded, so no deploy can start on an
            // empty list.
            btnDeploy.Enabled = false;
            loadWorker.RunWorkerAsync();
        }

        private void loadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The panel is reset before the error check, so a failed load still re-enables the
            // button. The error message then replaces the prompt, and the list stays empty.
            statusPanel.Prompt = "";
            statusPanel.Animate = false;
            btnDeploy.Enabled = true;
            if (e.Error != null)
            {
                LogService.GetInstance().Error(e.Error);
                statusPanel.Prompt = e.Error.Message;
                return;
            }
            // BeginUpdate and EndUpdate suspend repainting while the rows are added. Clearing
            // first keeps a reload from duplicating rows.
            listCollections.BeginUpdate();
            listCollections.Items.Clear();
            foreach (KeyValuePair<string, bool> collection in (List<KeyValuePair<string, bool>>)e.Result)
            {
                // For example, the pair ("Sales", true) becomes a row "Sales" with the DeployedYes
                // text.
                listCollections.Items.Add(new ListViewItem(new[] { collection.Key, collection.Value ? Resources.DeployedYes : Resources.DeployedNo }));
            }
            listCollections.EndUpdate();
        }

        private void btnDeploy_Click(object sender, EventArgs e)
        {
            // With no row selected, the user gets a message box and no worker starts.
            if (listCollections.SelectedItems.Count == 0)
            {
                MessageBox.Show(Resources.SelectCollection, Text);
                return;
            }
            // Calling RunWorkerAsync on a busy worker throws InvalidOperationException, so a click
            // that arrives during a deploy is ignored.
            if (deployWorker.IsBusy)
            {
                return;
            }
            statusPanel.Prompt = Resources.DeployBaseline + " ...";
            statusPanel.Animate = true;
            btnDeploy.Enabled = false;
            deployWorker.RunWorkerAsync(listCollections.SelectedItems[0].Text);
        }

        private void deployWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            statusPanel.Animate = false;
            btnDeploy.Enabled = true;
            // A worker exception is reported as FAILED_TO_DEPLOY_POLICY. If DeployPolicy throws,
            // the prompt reads "Unable to deploy baseline ... (FAILED_TO_DEPLOY_POLICY)."
            MIKResult result = e.Error == null ? (MIKResult)e.Result : MIKResult.FAILED_TO_DEPLOY_POLICY;
            if (result == MIKResult.SUCCESS)
            {
                // On success, the selected row's Deployed column is set to DeployedYes, so the
                // list shows the new state without reloading.
                listCollections.SelectedItems[0].SubItems[1].Text = Resources.DeployedYes;
                statusPanel.Prompt = string.Format("Baseline \"{0}\" deployed to \"{1}\".", baseline.Name, listCollections.SelectedItems[0].Text);
            }
            else
            {
                statusPanel.Prompt = string.Format("Unable to deploy baseline \"{0}\" ({1}).", baseline.Name, result);
            }
        }
    }
}
