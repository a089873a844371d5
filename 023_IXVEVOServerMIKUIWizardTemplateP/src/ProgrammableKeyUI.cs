/*
 * Loads the tabbed layout with its modifier highlight borders and gives each page instance its own
 * fresh view model.
 */
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Util;
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ViewModel;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey
{
    /// <summary>
    /// Interaction logic for ProgrammableKeyUI.xaml
    /// </summary>
    public partial class ProgrammableKeyUI : UserControl
    {
        public ProgrammableKeyUI()
        {
            InitializeComponent();
            // Each new page creates a separate BaseViewModel, and the layout's bindings resolve
            // against it.
            DataContext = new BaseViewModel();
        }
    }
}
