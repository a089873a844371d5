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

        private ToolTip credToolTip;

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
            this.Disposed += (s, e) => { if (credToolTip != null) credToolTip.Dispose(); };
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (deleteButtonClick != null)
                deleteButtonClick(this, e);
        }

        private void firstCredPic_MouseHover(object sender, EventArgs e)
        {
            // A single ToolTip is reused on every hover and shows the label's current text.
            if (credToolTip == null)
                credToolTip = new ToolTip();
            credToolTip.SetToolTip(this.firstCredPic, this.firstCredText.Text);
        }
    }
}
