/*
 * Windows Forms "create baseline" page: a name box and a Create button. Create raises
 * CreateBaselineHandler with the typed (trimmed) name; an empty name raises nothing.
 */
using System;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class CreateBaseline : UserControl
    {
        public delegate void CreateBaselineDelegate(string baselineName);

        public event CreateBaselineDelegate CreateBaselineHandler;

        private readonly Label lblName = new Label();
        private readonly TextBox txtName = new TextBox();
        private readonly HPButton btnCreate = new HPButton();

        public CreateBaseline()
        {
            lblName.Text = "Baseline name:";
            lblName.Dock = DockStyle.Top;
            txtName.Dock = DockStyle.Top;
            btnCreate.Text = "Create";
            btnCreate.AutoSize = true;
            btnCreate.Dock = DockStyle.Top;
            btnCreate.Click += btnCreate_Click;
            // Top-docked controls are laid out from the last one added backwards, so adding them
            // in reverse stacks the label, the box and then the button from the top.
            Controls.Add(btnCreate);
            Controls.Add(txtName);
            Controls.Add(lblName);
        }

        /// <summary>
        /// Maps straight to the Create button's Enabled, and an HPButton repaints in its disabled
        /// colours when this turns false.
        /// </summary>
        public bool EnableCreateButton
        {
            get { return btnCreate.Enabled; }
            set { btnCreate.Enabled = value; }
        }

        /// <summary>
        /// Clears only the name, and Create's enabled state stays as it was set.
        /// </summary>
        public void ResetControls()
        {
            txtName.Text = string.Empty;
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            // Trimming makes a name of only spaces count as empty, so "  base1 " is raised as
            // "base1".
            string name = txtName.Text.Trim();
            // With no subscriber, the click does nothing.
            if (name.Length != 0 && CreateBaselineHandler != null)
            {
                CreateBaselineHandler(name);
            }
        }
    }
}
