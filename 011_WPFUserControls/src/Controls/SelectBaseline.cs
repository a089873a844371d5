/*
 * Windows Forms baseline chooser: a list of configuration baselines (BaselineNames maps each
 * baseline's ID to its name and shows the names) and a "remember" check box. SelectedBaseline is
 * the chosen ID/name pair, or the default pair when nothing is chosen.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class SelectBaseline : UserControl
    {
        private readonly ListBox lstBaselines = new ListBox();
        private readonly CheckBox chkRemember = new CheckBox();

        public SelectBaseline()
        {
            lstBaselines.Dock = DockStyle.Fill;
            lstBaselines.DisplayMember = "Value";
            lstBaselines.IntegralHeight = false;
            chkRemember.Dock = DockStyle.Bottom;
            chkRemember.Text = "Remember the selected baseline";
            Controls.Add(lstBaselines);
            Controls.Add(chkRemember);
        }

        public Dictionary<string, string> BaselineNames
        {
            set
            {
                lstBaselines.Items.Clear();
                if (value == null)
                {
                    return;
                }
                foreach (var pair in value)
                {
                    lstBaselines.Items.Add(pair);
                }
            }
        }

        public KeyValuePair<string, string> SelectedBaseline
        {
            get
            {
                return lstBaselines.SelectedItem is KeyValuePair<string, string> pair ? pair : default(KeyValuePair<string, string>);
            }
        }

        public bool RememberSelectedBaseline
        {
            get { return chkRemember.Checked; }
            set { chkRemember.Checked = value; }
        }
    }
}
