/*
 * Defines the export choices for a created key and the wizard's summary page, a WPF user control
 * whose markup puts cancel and save buttons at the bottom right. Their Click handlers are attached
 * by name in the XAML.
 */
using IXVEVO.Server.MIK.SDKCore;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Entities;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Label = System.Windows.Controls.Label;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    /// <summary>
    /// Zero is INVALID_TYPE, so a default-initialized value means no choice. The other members have
    /// explicit numbers that stay fixed if the values are stored or compared as integers.
    /// </summary>
    public enum EXPORT_TYPE
    {
        INVALID_TYPE = 0,
        CREATE_EXPORT = 1,
        CREATE_EXPORT_REVOCE = 2,
        CREATE_EXPORT_ONE_DRIVE = 3,
        CREATE_EXPORT_KMS = 4
    }

    /// <summary>
    /// Interaction logic for BiosSummayPage.xaml
    /// </summary>
    public partial class BiosSummayPage : UserControl
    {
        public BiosSummayPage()
        {
            // Loading the XAML here is also what attaches the two Click handlers below.
            InitializeComponent();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void buttonSavePolicy_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
