namespace IXVEVO.Server.MIK.UI
{
    partial class SelectBaselineDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectBaselineDialog));
			this.tabBaseline = new System.Windows.Forms.TabControl();
			this.tabPageSelectBaseline = new System.Windows.Forms.TabPage();
			this.selectBaseline = new IXVEVO.Server.MIK.UI.Controls.SelectBaseline();
			this.tabPageCreateBaseline = new System.Windows.Forms.TabPage();
			this.lblNoBaseline = new System.Windows.Forms.Label();
			this.createBaseline = new IXVEVO.Server.MIK.UI.Controls.CreateBaseline();
			this.populateBaselinesWorker = new System.ComponentModel.BackgroundWorker();
			this.createBaselineWorker = new System.ComponentModel.BackgroundWorker();
			this.panelMain = new System.Windows.Forms.TableLayoutPanel();
			this.panelBottom = new System.Windows.Forms.TableLayoutPanel();
			this.statusPanel = new IXVEVO.Server.MIK.UI.Controls.StatusPanel();
			this.lblSelectPlugin = new System.Windows.Forms.Label();
			this.btnSelectBaseline = new IXVEVO.Server.MIK.UI.Controls.HPButton();
			this.tabBaseline.SuspendLayout();
			this.tabPageSelectBaseline.SuspendLayout();
			this.tabPageCreateBaseline.SuspendLayout();
			this.panelMain.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabBaseline
			// 
			this.tabBaseline.Controls.Add(this.tabPageSelectBaseline);
			this.tabBaseline.Controls.Add(this.tabPageCreateBaseline);
			resources.ApplyResources(this.tabBaseline, "tabBaseline");
			this.tabBaseline.Name = "tabBaseline";
			this.tabBaseline.SelectedIndex = 0;
			this.tabBaseline.SelectedIndexChanged += new System.EventHandler(this.tabBaseline_SelectedIndexChanged);
			// 
			// tabPageSelectBaseline
			// 
			this.tabPageSelectBaseline.Controls.Add(this.selectBaseline);
			resources.ApplyResources(this.tabPageSelectBaseline, "tabPageSelectBaseline");
			this.tabPageSelectBaseline.Name = "tabPageSelectBaseline";
			this.tabPageSelectBaseline.UseVisualStyleBackColor = true;
			// 
			// selectBaseline
			// 
			resources.ApplyResources(this.selectBaseline, "selectBaseline");
			this.selectBaseline.BackColor = System.Drawing.Color.White;
			this.selectBaseline.Name = "selectBaseline";
			this.selectBaseline.RememberSelectedBaseline = false;
			// 
			// tabPageCreateBaseline
			// 
			this.tabPageCreateBaseline.Controls.Add(this.lblNoBaseline);
			this.tabPageCreateBaseline.Controls.Add(this.createBaseline);
			resources.ApplyResources(this.tabPageCreateBaseline, "tabPageCreateBaseline");
			this.tabPageCreateBaseline.Name = "tabPageCreateBaseline";
			this.tabPageCreateBaseline.UseVisualStyleBackColor = true;
			// 
			// lblNoBaseline
			// 
			resources.ApplyResources(this.lblNoBaseline, "lblNoBaseline");
			this.lblNoBaseline.Name = "lblNoBaseline";
			// 
			// createBaseline
			// 
			resources.ApplyResources(this.createBaseline, "createBaseline");
			this.createBaseline.BackColor = System.Drawing.Color.White;
			this.createBaseline.EnableCreateButton = true;
			this.createBaseline.Name = "createBaseline";
			this.createBaseline.CreateBaselineHandler += new IXVEVO.Server.MIK.UI.Controls.CreateBaseline.CreateBaselineDelegate(this.createBaseline_CreateBaselineHandler);
			// 
			// populateBaselinesWorker
			// 
			this.populateBaselinesWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.populateBaselinesWorker_DoWork);
			this.populateBaselinesWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.populateBaselinesWorker_RunWorkerCompleted);
			// 
			// createBaselineWorker
			// 
			this.createBaselineWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.createBaselinesWorker_DoWork);
			this.createBaselineWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.createBaselinesWorker_RunWorkerCompleted);
			// 
			// panelMain
			// 
			resources.ApplyResources(this.panelMain, "panelMain");
			this.panelMain.Controls.Add(this.panelBottom, 0, 1);
			this.panelMain.Controls.Add(this.tabBaseline, 0, 0);
			this.panelMain.Name = "panelMain";
			// 
			// panelBottom
			// 
			resources.ApplyResources(this.panelBottom, "panelBottom");
			this.panelBottom.Controls.Add(this.statusPanel, 0, 0);
			this.panelBottom.Controls.Add(this.lblSelectPlugin, 1, 0);
			this.panelBottom.Controls.Add(this.btnSelectBaseline, 2, 0);
			this.panelBottom.Name = "panelBottom";
			// 
			// statusPanel
			// 
			resources.ApplyResources(this.statusPanel, "statusPanel");
			this.statusPanel.BackColor = System.Drawing.Color.White;
			this.statusPanel.Name = "statusPanel";
			// 
			// lblSelectPlugin
			// 
			resources.ApplyResources(this.lblSelectPlugin, "lblSelectPlugin");
			this.lblSelectPlugin.Name = "lblSelectPlugin";
			this.lblSelectPlugin.SystemColorsChanged += new System.EventHandler(this.lblSelectPlugin_SystemColorsChanged);
			// 
			// btnSelectBaseline
			// 
			resources.ApplyResources(this.btnSelectBaseline, "btnSelectBaseline");
			this.btnSelectBaseline.BackColor = System.Drawing.Color.CornflowerBlue;
			this.btnSelectBaseline.BackColorDisabled = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(220)))));
			this.btnSelectBaseline.BackColorEnabled = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(149)))), ((int)(((byte)(237)))));
			this.btnSelectBaseline.BackColorPressed = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(180)))), ((int)(((byte)(255)))));
			this.btnSelectBaseline.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.btnSelectBaseline.ForeColorDisabled = System.Drawing.Color.LightGray;
			this.btnSelectBaseline.ForeColorEnabled = System.Drawing.Color.White;
			this.btnSelectBaseline.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(140)))), ((int)(((byte)(230)))));
			this.btnSelectBaseline.Name = "btnSelectBaseline";
			this.btnSelectBaseline.UseVisualStyleBackColor = false;
			this.btnSelectBaseline.Click += new System.EventHandler(this.btnSelectBaseline_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panelMain);
			this.Name = "SelectBaselineDialog";
			this.Load += new System.EventHandler(this.SelectBaselineWindow_Load);
			this.tabBaseline.ResumeLayout(false);
			this.tabPageSelectBaseline.ResumeLayout(false);
			this.tabPageSelectBaseline.PerformLayout();
			this.tabPageCreateBaseline.ResumeLayout(false);
			this.tabPageCreateBaseline.PerformLayout();
			this.panelMain.ResumeLayout(false);
			this.panelBottom.ResumeLayout(false);
			this.panelBottom.PerformLayout();
			this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabBaseline;
        private System.Windows.Forms.TabPage tabPageSelectBaseline;
        private System.Windows.Forms.TabPage tabPageCreateBaseline;
        private Controls.SelectBaseline selectBaseline;
        private Controls.CreateBaseline createBaseline;
        private Controls.HPButton btnSelectBaseline;
        private System.Windows.Forms.Label lblNoBaseline;
        private System.ComponentModel.BackgroundWorker populateBaselinesWorker;
        private System.ComponentModel.BackgroundWorker createBaselineWorker;
        private Controls.StatusPanel statusPanel;
        private System.Windows.Forms.TableLayoutPanel panelMain;
        private System.Windows.Forms.TableLayoutPanel panelBottom;
        private System.Windows.Forms.Label lblSelectPlugin;
    }
}
