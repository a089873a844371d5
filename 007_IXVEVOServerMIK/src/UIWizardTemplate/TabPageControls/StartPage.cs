/*
 * A wizard start page with a header, showing an image, title and info text, and a Start Policy
 * button. Image, Title and Info read and write the header control that InitializeComponent
 * creates. Clicking the button raises StartPolicyEvent, which outside code subscribes to through
 * StartPolicHandler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UIWizardTemplate.TabPageControls
{

    public class StartPage : UserControl
    {
        
        public delegate void StartPolicyDelegate();

        private System.ComponentModel.IContainer components;
        private Button startPolicyButton;
        private TableLayoutPanel mainPanel;
        private UI.Controls.PageHeader pageHeader;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(typeof(Image), "null")]
        [Description("Plugin page icon"), Category("Appearance")]
        public Image Image
        {
            get { return this.pageHeader.Image; }
            set { this.pageHeader.Image = value; }
        }
        
        [Description("Plugin page title"), Category("Appearance")]
        public string Title
        {
            get { return this.pageHeader.Title; }
            set { this.pageHeader.Title = value; }
        }

        [Description("Plugin page information"), Category("Appearance")]
        public string Info
        {
            get { return this.pageHeader.Info; }
            set { this.pageHeader.Info = value; }
        }
        /// <summary>
        /// The add accessor stores a handler only when none is set, so any later subscription is
        /// ignored. The remove accessor runs -= whenever a handler exists; removing a different
        /// delegate leaves the stored one in place.
        /// </summary>
        public event StartPolicyDelegate StartPolicHandler
        {
            add
            {
                if (StartPolicyEvent == null)
                {
                    StartPolicyEvent += value;
                }
            }
            remove
            {
                if (StartPolicyEvent != null)
                {
                    StartPolicyEvent -= value;
                }
            }
        }

        /// <summary>
        /// This is the backing event for StartPolicHandler. Because it is protected, derived pages
        /// can use += on it directly, which skips the one-handler check in the add accessor.
        /// </summary>
        protected event StartPolicyDelegate StartPolicyEvent;

  
        public StartPage()
        {
            // Image, Title and Info dereference pageHeader, so this call must run before any of
            // them is used.
            this.InitializeComponent();
        }

        private void startPolicyButton_Click(object sender, EventArgs e)
        {
            // The null check lets clicks do nothing when no handler is attached.
            if (StartPolicyEvent != null) StartPolicyEvent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit Dispose, when disposing is true, and only
            // if it was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.startPolicyButton = new System.Windows.Forms.Button();
            this.mainPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pageHeader = new IXVEVO.Server.MIK.UI.Controls.PageHeader();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // startPolicyButton
            // 
            this.startPolicyButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.startPolicyButton.AutoSize = true;
            this.startPolicyButton.BackColor = System.Drawing.Color.CornflowerBlue;
            this.startPolicyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.startPolicyButton.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.startPolicyButton.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.startPolicyButton.Location = new System.Drawing.Point(290, 213);
            this.startPolicyButton.Name = "startPolicyButton";
            this.startPolicyButton.Size = new System.Drawing.Size(156, 44);
            this.startPolicyButton.TabIndex = 11;
            this.startPolicyButton.Text = "Start Policy";
            this.startPolicyButton.UseVisualStyleBackColor = false;
            this.startPolicyButton.Click += new System.EventHandler(this.startPolicyButton_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mainPanel.ColumnCount = 2;
            this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.mainPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainPanel.Controls.Add(this.startPolicyButton, 1, 1);
            this.mainPanel.Controls.Add(this.pageHeader, 0, 0);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.RowCount = 2;
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.mainPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainPanel.Size = new System.Drawing.Size(666, 533);
            this.mainPanel.TabIndex = 12;
            // 
            // pageHeader
            // 
            this.pageHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pageHeader.AutoSize = true;
            this.pageHeader.BackColor = System.Drawing.Color.White;
            this.mainPanel.SetColumnSpan(this.pageHeader, 2);
            this.pageHeader.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.pageHeader.Info = "Information text";
            this.pageHeader.Location = new System.Drawing.Point(4, 5);
            this.pageHeader.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pageHeader.MinimumSize = new System.Drawing.Size(0, 200);
            this.pageHeader.Name = "pageHeader";
            this.pageHeader.Size = new System.Drawing.Size(658, 200);
            this.pageHeader.TabIndex = 12;
            this.pageHeader.Title = "Header title";
            // 
            // StartPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.mainPanel);
            this.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "StartPage";
            this.Size = new System.Drawing.Size(666, 533);

            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
