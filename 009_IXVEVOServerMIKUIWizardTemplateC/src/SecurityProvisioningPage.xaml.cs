/*
 * Provides a WPF wizard page where the user picks a provisioning mode (initial, update or
 * deprovision) and the paths to a signing key and a key endorsement certificate.
 * PopulatePluginDictionaryFromUI and PopulateUIFromPluginDictionary copy these values to and from
 * the Security dictionary of the plugin information manager under fixed keys. Submitting, and
 * every read of IsCertificateSubmitted, runs StoreCertificate, which hands the paths to the
 * MIKCore instance and writes the outcome into the status label. Toggling the deprovision option
 * raises notifyParent with the key "Deprovision" so the host can react.
 */
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for SecurityProvisioningPage.xaml
    /// </summary>
    public partial class SecurityProvisioningPage : System.Windows.Controls.UserControl, ITabbedPluginPage, IPluginDictionaryChangeNotifier
    {
        public event NotifyHandler notifyParent;

        /// <summary>
        /// The explicit interface event forwards to the public notifyParent delegate, so handlers
        /// added either way share one invocation list and are all raised by the deprovision
        /// handlers.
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

        public bool DeprovisionEnabled
        {
            get
            {
                // Reads IsChecked.Value, so the radio must not be in the indeterminate (null)
                // state, which would throw InvalidOperationException.
                return optDeprov.IsChecked.Value;
            }
            set
            {
                optDeprov.IsChecked = value;
            }
        }

        public string SigningKeyPath
        {
            get
            {
                // Null text becomes an empty string so that StoreCertificate can test for a
                // missing path with a plain comparison against "".
                return this.tbSigningKey.Text == null ? string.Empty : this.tbSigningKey.Text;
            }
            set
            {
                this.tbSigningKey.Text = value;
            }
        }

        public string KEKeyCertificatePath
        {
            get
            {
                return this.tbKeyEndorCert.Text == null ? string.Empty : this.tbKeyEndorCert.Text;
            }
            set
            {
                this.tbKeyEndorCert.Text = value;
            }
        }
        // To get and set cert info
        public Visibility DisplayCertInfo
        {
            get { return this.certificateInfoRow.Visibility; }
            set { this.certificateInfoRow.Visibility = value; }
        }
        public bool IsCertificateSubmitted
        {
            get
            {
                // Reading this property has side effects: each read tries to store both
                // certificates again and rewrites the status label.
                try
                {
                    StoreCertificate();
                }
                catch
                {
                    // certificate is still in process 
                    isCertificateSubmitted = false;
                }

                // Deprovisioning needs no certificate, so this always reports true, and a null
                // IsChecked counts as checked; otherwise the flag set by StoreCertificate decides.
                if (optDeprov.IsChecked ?? true)
                    return true;
                else
                    return isCertificateSubmitted;
            }
        }
        private bool isCertificateSubmitted = false;

        public P21Commands P21CommandType
        {
            get
            {
                // Options are tested in the order initial, update, deprovision, with null counted
                // as checked; if none is checked, the result is the zero value of P21Commands.
                if (optInitialProv.IsChecked ?? true)
                {
                    return P21Commands.INITIAL_PROVISION;
                }
                else if (optUpdateProv.IsChecked ?? true)
                {
                    return P21Commands.UPDATE_PROVISION;
                }
                else if (optDeprov.IsChecked ?? true)
                {
                    return P21Commands.DE_PROVISION;
                }

                return 0;
            }
            set
            {
                // Only the matching radio is checked; any other value leaves the options
                // unchanged.
                if (value == P21Commands.INITIAL_PROVISION)
                {
                    optInitialProv.IsChecked = true;
                }
                else if (value == P21Commands.UPDATE_PROVISION)
                {
                    optUpdateProv.IsChecked = true;
                }
                else if (value == P21Commands.DE_PROVISION)
                {
                    optDeprov.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Numbered from 1: INITIAL_PROVISION = 1, UPDATE_PROVISION = 2, DE_PROVISION = 3.
        /// </summary>
        public enum CommandType
        {
            INITIAL_PROVISION = 1,
            UPDATE_PROVISION,
            DE_PROVISION
        }

        public SecurityProvisioningPage()
        {
            this.InitializeComponent();
        }

        public void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager)
        {

            // The keys written here must match those read in PopulateUIFromPluginDictionary; the
            // command is stored as the enum value itself.
            Dictionary<string, object> dictionary = pluginInformationManager[FeatureType.Security];
            dictionary["SigningKeyPath"] = SigningKeyPath;
            dictionary["KEKeyCertificatePath"] = KEKeyCertificatePath;
            dictionary["P21CommandType"] = P21CommandType;
        }

        public void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            Dictionary<string, dynamic> dictionary = pluginInformationManager[FeatureType.Security];
            // The values are dynamic, so the comparison with the "NULL" sentinel and the
            // assignment to the string properties are bound at run time; "NULL" maps to an empty
            // path.
            SigningKeyPath = (dictionary["SigningKeyPath"] == "NULL") ? string.Empty : dictionary["SigningKeyPath"];
            KEKeyCertificatePath = (dictionary["KEKeyCertificatePath"] == "NULL") ? string.Empty : dictionary["KEKeyCertificatePath"];
            P21Commands p21CmdType = P21Commands.INITIAL_PROVISION;
            // The stored value is turned into text and parsed back; if parsing fails, TryParse
            // sets p21CmdType to default(P21Commands), which replaces the initializer, and the
            // setter then checks no option unless that value matches one.
            Enum.TryParse(((object)dictionary["P21CommandType"]).ToString(), out p21CmdType);
            P21CommandType = p21CmdType;
        }

        private void btnKeyEndorCert_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Certificate Files(*.pfx) | *.pfx|All Files(*.*) | *.*";
            System.Windows.Forms.DialogResult result = ofd.ShowDialog();
            // The path is replaced only when the dialog returns OK, so cancelling keeps the
            // previous value.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.KEKeyCertificatePath = ofd.FileName;
            }

        }

        private void btnSigningKey_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Certificate Files(*.pfx) | *.pfx|All Files(*.*) | *.*";
            System.Windows.Forms.DialogResult result = ofd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.SigningKeyPath = ofd.FileName;
            }

        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Certificates are stored first, and then the beam manager is reset on the same
            // MIKCore instance that StoreCertificate uses.
            StoreCertificate();
            MIKCore p21 = MIKCore.GetInstance(null);
            p21.ResetBeamManager();
        }

        private void optUpdateProv_Checked(object sender, RoutedEventArgs e)
        {
            // StoreCertificate counts an empty key endorsement path as submitted while update is
            // checked, so clearing it here lets the update go ahead with only the signing key.
            btnSubmit.IsEnabled = true;
            this.KEKeyCertificatePath = "";
            this.StatusLbl.Content = "";
        }

        private void optDeprov_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Deprovisioning needs no certificate, so submitting is disabled and both paths
                // are cleared before the host is notified.
                btnSubmit.IsEnabled = false;
                this.SigningKeyPath = "";
                this.KEKeyCertificatePath = "";
                this.StatusLbl.Content = "";
                // Invoking the event with no subscriber throws NullReferenceException; the catch
                // writes that to the console instead of letting it escape the handler.
                notifyParent("Deprovision", true);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }

        }

        private void StoreCertificate()
        {
            // An empty SecureString is passed as the password for both certificate files.
            System.Security.SecureString certPassword = new System.Security.SecureString();
            bool isSignKeyPathEmpty = false;
            bool isKeyEndorCertPathEmpty = false;
            MIKCore p21 = MIKCore.GetInstance(null);
            if (p21 != null)
            {

                // The signing key outcome overwrites the status label, and the key endorsement
                // outcome below is appended on a new line, so the label shows both.
                if (SigningKeyPath != "")
                {
                    MIKResult result = p21.StoreP21Certificate(SDKCore.P21Certificate.SigningKey, SigningKeyPath, certPassword);
                    if (result == MIKResult.OK)
                    {
                        StatusLbl.Content = signingKey.Text + "Certificate Stored Successfully.";
                        // Any successful store sets the flag to true; no success path resets it to
                        // false.
                        isCertificateSubmitted = true;
                    }
                    else
                    {
                        StatusLbl.Content = "Failed to store signing key certificate.";
                    }
                }
                else
                {
                    StatusLbl.Content = signingKey.Text + " Path is empty.";
                    isSignKeyPathEmpty = true;
                }

                if (KEKeyCertificatePath != "")
                {
                    MIKResult result = p21.StoreP21Certificate(SDKCore.P21Certificate.KeyEndorsement, KEKeyCertificatePath, certPassword);
                    if (result == MIKResult.OK)
                    {

                        StatusLbl.Content = StatusLbl.Content + "\n" + keyEndorCert.Text + "Certificate Stored Successfully.";
                        isCertificateSubmitted = true;
                        // The deprovision and update options become enabled only after a key
                        // endorsement certificate has been stored.
                        optDeprov.IsEnabled = true;
                        optUpdateProv.IsEnabled = true;
                    }
                    else
                    {
                        StatusLbl.Content = StatusLbl.Content + "\n" + "Failed to store key endorsement key certificate";
                    }
                }
                else
                {
                    //check for update provisoining.
                    if (optUpdateProv.IsChecked ?? true)
                    {
                        isCertificateSubmitted = true;
                    }
                    else
                    {
                        StatusLbl.Content = StatusLbl.Content + "\n" + keyEndorCert.Text + " Path is empty.";
                        isKeyEndorCertPathEmpty = true;
                    }

                }

            }

            // Both flags are set only inside the null check, so p21 is non-null here. When a
            // needed path was empty, the result comes from whether the P21 keys already exist.
            // Example: the signing path is empty and the key endorsement store returns OK, so the
            // flag is first set to true, then CheckForP21Keys decides, and it ends false if that
            // call does not return OK.
            if (isSignKeyPathEmpty || isKeyEndorCertPathEmpty)
            {
                if (p21.CheckForP21Keys() == MIKResult.OK)
                    isCertificateSubmitted = true;
                else
                    isCertificateSubmitted = false;
            }
        }

        private void optDeprov_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                btnSubmit.IsEnabled = true;
                // Re-enables submitting and tells the host that deprovisioning is off; the catch
                // again absorbs a call with no subscriber.
                notifyParent("Deprovision", false);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
        }
    }
}
