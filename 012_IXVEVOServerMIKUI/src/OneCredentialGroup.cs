/*
 * A bordered tile that shows one credential's icon and name. Its delete button re-raises the click
 * as deleteButtonClick, passing the tile itself as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI
{
    public partial class OneCredentialGroup : UserControl
    {
        public event EventHandler deleteButtonClick;

        public string firstCredential
        {
            get
            {
                return firstCredText.Text;
            }

            set
            {
                firstCredText.Text = value;
            }
        }
        public Image firstCredIcon { set { firstCredPic.Image = value; } }

        public OneCredentialGroup()
        {
            InitializeComponent();
            this.AutoScaleMode = AutoScaleMode.Inherit;
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (deleteButtonClick != null)
                deleteButtonClick(this, e);
        }

        private void firstCredPic_MouseHover(object sender, EventArgs e)
        {
            // A new ToolTip is created on every hover and shows the label's current text.
            ToolTip tt = new ToolTip();
            tt.SetToolTip(this.firstCredPic, this.firstCredText.Text);
        }
    }
}
