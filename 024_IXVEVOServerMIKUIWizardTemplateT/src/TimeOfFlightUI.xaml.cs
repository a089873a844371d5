/*
 * WPF user control that loads its XAML markup, then sets a new TimeOfFlightViewModel as the
 * DataContext its bindings read from.
 */
using System.Windows.Controls;
using IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight.ViewModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight
{
    public partial class TimeOfFlightUI : UserControl
    {
        public TimeOfFlightUI()
        {
            InitializeComponent();
            DataContext = new TimeOfFlightViewModel();
        }
    }
}
