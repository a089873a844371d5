/*
 * Provides a wizard page where the user picks a provisioning command (initial, update or
 * deprovision) and the file paths of a signing key and a key-endorsement certificate, then stores
 * those files through the MIK core singleton. The page's values are copied to and from the plugin
 * dictionary under the BIOS password feature key, and the host hears about deprovision toggles
 * through notifyParent, which the interface's KeyValueChanged event wraps. StoreCertificate is the
 * single routine that writes certificates. Both the Submit button and every read of
 * IsCertificateSubmitted run it, so reading that property also rewrites the status label and can
 * enable radio buttons.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    using IXVEVO.Server.MIK.SDKCore;
    using IXVEVO.Server.MIK.UI.Templates.Interfaces;
    using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Properties;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Controls = System.Windows.Controls;
    using System.Security;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    public partial class ProvisioningPage : System.Windows.Controls.UserControl, ITabbedPluginPage, IPluginDictionaryChangeNotifier
    {
        // We need a mikCore object from the constructor
        private MIKCore mikCoreObj;
        /// <summary>
        /// Set true by StoreCertificate after any successful store, in update mode with no KEK
        /// path, or when the key check passes. A failed store does not clear it, so an earlier
        /// result carries over unless a missing path triggers the key check.
        /// </summary>
        private bool isCertificateSubmitted  = false;
        private bool CreatePolicyFlow;

        /// <summary>
        /// Raised with the key "Deprovision" and the new checked state by the deprovision Checked
        /// and Unchecked handlers.
        /// </summary>
        public event NotifyHandler notifyParent;

        /// <summary>
        /// InitializeComponent must run first so the named controls exist before any property
        /// touches them.
        /// </summary>
        public ProvisioningPage( MIKCore mikCore, bool isCreateFlow)
        {
            this.InitializeComponent();
            this.mikCoreObj = mikCore;
            CreatePolicyFlow = isCreateFlow;
        }

        public bool DeprovisionEnabled
        {
            // Nullable.Value throws if the check box holds null (indeterminate).
            get { return this.optDeprov.IsChecked.Value; }
            set { this.optDeprov.IsChecked = value; }
        }

        public string SigningKeyPath
        {
            get 
            { 
                // Null text is returned as empty, so StoreCertificate's != "" test treats a null
                // box and an empty box alike as a missing path.
                return tbSigningKey.Text == null ? string.Empty : tbSigningKey.Text; 
            }
            set 
            { 
                tbSigningKey.Text = value; 
            }
        }

        public string KEKeyCertificatePath
        {
            get 
            { 
                return tbKeyEndorCert.Text == null ? string.Empty : tbKeyEndorCert.Text; 
            }
            set 
            { 
                tbKeyEndorCert.Text = value; 
            }
        }
        public bool IsCertificateSubmitted
        {
            // Each read stores the certificates again; any exception from that is swallowed and
            // reported as not submitted.
            get 
            {
                try
                {
                    StoreCertificate();
                }
                catch
                {
                    isCertificateSubmitted = false;
                    
                }
                
                // When deprovision is checked the answer is true whatever the store did, because
                // no certificate is needed to deprovision.
                return optDeprov.IsChecked != false ? true: isCertificateSubmitted; 
            }

        }
        public P21Commands P21CommandType
        {
            get
            {
                // IsChecked != false counts null as checked. The order of the tests gives initial
                // precedence over update and update over deprovision, and NONE is returned when
                // nothing is selected.
                if (optInitialProv.IsChecked != false)
                    return P21Commands.INITIAL_PROVISION;
                else if (optUpdateProv.IsChecked != false)
                    return P21Commands.UPDATE_PROVISION;
                else if (optDeprov.IsChecked != false)
                    return P21Commands.DE_PROVISION;
                else
                    return P21Commands.NONE;

            }
            set
            {
                // NONE or any other value leaves every radio button as it was.
                if (value == P21Commands.INITIAL_PROVISION)
                    optInitialProv.IsChecked = true;
                else if (value == P21Commands.UPDATE_PROVISION)
                    optUpdateProv.IsChecked = true;
                else if (value == P21Commands.DE_PROVISION)
                    optDeprov.IsChecked = true;
            }

        }


        public string ProvisioningType()
        {
            // Returns the localized label for the selected command, or an empty string when none
            // is checked.
            if (optInitialProv.IsChecked != false)
                return Properties.Resources.PR_InitialProvisioning_Label;
            else if (optUpdateProv.IsChecked != false)
                return Properties.Resources.PR_UpdateProvisioning_Label;
            else if (optDeprov.IsChecked != false)
                return Properties.Resources.PR_Deprovision_Label;
            else
                return "";

        }


        #region ITabbedPluginPage Members

        public void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager)
        {
            var featureDict = pluginInformationManager[FeatureType.BIOSPasswordManagementPlugin];
            featureDict["SigningKeyPath"] = this.SigningKeyPath;
            featureDict["KEKeyCertificatePath"] = this.KEKeyCertificatePath;
            // The enum is stored as a value and read back through ToString and Enum.TryParse in
            // PopulateUIFromPluginDictionary.
            featureDict["P21CommandType"] = this.P21CommandType;
        }
        public void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            System.Collections.Generic.Dictionary<string, dynamic> pluginDictionary = pluginInformationManager[FeatureType.BIOSPasswordManagementPlugin];
            // The string "NULL" marks an unset path and becomes empty. The Dictionary indexer
            // throws if a key is absent.
            SigningKeyPath = (pluginDictionary["SigningKeyPath"] == "NULL") ? string.Empty : pluginDictionary["SigningKeyPath"];

            KEKeyCertificatePath = (pluginDictionary["KEKeyCertificatePath"] == "NULL") ? string.Empty : pluginDictionary["KEKeyCertificatePath"];
            P21Commands enumResult = P21Commands.INITIAL_PROVISION;

            // TryParse overwrites enumResult even when it fails, setting it to the enum's default,
            // so the INITIAL_PROVISION starting value is not a fallback.
            Enum.TryParse(pluginDictionary["P21CommandType"].ToString(), out enumResult);
            P21CommandType = enumResult;
        }
        #endregion
        private void btnKeyEndorCert_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box  
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            // Each filter is a display text and a pattern separated by '|', so the pairs offer
            // .pfx files first and then all files.
            dlg.Filter = "Certificate Files(*.pfx) | *.pfx|All Files(*.*) | *.*";

            // Show open file dialog box  
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();

            // Process open file dialog box results  
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Open document  
                KEKeyCertificatePath = dlg.FileName;
            }
            
        }

        /// <summary>
        /// Same dialog flow as the key-endorsement button, but it fills the signing key path.
        /// </summary>
        private void btnSigningKey_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box  
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "Certificate Files(*.pfx) | *.pfx|All Files(*.*) | *.*";

            // Show open file dialog box  
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();

            // Process open file dialog box results  
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // Open document  
                SigningKeyPath = dlg.FileName;
            }
            
        }

        /// <summary>
        /// Stores the certificates, then resets the beam manager on the core singleton.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            StoreCertificate();

            IXVEVO.Server.MIK.SDKCore.MIKCore.GetInstance(null).ResetBeamManager(); 
        }
        /// <summary>
        /// The KEK path is cleared because, in update mode, an empty KEK path still counts as
        /// submitted in StoreCertificate.
        /// </summary>
        private void optUpdateProv_Checked(object sender, RoutedEventArgs e)
        {
            btnSubmit.IsEnabled = true;
            KEKeyCertificatePath = "";
            StatusLbl.Content = "";

        }
        /// <summary>
        /// Disables Submit and clears both paths and the status before telling the host, since
        /// deprovisioning uses no certificates.
        /// </summary>
        private void optDeprov_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                btnSubmit.IsEnabled = false;
                SigningKeyPath = "";
                KEKeyCertificatePath = "";
                StatusLbl.Content = "";
                notifyParent("Deprovision", true);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Stores the signing key, then the KEK certificate, each with an empty SecureString
        /// password, and builds a status text that can span several lines. Example: in initial mode
        /// with both paths empty, both "path" errors are shown and CheckForP21Keys alone decides
        /// the flag. In update mode with a signing path that stores successfully and no KEK path,
        /// the flag is true and no key check runs.
        /// </summary>
        private void StoreCertificate()
        {
            bool noSigningKeyPath = false, noKEKeyCertPath = false;

            IXVEVO.Server.MIK.SDKCore.MIKCore mikCore = IXVEVO.Server.MIK.SDKCore.MIKCore.GetInstance(null);
            SecureString password = new SecureString();

            if (mikCore != null)
            {
                if (SigningKeyPath != "")
                {
                    IXVEVO.Server.MIK.SDKCore.MIKResult result = mikCore.StoreP21Certificate(IXVEVO.Server.MIK.SDKCore.P21Certificate.SIGNING_KEY_CERT, SigningKeyPath, password);

                    if (result == IXVEVO.Server.MIK.SDKCore.MIKResult.SUCCESS)
                    {
                        // This assignment replaces any earlier status, so each call begins a new
                        // message; the KEK branch below appends to it.
                        StatusLbl.Content = signingKey.Text + Properties.Resources.PR_Cert_Success;
                        isCertificateSubmitted = true;

                    }
                    else
                    {
                        StatusLbl.Content = Properties.Resources.PR_Cert_Error;
                    }
                }
                else
                {
                    StatusLbl.Content = signingKey.Text + " " + Properties.Resources.PR_Certpath_Error;
                    noSigningKeyPath = true;
                }

                if (KEKeyCertificatePath != "")
                {
                    IXVEVO.Server.MIK.SDKCore.MIKResult result = mikCore.StoreP21Certificate(IXVEVO.Server.MIK.SDKCore.P21Certificate.KEK_CERT, KEKeyCertificatePath, password);

                    if (result == IXVEVO.Server.MIK.SDKCore.MIKResult.SUCCESS)
                    {
                        // Appended after a newline so the results for both files stay visible
                        // together.
                        StatusLbl.Content = StatusLbl.Content?.ToString() + "\n" + keyEndorCert.Text + Properties.Resources.PR_Cert_Success;
                        isCertificateSubmitted = true;
                        // A stored KEK certificate makes the update and deprovision choices
                        // available.
                        optDeprov.IsEnabled = true;
                        optUpdateProv.IsEnabled = true;

                    }
                    else
                    {
                        StatusLbl.Content = StatusLbl.Content?.ToString() + "\n" + Properties.Resources.PR_Cert_Error1;
                    }
                }
                else
                {
                    if (optUpdateProv.IsChecked != false)
                    {
                        isCertificateSubmitted = true;;
                    }
                    else
                    {
                        StatusLbl.Content = StatusLbl.Content?.ToString() + "\n" + keyEndorCert.Text + " " + Properties.Resources.PR_Certpath_Error;
                        noKEKeyCertPath = true;
                    }

                }
            }
            // Both flags are only set inside the mikCore != null block, so mikCore is non-null
            // whenever this branch runs. When a path is missing, keys already present on the core
            // still count as submitted.
            if (noSigningKeyPath || noKEKeyCertPath)
            {
                if ((mikCore.CheckForP21Keys() == IXVEVO.Server.MIK.SDKCore.MIKResult.SUCCESS))
                    isCertificateSubmitted = true;
                else
                    isCertificateSubmitted = false;
            }
        }

        /// <summary>
        /// Re-enables Submit and tells the host that deprovision is off again.
        /// </summary>
        private void optDeprov_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                btnSubmit.IsEnabled = true;
                notifyParent("Deprovision", false);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
        /// <summary>
        /// Shows or hides the row that holds the certificate fields.
        /// </summary>
        public System.Windows.Visibility DisplayCertInfo
        {
            get { return this.certificateInfoRow.Visibility; }
            set { this.certificateInfoRow.Visibility = value; }
        }
        /// <summary>
        /// Explicit values 1 to 3, so zero is not a named member.
        /// </summary>
        public enum CommandType
        {
            INITIAL_PROVISION = 1,
            UPDATE_PROVISION = 2,
            DE_PROVISION = 3
        }
        /// <summary>
        /// Forwards subscriptions to notifyParent, so handlers the host attaches through the
        /// interface receive the deprovision notifications.
        /// </summary>
        event NotifyHandler IPluginDictionaryChangeNotifier.KeyValueChanged
        {
            add
            {
                this.notifyParent += value;
            }
            remove
            {
                this.notifyParent -= value;
            }
        }
    }
}
