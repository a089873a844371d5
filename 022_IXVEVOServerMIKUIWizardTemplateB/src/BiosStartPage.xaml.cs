/*
 * Shows the wizard's start page as a WPF user control whose markup is an empty grid; the
 * constructor only loads that markup.
 */
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Entities;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using IXVEVO.Server.MIK.SDKCore;

using Newtonsoft.Json;
using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    /// <summary>
    /// Interaction logic for BiosStartPage.xaml
    /// </summary>
    public partial class BiosStartPage : UserControl
    {
        internal delegate void OpenAutomatedDriverManagementControl();
        internal delegate void OpenBaselineDriverConfigurationControl();
        public BiosStartPage()
        {
            // InitializeComponent is generated from the XAML and must run first, or the page stays
            // blank and named elements stay null.
            InitializeComponent();
        }
    }
}
