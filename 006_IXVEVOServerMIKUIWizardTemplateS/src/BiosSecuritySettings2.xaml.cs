/*
 * Presents five BIOS protection toggles and moves their states to and from named entries of the
 * BIOS feature dictionary as "Enable" or "Disable" strings. PopulateUIFromPluginDictionary sets
 * each toggle through a bool property, and PopulatePluginDictionaryFromUI reads them back; each
 * property wraps one toggle's IsChecked. The paired Checked and Unchecked handlers relabel their
 * toggle with the enabled or disabled resource text whenever its state changes, so loading values
 * also refreshes the labels.
 */
using IXVEVO.Server.MIK.UI.Controls;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using System.Windows;
using System.Windows.Controls;


namespace IXVEVO.Server.MIK.UIWizardTemplate.SureStart
{
	/// <summary>
    /// Interaction logic for BiosSecuritySettings2.xaml
    /// </summary>
    public partial class BiosSecuritySettings2 : UserControl, ITabbedPluginPage
    {
        public BiosSecuritySettings2()
        {
			InitializeComponent();
        }
		
        /// <summary>
        /// The getter reads IsChecked.Value, so the toggle must hold true or false; a null
        /// (indeterminate) state throws InvalidOperationException instead of returning false.
        /// </summary>
        public bool BootImageIntegrityVerification 
        {
            get 
            {
                if (!this.tbBootBlockData.IsChecked.Value)
                {
                    return false;
                }
                return true;
            }
            set { this.tbBootBlockData.IsChecked = value;}
        }

		/// <summary>
		/// Backs the BootImageRuntimeVerification entry through tbRuntimeScanning; the other
		/// properties pair toggles and keys the same way.
		/// </summary>
		public bool BootImagIntegrityVerifcationAtRuntime
		{
			get
			{
                if (!this.tbRuntimeScanning.IsChecked.Value)
                {
                    return false;
                }
                return true;
            }
            set { this.tbRuntimeScanning.IsChecked = value; }
		}

		public bool LockBiosVersionUpdating
		{
			get
			{
                if (!this.tbLockBiosVersion.IsChecked.Value)
                {
                    return false;
                }
                return true;
            }
            set { this.tbLockBiosVersion.IsChecked = value; }
		}

		public bool BiosSettingProtection
		{
			get 
            {
                if (!this.tbBiosSettingsProtection.IsChecked.Value)
                {
                    return false;
                }
                return true;
            }
            set { this.tbBiosSettingsProtection.IsChecked = value; }
		}

		public bool FirmwareRuntimeIntrusionPreventionDectection
		{
			get
			{
                if (!this.tbFirmwareRuntime.IsChecked.Value)
                {
                    return false;
                }
                return true;
            }
            set { this.tbFirmwareRuntime.IsChecked = value;}
		}

		/// <summary>
		/// Each key written here is read back under the same name in
		/// PopulateUIFromPluginDictionary, so renaming a key means changing both methods.
		/// </summary>
		public void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager)
		{
            // Reads the pre-boot toggle directly instead of through
            // BootImageIntegrityVerification; comparing with true maps a null state to "Disable"
            // instead of throwing.
            pluginInformationManager[SDKCore.FeatureType.BIOS]["BootImagePreBootVerification"] = this.tbBootBlockData.IsChecked == true ? "Enable" : "Disable";  
			pluginInformationManager[SDKCore.FeatureType.BIOS]["BootImageRuntimeVerification"] = this.BootImagIntegrityVerifcationAtRuntime == true ? "Enable" : "Disable";
            pluginInformationManager[SDKCore.FeatureType.BIOS]["LockBIOSVersion"] = this.LockBiosVersionUpdating == true ? "Enable" : "Disable";
            pluginInformationManager[SDKCore.FeatureType.BIOS]["SureStartBIOSSettingsProtection"] = this.BiosSettingProtection == true ? "Enable" : "Disable";
            pluginInformationManager[SDKCore.FeatureType.BIOS]["RuntimeFWIntrusionPreventionAndOrDetection"] = this.FirmwareRuntimeIntrusionPreventionDectection == true ? "Enable" : "Disable";
        }

		/// <summary>
		/// An entry counts as enabled only if it is exactly "Enable"; null or any other string,
		/// such as "enable", unchecks the toggle, and a non-string value makes the cast throw.
		/// </summary>
		public void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
		{
            // Assigning a property sets IsChecked, which raises Checked or Unchecked when the
            // state changes and so updates that toggle's label too.
            this.BootImageIntegrityVerification = (string)pluginInformationManager[SDKCore.FeatureType.BIOS]["BootImagePreBootVerification"] == "Enable";
            this.BootImagIntegrityVerifcationAtRuntime = (string)pluginInformationManager[SDKCore.FeatureType.BIOS]["BootImageRuntimeVerification"] == "Enable";
            this.LockBiosVersionUpdating = (string)pluginInformationManager[SDKCore.FeatureType.BIOS]["LockBIOSVersion"] == "Enable";
            this.BiosSettingProtection = (string)pluginInformationManager[SDKCore.FeatureType.BIOS]["SureStartBIOSSettingsProtection"] == "Enable";
            this.FirmwareRuntimeIntrusionPreventionDectection = (string)pluginInformationManager[SDKCore.FeatureType.BIOS]["RuntimeFWIntrusionPreventionAndOrDetection"] == "Enable";
		}

		/// <summary>
		/// Each Checked and Unchecked pair follows the same pattern: the label swaps between the
		/// enabled and disabled resource strings.
		/// </summary>
		private void tbBootBlockData_Checked(object sender, RoutedEventArgs e)
		{
			this.tbBootBlockData.Content = Properties.Resources.chkBox_Enabled;
		}

		private void tbBootBlockData_Unchecked(object sender, RoutedEventArgs e)
		{
            this.tbBootBlockData.Content = Properties.Resources.chkBox_Disabled;
		}

		private void tbRuntimeScanning_Checked(object sender, RoutedEventArgs e)
		{
            this.tbRuntimeScanning.Content = Properties.Resources.chkBox_Enabled;
		}

		private void tbRuntimeScanning_Unchecked(object sender, RoutedEventArgs e)
		{
            this.tbRuntimeScanning.Content = Properties.Resources.chkBox_Disabled;
		}

		private void tbLockBiosVersion_Checked(object sender, RoutedEventArgs e)
		{
            this.tbLockBiosVersion.Content = Properties.Resources.chkBox_Enabled;
		}

		private void tbLockBiosVersion_Unchecked(object sender, RoutedEventArgs e)
		{
            this.tbLockBiosVersion.Content = Properties.Resources.chkBox_Disabled;
		}

		private void tbBiosSettingsProtection_Checked(object sender, RoutedEventArgs e)
		{
            this.tbBiosSettingsProtection.Content = Properties.Resources.chkBox_Enabled;
		}

		private void tbBiosSettingsProtection_Unchecked(object sender, RoutedEventArgs e)
		{
            this.tbBiosSettingsProtection.Content = Properties.Resources.chkBox_Disabled;
		}

		private void tbFirmwareRuntime_Checked(object sender, RoutedEventArgs e)
		{
            this.tbFirmwareRuntime.Content = Properties.Resources.chkBox_Enabled;
		}

		/// <summary>
		/// Last pair relabels the firmware runtime toggle, whose state feeds the
		/// RuntimeFWIntrusionPreventionAndOrDetection entry.
		/// </summary>
		private void tbFirmwareRuntime_Unchecked(object sender, RoutedEventArgs e)
		{
            this.tbFirmwareRuntime.Content = Properties.Resources.chkBox_Disabled;
		}
    }
}
