/*
 * Empty user control whose XAML holds only a blank Grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFUserControls
{
	/// <summary>
	/// Interaction logic for SureView.xaml
	/// </summary>
	public partial class SureView : UserControl
	{
		public SureView()
		{
			this.InitializeComponent();
		}
	}
}
