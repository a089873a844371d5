/*
 * Code-behind for the page that edits the activate choice through two controls, activeDeviceGuard
 * and deactiveDeviceGuard. The ActivateDeviceGuard property keeps the two controls opposite each
 * other. The page also relabels tbVirtulization and tbHyperV with the Enabled or Disabled resource
 * text as they change. The plugin class reads and writes only ActivateDeviceGuard.
 */
using IXVEVO.Server.MIK.UIWizardTemplate.DeviceGuard.Properties;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.DeviceGuard
{
    /// <summary>
    /// Interaction logic for DeviceGuardPage.xaml
    /// </summary>
    public partial class DeviceGuardPage : UserControl
    {
        public bool ActivateDeviceGuard
        {
            // Only the active control is read; a null (indeterminate) IsChecked counts as
            // activated.
            get => activeDeviceGuard.IsChecked.GetValueOrDefault(true);            
            set
            {                
                // Checking one control and unchecking the other keeps them opposite; the second
                // assignment can raise the partner's handler, which calls this setter again.
                activeDeviceGuard.IsChecked = value;
                deactiveDeviceGuard.IsChecked = !value;                
            }
        }
        public DeviceGuardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Trace for checking activeDeviceGuard: the setter unchecks deactiveDeviceGuard, whose
        /// Unchecked handler sets true again. Neither control changes on that second pass, so no
        /// further events fire and the chain stops.
        /// </summary>
        private void activeDeviceGuard_Checked(object sender, RoutedEventArgs e)
        {            
            ActivateDeviceGuard = true;
        }

        private void activeDeviceGuard_Unchecked(object sender, RoutedEventArgs e)
        {            
            ActivateDeviceGuard = false;
        }

        private void deactiveDeviceGuard_Checked(object sender, RoutedEventArgs e)
        {            
            ActivateDeviceGuard = false;
        }

        private void deactiveDeviceGuard_Unchecked(object sender, RoutedEventArgs e)
        {            
            ActivateDeviceGuard = true;
        }        

        /// <summary>
        /// These toggles only change their caption here; their state plays no part in
        /// ActivateDeviceGuard.
        /// </summary>
        private void tbVirtulization_Checked(object sender, RoutedEventArgs e)
        {
            tbVirtulization.Content = Properties.Resources.Enabled_Opt;
        }

        private void tbVirtulization_Unchecked(object sender, RoutedEventArgs e)
        {
            tbVirtulization.Content = Properties.Resources.Disabled_Opt;
        }

        private void tbHyperV_Checked(object sender, RoutedEventArgs e)
        {
            tbHyperV.Content = Properties.Resources.Enabled_Opt;
        }

        private void tbHyperV_Unchecked(object sender, RoutedEventArgs e)
        {
            tbHyperV.Content = Properties.Resources.Disabled_Opt;
        }      

        private void deactiveDeviceGuard_Click(object sender, RoutedEventArgs e)
        {

        }

        private void activeDeviceGuard_Click(object sender, RoutedEventArgs e)
        {

        }        
    }
}
