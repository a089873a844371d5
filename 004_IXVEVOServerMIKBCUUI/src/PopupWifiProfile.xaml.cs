/*
 * Hosts the Wi-Fi profile editor: it builds a PrebootWifiProfileViewModel from the given
 * AliasSetting, makes it the DataContext, and forwards every button and mouse event to it by
 * casting DataContext back. The PasswordBox is not data-bound, so the code pushes the view model's
 * clear-text password into it after construction and after import, and edits flow back through
 * OnPasswordChanged. The dialog closes on Cancel, or on OK only when the view model's Save
 * succeeds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.BCU.UI.Properties;
using IXVEVO.Server.MIK.BCU.UI.ViewModel;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.BCU.UI
{
    /// <summary>
    /// Interaction logic for PopupWifiProfile.xaml
    /// </summary>
    public partial class PopupWifiProfile : Window
    {
        public PopupWifiProfile(AliasSetting setting)
        {
            InitializeComponent();
            PrebootWifiProfileViewModel wifiProfileViewModel = new PrebootWifiProfileViewModel(setting);
            DataContext = wifiProfileViewModel;
            // DataContext must already be set here, because assigning Password raises
            // PasswordChanged, which casts DataContext and hands the password back to the view
            // model.
            Pb.Password = wifiProfileViewModel.PasswordClearText;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Save stores the serialized profile only when it validates; otherwise the dialog
            // stays open for correction.
            if (((PrebootWifiProfileViewModel)DataContext).Save())
            {
                this.Close();
            }
        }

        private void OnBrowseCaCert(object sender, RoutedEventArgs e)
        {
            ((PrebootWifiProfileViewModel)DataContext).OnBrowseCaCert();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PrebootWifiProfileViewModel)DataContext).OnPasswordChanged(((PasswordBox)sender).SecurePassword);
        }

        private void Password_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((PrebootWifiProfileViewModel)DataContext).ShowClearPassword = true;
        }

        private void Password_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((PrebootWifiProfileViewModel)DataContext).ShowClearPassword = false;
        }

        /// <summary>
        /// Hides the password again if the pointer leaves the image while pressed, since the
        /// mouse-up would then not reach this element.
        /// </summary>
        private void Password_OnMouseLeave(object sender, MouseEventArgs e)
        {
            ((PrebootWifiProfileViewModel)DataContext).ShowClearPassword = false;
        }

        private void Export_OnClick(object sender, RoutedEventArgs e)
        {
            ((PrebootWifiProfileViewModel)DataContext).Export();
        }

        private void Import_OnClick(object sender, RoutedEventArgs e)
        {
            PrebootWifiProfileViewModel wifiProfileViewModel = (PrebootWifiProfileViewModel)DataContext;
            wifiProfileViewModel.Import();
            // Import may replace the whole profile, so the unbound PasswordBox is refreshed by
            // hand.
            Pb.Password = wifiProfileViewModel.PasswordClearText;
        }
    }
}
