/*
 * Shows four firmware-protection settings and copies them between the controls and the shared
 * settings dictionary. PopulateUIFromPluginDictionary maps the stored strings onto the combo box,
 * the radio pair and the two check boxes through the public properties, and
 * PopulatePluginDictionaryFromUI writes them back as strings. The security policy is held as the
 * combo box index (0 log only, 1 power off, 2 notify user), matching the item order in the markup,
 * and two private helpers translate between that index and the stored text. The check box labels
 * follow their state through the Checked and Unchecked handlers.
 */
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureStart
{
    /// <summary>
    /// Interaction logic for EventsAndRecoverySettings2.xaml
    /// </summary>
    public partial class EventsAndRecoverySettings2 : UserControl, ITabbedPluginPage, IPluginDictionaryChangeNotifier
    {
        public event NotifyHandler notifyParent;
        /// <summary>
        /// Subscribers added through the interface are stored in notifyParent, so raising
        /// notifyParent reaches them too.
        /// </summary>
        event NotifyHandler IPluginDictionaryChangeNotifier.KeyValueChanged
        {
            add
            {
                notifyParent += value;
            }
            remove
            {
                notifyParent -= value;
            }
        }
        /// <summary>
        /// Reads and writes the combo box index directly, so -1 means nothing is selected.
        /// </summary>
        public int SecurityEventPolicy
        {
            get
            {
                return this.securityEventPolicyCB.SelectedIndex;
            }
            set
            {
                this.securityEventPolicyCB.SelectedIndex = value;
            }
        }
        public bool BiosDataRecoveryPolicy
        {
            get
            {
                if (this.rbAutomatic.IsChecked.Value)
                    return true;
                else
                    return false;
            }
            set
            {
                this.rbAutomatic.IsChecked = value;
                // Setting the automatic button to false does not check the manual one, so the
                // manual button is set to the opposite to keep exactly one of the pair checked.
                this.rbManual.IsChecked = !(this.rbAutomatic.IsChecked);
            }
        }
        public bool PromptOnNetworkChange
        {
            get
            {
                if (this.tbNetworkController.IsChecked.Value)
                    return true;
                else
                    return false;
            }
            set
            {
                this.tbNetworkController.IsChecked = value;
            }
        }
        public bool SavePartitionTalbleonHardDisk
        {
            get
            {
                if (this.tbSaveRestoreHardDrive.IsChecked.Value)
                    return true;
                else
                    return false;
            }
            set
            {
                this.tbSaveRestoreHardDrive.IsChecked = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the EventsAndRecoverySettings2 class.
        /// </summary>
        public EventsAndRecoverySettings2()
        {
            InitializeComponent();
            // Index 2 is the third combo item, notify user, which shows until stored settings are
            // loaded.
            this.SecurityEventPolicy = 2; //Default Notify user
        }
        private void tbNetworkController_Checked(object sender, RoutedEventArgs e)
        {
            this.tbNetworkController.Content = Properties.Resources.chkBox_Enabled;
        }

        private void tbNetworkController_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tbNetworkController.Content = Properties.Resources.chkBox_Disabled;
        }

        private void tbSaveRestoreHardDrive_Checked(object sender, RoutedEventArgs e)
        {
            this.tbSaveRestoreHardDrive.Content = Properties.Resources.chkBox_Enabled;
        }

        private void tbSaveRestoreHardDrive_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tbSaveRestoreHardDrive.Content = Properties.Resources.chkBox_Disabled;
        }
        private int SetSecurityEventPolicy(string eventpolicy)
        {
            // A string that matches none of the three constants leaves the result at 0, so unknown
            // or blank stored text shows as log only; only the power off comparison ignores case.
            int eventinfo = 0;
            if (eventpolicy.Equals(Constants.eventpolicylogonly))
            {
                eventinfo = 0;
            }
            if (eventpolicy.Equals(Constants.eventpolicynotifyuser))
            {
                eventinfo = 2;
            }
            if (eventpolicy.Equals(Constants.eventpolicypoweroff, System.StringComparison.OrdinalIgnoreCase))
            {
                eventinfo = 1;
            }
            return eventinfo;
        }
        private string GetSecurityEventPolicy(int index)
        {
            string securityeventpolicy = "";
            // An index outside 0 to 2, such as -1 with no selection, leaves the empty string to be
            // stored.
            switch (index)
            {
                case 0:
                    securityeventpolicy = Constants.eventpolicylogonly;
                    break;
                case 2:
                    securityeventpolicy = Constants.eventpolicynotifyuser;
                    break;
                case 1:
                    securityeventpolicy = Constants.eventpolicypoweroff;
                    break;
            }
            return securityeventpolicy;
        }
        public void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            SecurityEventPolicy = SetSecurityEventPolicy((string)pluginInformationManager[SDKCore.FeatureType.BIOS]["SureStartSecurityEventPolicy"]);

            // Any value other than exactly Automatic, including a missing entry, selects Manual.
            BiosDataRecoveryPolicy =
                ((string)pluginInformationManager[SDKCore.FeatureType.BIOS]["SureStartRecoveryPolicy"] == "Automatic")
                ? true : false;

            PromptOnNetworkChange =
                ((string)pluginInformationManager[SDKCore.FeatureType.BIOS]["PromptOnNetworkControllerConfigChange"] == "Enable")
                ? true : false;

            // Both Enable and Enabled are accepted here, while saving below writes Enabled or
            // Disabled for this key but Enable or Disable for the network key.
            SavePartitionTalbleonHardDisk =
                ((string)pluginInformationManager[SDKCore.FeatureType.BIOS]["SaveRestoreSystemHardDrivePartitionTable"] == "Enable" || (string)pluginInformationManager[SDKCore.FeatureType.BIOS]["SaveRestoreSystemHardDrivePartitionTable"] == "Enabled")
                ? true : false;
        }
        public void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager)
        {
            pluginInformationManager[SDKCore.FeatureType.BIOS]["SureStartSecurityEventPolicy"] = GetSecurityEventPolicy(this.SecurityEventPolicy);
            pluginInformationManager[SDKCore.FeatureType.BIOS]["SureStartRecoveryPolicy"] = BiosDataRecoveryPolicy ? "Automatic" : "Manual";
            pluginInformationManager[SDKCore.FeatureType.BIOS]["PromptOnNetworkControllerConfigChange"] = PromptOnNetworkChange ? "Enable" : "Disable";
            pluginInformationManager[SDKCore.FeatureType.BIOS]["SaveRestoreSystemHardDrivePartitionTable"] = SavePartitionTalbleonHardDisk ? "Enabled" : "Disabled";
        }

    }
}
