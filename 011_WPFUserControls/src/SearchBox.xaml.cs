/*
 * Wraps a TextBox with a grey prompt that the XAML shows only while the box is empty. It re-raises
 * the inner TextChanged with this control as sender. The constructor loads the default prompt from
 * the resource strings and sets the side-button flag to false.
 */
using System.Windows;
using System.Windows.Controls;
using WPFUserControls.Properties;

namespace WPFUserControls
{
	/// <summary>
	/// Interaction logic for SearchBox.xaml
	/// </summary>
	public partial class SearchBox : System.Windows.Controls.UserControl
	{
		// //constructor
		public SearchBox()
		{
			this.InitializeComponent();

			// set default to prompt text
			SetCurrentValue(PromptTextProperty, WPFUserControls.Properties.Resources.SearchBoxDefault);

			// sets default state of searchbutton to false
			ShowSideButton = false;
		}
		// // Dependency Properties
		// used to bind prompt
		public static readonly DependencyProperty PromptTextProperty =
			DependencyProperty.Register("PromptText", typeof(string), typeof(SearchBox));

		// used to switch image on right side button
		public static readonly DependencyProperty ShowSideButtonProperty =
			DependencyProperty.Register("ShowSideButton", typeof(bool), typeof(SearchBox));

		// // Events		
		public delegate void TextChangedDelegate(object sender, TextChangedEventArgs e);

		/// <summary>
		/// Holds at most one handler: an add while one is attached is ignored, and a remove while
		/// none is attached does nothing.
		/// </summary>
		public event TextChangedDelegate TextChanged
		{
			add
			{
				if (OnTextChanged == null)
					OnTextChanged += value;
			}
			remove
			{
				if (OnTextChanged != null)
					OnTextChanged -= value;
			}
		}

		protected event TextChangedDelegate OnTextChanged;

		// // Properties
		public string Text
		{
			get
			{
				return TextField.Text;
			}
			set
			{
				TextField.Text = value;
			}
		}

		/// <summary>
		/// Set custom prompt text for the SearchBox
		/// </summary>
		public string PromptText
		{
			get { return (string)GetValue(PromptTextProperty); }
			set { SetValue(PromptTextProperty, value); }
		}
		public bool ShowSideButton
		{
			get { return (bool)GetValue(ShowSideButtonProperty); }
			set { SetValue(ShowSideButtonProperty, value); }
		}

		// // MAIN Events //
		private void TextField_TextChanged(object sender, TextChangedEventArgs e)
		{
			// With no subscriber, the event is left unhandled and keeps bubbling; with one, it is
			// marked handled after the call.
			if (OnTextChanged != null)
			{
				OnTextChanged(this, e);
				e.Handled = true; // supress additional call up the UI stack
			}
		}
	}
}
