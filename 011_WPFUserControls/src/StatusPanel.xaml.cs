/*
 * Status line with an optional animation image, a prompt and a details link. The XAML hides the
 * image unless Animate is true, and it hides the link through DetailsVisibilityConverter while
 * Details is null or empty. The link's tooltip holds Details only while the mouse is over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPFUserControls
{
	/// <summary>
	/// Interaction logic for StatusPanel.xaml
	/// </summary>
	public partial class StatusPanel : UserControl
	{
		///<summary>
		/// Dependency property for status panel
		///</summary>
		public static readonly DependencyProperty PromptProperty =
			DependencyProperty.Register("Prompt", typeof(string), typeof(StatusPanel));

		///<summary>
		/// Dependency property for status panel
		///</summary>
		public static readonly DependencyProperty DetailsProperty =
			DependencyProperty.Register("Details", typeof(string), typeof(StatusPanel));

		///<summary>
		/// Dependency property for status panel
		///</summary>
		public static readonly DependencyProperty AnimateProperty =
			DependencyProperty.Register("Animate", typeof(bool), typeof(StatusPanel));

		///<summary>
		/// Prompt Property
		///</summary>
		public string Prompt
		{
			get { return (string)GetValue(PromptProperty); }
			set { SetValue(PromptProperty, value); }
		}

		///<summary>
		/// Details Property
		///</summary>
		public string Details
		{
			get { return (string)GetValue(DetailsProperty); }
			set { SetValue(DetailsProperty, value); }
		}

		///<summary>
		/// Animate Property
		///</summary>
		public bool Animate
		{
			get { return (bool)GetValue(AnimateProperty); }
			set { SetValue(AnimateProperty, value); }
		}

		public StatusPanel()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Displays tooltip when mouse enters hyperlinkr
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Hyperlink_MouseEnter(object sender, MouseEventArgs e)
		{
			// Reads Details at hover time, so the tooltip reflects the latest value rather than
			// one captured earlier.
			txtDetails.ToolTip = this.Details;
		}

		/// <summary>
		/// Hides tooltip when mouse leaves the hyperlink
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Hyperlink_MouseLeave(object sender, MouseEventArgs e)
		{
			// Clearing on leave means the tooltip text exists only while the pointer is over the
			// link.
			txtDetails.ToolTip = "";
		}
	}
}
