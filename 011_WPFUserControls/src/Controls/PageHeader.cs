/*
 * Windows Forms page header: the page icon on the left, the title (bold) and an information
 * line beside it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class PageHeader : UserControl
    {
        private readonly PictureBox pictureBox = new PictureBox();
        private readonly Label lblTitle = new Label();
        private readonly Label lblInfo = new Label();

        public PageHeader()
        {
            // The icon box is fixed at 48 by 48 pixels, and Zoom scales the image to fit inside it
            // while keeping its aspect ratio.
            pictureBox.Size = new Size(48, 48);
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Dock = DockStyle.Left;
            lblTitle.AutoSize = true;
            lblTitle.Dock = DockStyle.Top;
            // The title keeps the font family that the control has at construction time, but at 14
            // points and bold.
            lblTitle.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            lblInfo.AutoSize = true;
            lblInfo.Dock = DockStyle.Top;
            // The five-pixel left padding keeps the text away from the icon.
            var textPanel = new Panel { Dock = DockStyle.Fill, AutoSize = true, Padding = new Padding(5, 0, 0, 0) };
            textPanel.Controls.Add(lblInfo);
            textPanel.Controls.Add(lblTitle);
            // Dock layout handles the last-added control first, so the add order matters.
            // pictureBox takes the left edge before textPanel fills the rest. Inside the panel,
            // lblTitle takes the top before lblInfo, so the title sits above the info line.
            Controls.Add(textPanel);
            Controls.Add(pictureBox);
        }

        public Image Image
        {
            get { return pictureBox.Image; }
            set { pictureBox.Image = value; }
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        public string Info
        {
            get { return lblInfo.Text; }
            set { lblInfo.Text = value; }
        }
    }
}
