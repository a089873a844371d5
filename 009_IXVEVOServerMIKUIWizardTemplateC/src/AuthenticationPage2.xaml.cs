/*
 * Binds five on/off checkboxes of a client-security wizard tab to the ClientSecurity feature
 * dictionary kept by the plugin information manager. The host calls PopulateUIFromPluginDictionary
 * to turn stored "True"/"False" strings into check states, and PopulatePluginDictionaryFromUI to
 * write them back; the password-manager entry is inverted in both directions. Checked and
 * Unchecked handlers switch each checkbox's label between the enabled and disabled resource texts,
 * and the Loaded handler sets all five labels once from the current states. Only the Windows logon
 * checkbox also reports its new value to KeyValueChanged subscribers, which are held in
 * notifyParent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using IXVEVO.Server.MIK.UI.Controls;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using  IXVEVO.Server.MIK.SDKCore;
using Newtonsoft.Json;

using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for AuthenticationPage2.xaml
    /// </summary>
    public partial class AuthenticationPage2 : UserControl, ITabbedPluginPage, IPluginDictionaryChangeNotifier
    {
        /// <summary>
        /// Delegate chain behind the explicit KeyValueChanged event; it is invoked directly by the
        /// Windows logon handlers.
        /// </summary>
        NotifyHandler notifyParent;

        public AuthenticationPage2()
        {

            InitializeComponent();

        }

        /// <summary>
        /// Each of these bool properties reads IsChecked.Value, so it assumes the checkbox holds
        /// true or false and not the indeterminate null state.
        /// </summary>
        public bool MFAWindowsLogonEnabled
        {
            get
            {
                return winLogonCB.IsChecked.Value;
            }
            set
            {
                winLogonCB.IsChecked = value;
            }
        }

        public bool MFAPreBootLogonEnabled
        {
            get
            {
                return powerOnAuthCB.IsChecked.Value;
            }
            set
            {
                powerOnAuthCB.IsChecked = value;
            }
        }

        public bool MFAOneStepLogonEnabled
        {
            get
            {
                return oneStepLogonCB.IsChecked.Value;
            }
            set
            {
                oneStepLogonCB.IsChecked = value;
            }
        }

        /// <summary>
        /// The checkbox state is the opposite of the stored value: a checked box is written as
        /// "False", and a stored "True" leaves it unchecked.
        /// </summary>
        public bool PasswordManagerDisabled
        {
            get
            {
                return passwordMgrCB.IsChecked.Value;
            }
            set
            {
                passwordMgrCB.IsChecked = value;
            }
        }

        public bool SpareKeyOnWindowsLogonEnabled
        {
            get
            {
                return spareKeyCB.IsChecked.Value;
            }
            set
            {
                spareKeyCB.IsChecked = value;
            }
        }

        /// <summary>
        /// Shows or hides the spare-key text and checkbox together, so the getter reports true only
        /// when both are visible.
        /// </summary>
        public bool SpareKeyCheckboxVisible
        {
            get
            {
                return spareKeyCB.IsVisible &&  spareKeyTB.IsVisible;   // Guard against an invalid system state before we get here. If both are not visible, then
                                                                        // nothing matters here.
            }
            set
            {
                if (!value) {
                    spareKeyTB.Visibility = Visibility.Collapsed;
                    spareKeyCB.Visibility = Visibility.Collapsed;
                }
                else
                {
                    spareKeyTB.Visibility = Visibility.Visible;
                    spareKeyCB.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Does the same as SpareKeyCheckboxVisible, but also gives the surrounding border a 1-unit
        /// bottom edge when shown and no edge when hidden.
        /// </summary>
        public bool SpareKeyVisible
        {
            get
            {
                return spareKeyCB.IsVisible && spareKeyTB.IsVisible;   // Guard against an invalid system state before we get here. If both are not visible, then
                                                                       // nothing matters here.
            }
            set
            {
                if (!value)
                {
                    spareKeyTB.Visibility = Visibility.Collapsed;
                    spareKeyCB.Visibility = Visibility.Collapsed;
                    spareKeyGridBorder.BorderThickness = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    spareKeyTB.Visibility = Visibility.Visible;
                    spareKeyCB.Visibility = Visibility.Visible;
                    spareKeyGridBorder.BorderThickness = new Thickness(0, 0, 0, 1);
                }
            }
        }

        #region IPluginDictionaryChangeNotifier Members

        /// <summary>
        /// Implemented explicitly, so callers can subscribe only through an
        /// IPluginDictionaryChangeNotifier reference; handlers are stored in notifyParent.
        /// </summary>
        event NotifyHandler IPluginDictionaryChangeNotifier.KeyValueChanged
        {
            add { notifyParent += value; }
            remove { notifyParent -= value; }
        }

        /// <summary>
        /// Setting IsChecked from code, as PopulateUIFromPluginDictionary does, also raises this
        /// handler when the value changes, so subscribers hear about loaded values as well.
        /// </summary>
        private void winLogonCB_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                winLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
                // Sends the key name and the new bool; any exception raised by the label update or
                // the notification is discarded so it does not leave the event handler.
                notifyParent("MFAWindowsLogonEnabled", MFAWindowsLogonEnabled);
            }
            catch { }
        }



        private void winLogonCB_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                winLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
                notifyParent("MFAWindowsLogonEnabled", MFAWindowsLogonEnabled);
            }
            catch { }

        }

        /// <summary>
        /// The remaining handlers only update their checkbox's label and send no change
        /// notification.
        /// </summary>
        private void powerOnAuthCB_Checked( object sender, RoutedEventArgs e )
        {
            powerOnAuthCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
        }

        private void powerOnAuthCB_Unchecked( object sender, RoutedEventArgs e )
        {
            powerOnAuthCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
        }

        private void oneStepLogonCB_Checked( object sender, RoutedEventArgs e )
        {
            oneStepLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
        }

        private void oneStepLogonCB_Unchecked( object sender, RoutedEventArgs e )
        {
            oneStepLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
        }

        private void passwordMgrCB_Checked( object sender, RoutedEventArgs e )
        {
            passwordMgrCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
        }

        private void passwordMgrCB_Unchecked( object sender, RoutedEventArgs e )
        {
            passwordMgrCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
        }

        private void spareKeyCB_Checked( object sender, RoutedEventArgs e )
        {
            spareKeyCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
        }

        private void spareKeyCB_Unchecked( object sender, RoutedEventArgs e )
        {
            spareKeyCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
        }

        /// <summary>
        /// Reads the ClientSecurity dictionary and sets each checkbox, which in turn fires its
        /// Checked or Unchecked handler when the state changes.
        /// </summary>
        void ITabbedPluginPage.PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, dynamic> clientSecurityFeature = pluginInfoManager[FeatureType.ClientSecurity];
            // Only the exact string "True" turns a box on; any other value, such as "true" or
            // "False", leaves it off.
            MFAWindowsLogonEnabled = (clientSecurityFeature["MFAWindowsLogonEnabled"] == "True");
            MFAOneStepLogonEnabled = (clientSecurityFeature["MFAOneStepLogonEnabled"] == "True");
            MFAPreBootLogonEnabled = (clientSecurityFeature["MFAPreBootLogonEnabled"] == "True");
            // Inverted mapping: a stored "True" gives an unchecked box, and any other value gives
            // a checked one.
            PasswordManagerDisabled = (clientSecurityFeature["PasswordManagerDisabled"] != "True");
            SpareKeyOnWindowsLogonEnabled = (clientSecurityFeature["SpareKeyOnWindowsLogonEnabled"] == "True");
        }

        /// <summary>
        /// Writes each check state back as the string "True" or "False", mirroring the mapping used
        /// when loading.
        /// </summary>
        void ITabbedPluginPage.PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, object> clientSecurityFeature = pluginInfoManager[FeatureType.ClientSecurity];
            clientSecurityFeature["MFAWindowsLogonEnabled"] = MFAWindowsLogonEnabled ? "True" : "False";
            clientSecurityFeature["MFAOneStepLogonEnabled"] = MFAOneStepLogonEnabled ? "True" : "False";
            clientSecurityFeature["MFAPreBootLogonEnabled"] = MFAPreBootLogonEnabled ? "True" : "False";
            // A checked password-manager box is written as "False" and an unchecked one as "True",
            // so a load followed by a save keeps the stored value.
            clientSecurityFeature["PasswordManagerDisabled"] = PasswordManagerDisabled ? "False" : "True";  // Inverted.
            clientSecurityFeature["SpareKeyOnWindowsLogonEnabled"] = SpareKeyOnWindowsLogonEnabled ? "True" : "False";
        }
        #endregion

        // This is needed because it takes a while to load the UI, and Visibility is buggy. So before the Interface XML is read and changes this
        // value, we want to have it be enabled. Loaded triggers before the XML read, and so this fixes it.
        private void authPageUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked fire only on changes, so a box whose starting state never
            // changed would otherwise keep its label from the markup; each label is set here from
            // the current state.
            if (winLogonCB.IsChecked == true)
            {
                winLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
            }
            else
            {
                winLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
            }

            if (powerOnAuthCB.IsChecked == true)
            { 
                powerOnAuthCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
            }
            else {
                powerOnAuthCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
            }

            if (passwordMgrCB.IsChecked == true)
            {
                passwordMgrCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
            }
            else {
                passwordMgrCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
            }

            if (oneStepLogonCB.IsChecked == true)
            {
                oneStepLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
            }
            else { 
                oneStepLogonCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
            }

            if (spareKeyCB.IsChecked == true)
            {
                spareKeyCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Enabled;
            }
            else {
                spareKeyCB.Content = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.chkBox_Disabled;
            }
        }

    }
}
