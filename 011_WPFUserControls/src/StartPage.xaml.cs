/*
 * Start page with a header and a Start button; a click calls the single StartPolicyHandler
 * subscriber if there is one. In the XAML, the PageHeader value becomes the DataContext of the
 * header control.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WPFUserControls
{
	/// <summary>
	/// Interaction logic for StartPage.xaml
	/// </summary>
public partial class StartPage2 : UserControl
    {
        // // Dependency Properties
        public static readonly DependencyProperty PageHeaderProperty =
            DependencyProperty.Register("PageHeader", typeof(Helper.PageHeaderInfo), typeof(StartPage2));

        // Event Delegate
		public delegate void StartPolicyDelegate();

		/// <summary>
		/// Keeps one handler only: an add while one is attached is ignored, and a remove is tried
		/// only when one exists.
		/// </summary>
		public event StartPolicyDelegate StartPolicyHandler
		{
			add
			{
				if (StartPolicyEvent == null)
					StartPolicyEvent += value;
			}
			remove
			{
				if (StartPolicyEvent != null)
					StartPolicyEvent -= value;
			}
		}

		protected event StartPolicyDelegate StartPolicyEvent;
	 
        // // Properties
        public Helper.PageHeaderInfo PageHeader
        {
            get { return (Helper.PageHeaderInfo)GetValue(PageHeaderProperty); }
            set { SetValue(PageHeaderProperty, value); }
        }
        
		// //constructor
		public StartPage2()
		{
			this.InitializeComponent();
		}

		// // MAIN Events //
		private void btnStart_Click(object sender, RoutedEventArgs e)
		{
			// With no subscriber, clicking Start does nothing.
			if (StartPolicyEvent != null)
			{
				StartPolicyEvent();
			}
		}
	}
}
