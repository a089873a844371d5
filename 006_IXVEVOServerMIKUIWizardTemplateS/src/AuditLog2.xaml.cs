/*
 * Shows one toggle for gathering BIOS audit-log events and maps it to the "AuditLog" entry of the
 * BIOS feature dictionary as "Enable" or "Disable". Loading sets the toggle through
 * GatherLogEvents, and saving reads it back the same way. The Checked and Unchecked handlers keep
 * the toggle's label in step with its state.
 */
using IXVEVO.Server.MIK.UI.Controls;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureStart
{
    /// <summary>
    /// Interaction logic for AuditLog2.xaml
    /// </summary>
    public partial class AuditLog2 : UserControl, ITabbedPluginPage
	{
		
        public AuditLog2()
        {
			InitializeComponent();
        }

        private void tbSureStartEventLog_Checked(object sender, RoutedEventArgs e)
        {
            this.tbSureStartEventLog.Content = Properties.Resources.chkBox_Enabled;
        }

        private void tbSureStartEventLog_Unchecked(object sender, RoutedEventArgs e)
        {
            this.tbSureStartEventLog.Content = Properties.Resources.chkBox_Disabled;
        }

        public void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            // Only an exact, case-sensitive "Enable" turns the toggle on; a null or any other
            // string leaves it off.
            this.GatherLogEvents = (string)pluginInformationManager[SDKCore.FeatureType.BIOS]["AuditLog"] == "Enable";
        }

        public void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager)
        {
            pluginInformationManager[SDKCore.FeatureType.BIOS]["AuditLog"] = this.GatherLogEvents ? "Enable" : "Disable";
        }

        public bool GatherLogEvents
        {
            get 
            {
                // Reading IsChecked.Value needs the toggle to hold true or false; a null
                // (indeterminate) state throws InvalidOperationException.
                if (!this.tbSureStartEventLog.IsChecked.Value)
                {
                    return false;
                }
                return true;
            }
            set { this.tbSureStartEventLog.IsChecked = value; }
        }
    }
}
