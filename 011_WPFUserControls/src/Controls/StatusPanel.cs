/*
 * Windows Forms status line: a busy bar shown while Animate is true, followed by the Prompt text.
 */
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class StatusPanel : UserControl
    {
        private readonly ProgressBar progressBar = new ProgressBar();
        private readonly Label lblPrompt = new Label();

        public StatusPanel()
        {
            // Marquee style moves continuously and needs no progress value.
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.Width = 60;
            progressBar.Dock = DockStyle.Left;
            progressBar.Visible = false;
            lblPrompt.Dock = DockStyle.Fill;
            lblPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // The progress bar is added last, so it is docked first and takes the left 60 pixels;
            // the prompt fills what is left.
            Controls.Add(lblPrompt);
            Controls.Add(progressBar);
        }

        public string Prompt
        {
            get { return lblPrompt.Text; }
            set { lblPrompt.Text = value; }
        }

        /// <summary>
        /// The requested state is kept in this field because the bar's Visible getter reports false
        /// whenever the panel itself is hidden.
        /// </summary>
        private bool animate;

        public bool Animate
        {
            get { return animate; }
            set { animate = value; progressBar.Visible = value; }
        }
    }
}
