/*
 * A bordered panel that shows two credentials side by side, each as an icon above its name, joined
 * by "AND". Hovering an icon shows the name as a tooltip. The delete button raises
 * deleteButtonClick with the control as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI
{
    public partial class TwoCredentialGroup : UserControl
    {
		private readonly ToolTip credTooltip = new ToolTip();

		public TwoCredentialGroup()
		{
			InitializeComponent();
			this.Disposed += (s, e) => credTooltip.Dispose();
			// Replaces the Font scaling set in InitializeComponent, so this control scales the
			// same way as its parent.
			this.AutoScaleMode = AutoScaleMode.Inherit;
		}

		public string firstCredential
		{
			get { return firstCredText.Text; }
			set { firstCredText.Text = value; }
		}

		public string secondCredential
		{
			get { return secondCredText.Text; }
			set { secondCredText.Text = value; }
		}

		/// <summary>
		/// Write-only; it replaces the designer's default icon.
		/// </summary>
		public Image firstCredIcon
		{
			set { firstCredPic.Image = value; }
		}

		public Image secondCredIcon	
		{
			set { secondCredPic.Image = value; }
		}

		public event EventHandler deleteButtonClick;

		private void firstCredPic_MouseHover(object sender, EventArgs e)
		{
			// The shared ToolTip shows the label's current text.
			credTooltip.SetToolTip(firstCredPic, firstCredText.Text);
		}

		private void secondCredPic_MouseHover(object sender, EventArgs e)
		{
			credTooltip.SetToolTip(secondCredPic, secondCredText.Text);
		}

		private void firstCredText_Click(object sender, EventArgs e)
		{

		}

		private void TwoCredentialGroup_MouseHover(object sender, EventArgs e)
		{
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			// The null check lets the button be clicked when no handler is attached.
			if (deleteButtonClick != null)
			{
				deleteButtonClick(this, e);
			}
		}
	}
}
