/*
 * Settings page that enables a BIOS authentication mode and lets the user create an access key for
 * one of four export types: local folder, local folder with a revocation group, cloud upload, or
 * KMS post. PopulateUIFromPluginDictionary fills the controls from a P21 and a BIOS-password
 * plugin dictionary, adds defaults when the enable flag is missing, and snapshots the shown values
 * in TempBEAMKeysPair for IsBeamKeysChanged and RetainBEAMSettings. btnCreateKey_Click validates
 * the inputs, builds a LocalAccessKeyConfig and passes it to one saver; every saver puts the key
 * modulus, plus any enrollment payload, into _modulus. The group-based types need GetAzureGroup to
 * run first, because it creates the directory helper and fills the group combo box that the savers
 * read. PopulatePluginDictionaryFromUI copies the enable flag, export type, key name, path and
 * Modulus back into the dictionaries.
 */
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore.Helper;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Text;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    /// <summary>
    /// Interaction logic for EnhancedBIOSAuthMode.xaml
    /// </summary>
    public partial class EnhancedBIOSAuthMode : UserControl, ITabbedPluginPage, ITabPageNavigationNotifier
    {
        /// <summary>
        /// Assigned only in GetAzureGroup and then reused; SaveToOneDriveAsync uploads through it
        /// and SaveToKms posts through it.
        /// </summary>
        private IXVEVO.Server.MIK.SDKCore.Helper.Azure.ActiveDirectory activeDirectory = null;
        /// <summary>
        /// Group records, each read by the keys "Name", "Mail" and "ID" in this class; replaced
        /// with an empty list at the start of every retrieval.
        /// </summary>
        private List<Dictionary<string, string>> groupPair = null;

        /// <summary>
        /// Upper bound on the export folder path length in ValidateDirectoryPath: a 200-character
        /// path can pass, a 201-character path fails.
        /// </summary>
        private const ushort MAX_DIR_PATH = 200;
        /// <summary>
        /// Key names longer than 17 characters are rejected before the character-set regex runs.
        /// </summary>
        private const ushort MAX_KEY_NAME = 17;

        /// <summary>
        /// Added to the BIOS dictionary only when it has no "DoEnableBEAM" entry; the "0" export
        /// type is later parsed by SetExportType.
        /// </summary>
        private Dictionary<string, string> defaultDictionary = new Dictionary<string, string>() { { "DoEnableBEAM", "Disable" }, { "ExportType", "0" }, { "KeyName", "" }, { "ExportPath", "" } };

        public string SelectedExportType { get; set; }
        /// <summary>
        /// Wraps the text box directly, so the folder dialog's choice appears in the control and
        /// SaveTolocalDrive writes to whatever the box shows.
        /// </summary>
        public string ExportKeyPath { get { return txtBoxExportPath.Text; } set { txtBoxExportPath.Text = value; } }
        /// <summary>
        /// Casts the checkbox's nullable state; the four radio handlers only change the layout
        /// while this is true.
        /// </summary>
        public bool IsBeamEnabled { get { return (bool)chkEnableAuthMode.IsChecked; } }
        /// <summary>
        /// Snapshot of export type, key name, passphrase and export path as BCUData values; null
        /// until FillTempBEAMKeysPair first runs, which happens after loading and after each
        /// successful key creation.
        /// </summary>
        public Dictionary<string, object> TempBEAMKeysPair { get; set; }
        /// <summary>
        /// Write-only: true hides the warning and enables the checkbox without changing whether it
        /// is ticked; false shows the warning, unticks the checkbox and disables it, so the mode
        /// cannot be turned on.
        /// </summary>
        public bool IsSecurityProvisioned
        {
            set
            {
                if (value == true)
                {
                    txtBeamWarning.Visibility = Visibility.Hidden;
                }
                else
                {
                    txtBeamWarning.Visibility = Visibility.Visible;
                    chkEnableAuthMode.IsChecked = value;
                }
                chkEnableAuthMode.IsEnabled = value;

            }
        }

        private string _modulus = string.Empty;
        /// <summary>
        /// Holds the Base64 key modulus, with Base64 enrollment data appended for the cloud and KMS
        /// types; loaded from the P21 "LocalAccessKey" entry and written back there only while the
        /// mode is enabled.
        /// </summary>
        public string Modulus
        {
            get
            {
                return _modulus;
            }
            set
            {
                _modulus = value;
            }
        }

        /// <summary>
        /// Replaced in PopulateUIFromPluginDictionary by the P21 configuration entry from the
        /// plugin manager; PopulatePluginDictionaryFromUI writes the enable flag and the modulus
        /// into it.
        /// </summary>
        private Dictionary<string, dynamic> p21PluginDict = new Dictionary<string, dynamic>();
        private Dictionary<string, dynamic> biosPwdPluginDict = new Dictionary<string, dynamic>();
        /// <summary>
        /// Export type in effect at the last key-creation attempt, or INVALID_TYPE after a failure;
        /// ApplyKeyGenStatus compares it with the current selection.
        /// </summary>
        private EXPORT_TYPE keyGeneratedType;
        private bool isKeyGenSuccess;
        /// <summary>
        /// Becomes true once tokens are initialised so later clicks reuse activeDirectory; set back
        /// to false when token initialisation fails, so the next click creates a new helper.
        /// </summary>
        private bool isReferesh = false;
        /// <summary>
        /// Static, so every page instance shares one logger; each constructor call reassigns it.
        /// </summary>
        private static ILogger log;

        public EnhancedBIOSAuthMode(IXVEVO.Server.MIK.SDKCore.MIKCore mikCore, bool isCreateFlow)
        {
            InitializeComponent();
            // Hooks the shared assembly resolver into the current AppDomain before any helper
            // types are loaded.
            System.AppDomain.CurrentDomain.AssemblyResolve += IXVEVO.Server.MIK.SDKCore.Helper.AssemblyResolver.CurrentDomain_AssemblyResolve;
            log = LogService.GetInstance();
        }
        #region UI events
        /// <summary>
        /// While the mode is enabled, each radio handler hides stale validation errors, switches
        /// the visible controls to the chosen export type, and then re-applies the result labels
        /// for that type.
        /// </summary>
        private void radioBtnCreateExport_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBeamEnabled)
                {
                    ClearInvalidFlags();
                    OnCreateExportChecked();
                    ApplyKeyGenStatus();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failure part-way leaves the
                // layout as far as it got.
                LogService.GetInstance().Error("radioBtnCreateExport_Checked", ex);
            }
        }

        private void radioBtnCreateExportRevoc_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBeamEnabled)
                {
                    ClearInvalidFlags();
                    OnCreateExportRevocChecked();
                    ApplyKeyGenStatus();
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("radioBtnCreateExportRevoc_Checked", ex);
            }
        }

        private void radioBtnCreateOneDrive_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBeamEnabled)
                {
                    ClearInvalidFlags();
                    OnCreateOneDriveChecked();
                    ApplyKeyGenStatus();
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("radioBtnCreateOneDrive_Checked", ex);
            }
        }

        private void radioBtnCreateKms_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBeamEnabled)
                {
                    ClearInvalidFlags();
                    OnCreateKmsChecked();
                    ApplyKeyGenStatus();
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("radioBtnCreateKms_Checked", ex);
            }
        }

        /// <summary>
        /// Result labels show only while the selected type equals the type of the last attempt. For
        /// example, after a successful local export, choosing KMS hides all three labels and
        /// choosing local export again shows success and backup. After a failure keyGeneratedType
        /// is INVALID_TYPE, which GetExportType never returns, so any later type change hides all
        /// three labels.
        /// </summary>
        private void ApplyKeyGenStatus()
        {
            bool sameExpType = (keyGeneratedType == GetExportType());
            if (sameExpType)
            {
                if (isKeyGenSuccess)
                {
                    labSuccess.Visibility = Visibility.Visible;
                    labBackup.Visibility = Visibility.Visible;
                    labFailure.Visibility = Visibility.Hidden;
                }
                else
                {
                    labBackup.Visibility = Visibility.Hidden;
                    labSuccess.Visibility = Visibility.Hidden;
                    labFailure.Visibility = Visibility.Visible;
                }
            }
            else
            {
                labSuccess.Visibility = Visibility.Hidden;
                labBackup.Visibility = Visibility.Hidden;
                labFailure.Visibility = Visibility.Hidden;
            }
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            // A WinForms folder dialog is used; on cancel or close ExportKeyPath keeps its earlier
            // value.
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                ExportKeyPath = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// The wait cursor stays until the awaited retrieval finishes, including its message boxes.
        /// </summary>
        private async void btnAzureLogin_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            await GetAzureGroup();
            Mouse.OverrideCursor = null;

        }
        /// <summary>
        /// Fills the group combo box. Token setup happens only on the first call, or on the first
        /// call after a failure. Group lookup tries the member-of query first and falls back to the
        /// organisation-wide query. Only when both fail is the retrieval marked unsuccessful.
        /// </summary>
        private async Task GetAzureGroup()
        {
            bool isGroupRetrieveSuccess = true;
            // Starting from an empty list means a failed lookup falls through to the "no groups"
            // branch and not to stale data.
            groupPair = new List<Dictionary<string, string>>();
            try
            {
                // Later clicks skip creating the helper and reuse its tokens, which is why the
                // button is relabelled as a refresh after success.
                if (!isReferesh)
                {
                    activeDirectory = IXVEVO.Server.MIK.SDKCore.Helper.Azure.ActiveDirectory.CreateInstance();
                    await activeDirectory.InitTokens();
                    isReferesh = true;
                }
                try
                {
                    groupPair = await activeDirectory.GetADGroupsMemberOfAsync();
                }
                catch (Exception ex)
                {
                    log.Error("GetADGroupsMemberOfAsync failed." + ex.Message);
                    log.Error("GetADGroupsMemberOfAsync failed." + ex.InnerException?.ToString());

                    // invoke GetOrgADGroupsAsync()
                    try
                    {
                        // Fallback when the member-of query throws; its result replaces groupPair
                        // in the same way.
                        groupPair = await activeDirectory.GetOrgADGroupsAsync();
                    }
                    catch (Exception exc)
                    {
                        isGroupRetrieveSuccess = false;
                        log.Error("Exception occurred" + exc.Message);
                        log.Error("Exception occurred" + exc.InnerException?.ToString());
                    }

                }

            }
            catch (Exception ex)
            {
                // An error from creating the helper or initialising tokens lands here; clearing
                // the flag forces full setup on the next click.
                isReferesh = false;
                isGroupRetrieveSuccess = false;
                log.Error("InitTokens failed." + ex.Message);
                log.Error("InitTokens failed." + ex.InnerException?.ToString());
            }

            if (groupPair != null && groupPair.Count > 0)
            {
                // The revocation type stores the group's mail address, so only groups with a
                // non-empty "Mail" value are offered. For example, with three groups of which one
                // has a mail address, the combo box lists only that one. With none, an information
                // message is shown and the list is left empty.
                if (radioBtnCreateExportRevoc.IsChecked == true)
                {
                    List<Dictionary<string, string>> ADGroups = new List<Dictionary<string, string>>();
                    foreach (Dictionary<string, string> group in groupPair)
                    {
                        if (!string.IsNullOrEmpty(group["Mail"]))
                        {
                            ADGroups.Add(group);
                        }
                    }
                    cmbGroupName.ItemsSource = ADGroups;
                    // The "[Name]" path indexes each dictionary item by its "Name" key for
                    // display.
                    cmbGroupName.DisplayMemberPath = "[Name]";
                    if (ADGroups.Count == 0)
                    {
                        MessageBox.Show(Properties.Resources.ADGroups_NoEmail, Properties.Resources.BAMstartPage, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    cmbGroupName.ItemsSource = groupPair;
                    cmbGroupName.DisplayMemberPath = "[Name]";
                }
                // The first group is pre-selected, the local time of the fetch is shown, and the
                // button becomes a refresh only when retrieval succeeded.
                if (isGroupRetrieveSuccess)
                {
                    cmbGroupName.SelectedIndex = 0;
                    lblLastCashedDate.Text = Properties.Resources.lastCachedDate + " " + DateTime.Now.ToString();
                    btnAzureLogin.Content = Properties.Resources.RefreshADGroup;
                }
                else
                {
                    ShowADRetriveFailureStatus();
                }
            }
            else
            {
                log.Error("No AD Groups found for the user.");
                ShowADRetriveFailureStatus();
            }
        }
        /// <summary>
        /// Shared failure message for both a failed retrieval and an empty group list.
        /// </summary>
        private void ShowADRetriveFailureStatus()
        {
            MessageBox.Show(Properties.Resources.beam_network_error, Properties.Resources.BAMstartPage, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Validates the inputs, builds the key configuration for the selected type, and runs the
        /// matching saver. On success it caches the shown values. Every outcome is reported through
        /// SetCreateKeyStatus, which also records the type used for ApplyKeyGenStatus.
        /// </summary>
        private async void btnCreateKey_Click(object sender, RoutedEventArgs e)
        {
            bool success = true;
            Mouse.OverrideCursor = Cursors.Wait;
            // On a validation failure the last recorded result type is left unchanged; only the
            // success and backup labels are hidden.
            if (!ValidateInputControls())
            {
                // reset flags, so that proper feedback msg will be shown on control change.
                labSuccess.Visibility = Visibility.Hidden;
                labBackup.Visibility = Visibility.Hidden;
                Mouse.OverrideCursor = null;
                return;
            }
            LocalAccessKeyConfig keyConfig = new LocalAccessKeyConfig();
            string msg = "";
            try
            {
                keyConfig.KeyName = txtBoxKeyName.Text;
                // KeyAlgo is set to this literal only when a passphrase is typed; otherwise the
                // config keeps its own value.
                if (!string.IsNullOrEmpty(txtBoxPassphrase.Text))
                {
                    keyConfig.KeyAlgo = "07";
                }
                if (radioBtnCreateExport.IsChecked == true)
                {
                    keyConfig.Type = "001";
                    SaveTolocalDrive(keyConfig);
                }
                else if (radioBtnCreateExportRevoc.IsChecked == true)
                {
                    // Type is not assigned on this branch, so the config's own Type is used; the
                    // selected group's mail address becomes the revocation entry.
                    SetAAdRevocation(keyConfig);
                    SaveTolocalDrive(keyConfig);
                }
                else if (radioBtnCreateOneDrive.IsChecked == true)
                {
                    keyConfig.Type = "003";
                    await SaveToOneDriveAsync(keyConfig);
                }
                else if (radioBtnKms.IsChecked == true)
                {
                    keyConfig.Type = "001";
                    // With no group selected, the cast yields null and the indexer throws; the
                    // general catch below turns this into the creation-failed message.
                    var selected = (Dictionary<string, string>)cmbGroupName.SelectedItem;
                    keyConfig.AADRevocation = selected["Name"];
                    SaveToKms(keyConfig);
                }
                msg = Properties.Resources.keyCreated;
                // Re-snapshotting after success makes IsBeamKeysChanged compare against the values
                // the key was made with.
                FillTempBEAMKeysPair();  // cache the keys

            }
            catch (DirectoryNotFoundException dirEx)
            {
                // Raised when the local save cannot reach the folder, for example one deleted
                // after validation.
                LogService.GetInstance().Error("Exception occurred", dirEx);
                msg = Properties.Resources.UnableToAccessPath;
                success = false;
            }
            catch (KMSException ex)
            {
                // KMS failures keep their own message text so the user sees the detail.
                LogService.GetInstance().Error("Exception occurred", ex);
                msg = Properties.Resources.KMSError + " " + ex.Message;
                success = false;
            }
            catch (Exception exc)
            {
                LogService.GetInstance().Error("Exception occurred", exc);
                msg = Properties.Resources.keyCreationFailed;
                success = false;
            }
            // Runs for success and failure alike, so the labels and keyGeneratedType always
            // reflect this attempt.
            SetCreateKeyStatus(msg, success);

            Mouse.OverrideCursor = null;
        }
        #endregion

        /// <summary>
        /// When no group is selected, or the group has no "Mail" entry, AADRevocation is left unset
        /// and key generation still goes ahead.
        /// </summary>
        private void SetAAdRevocation(LocalAccessKeyConfig keyConfig)
        {
            var selected = (Dictionary<string, string>)cmbGroupName.SelectedItem;
            if (selected != null)
            {
                string mailAddress;
                if (selected.TryGetValue("Mail", out mailAddress))
                {
                    keyConfig.AADRevocation = mailAddress;
                }
            }
        }

        /// <summary>
        /// Generates the key protected by the passphrase text, records its Base64 modulus for the
        /// P21 dictionary, then writes the QR file into the export folder.
        /// </summary>
        private void SaveTolocalDrive(LocalAccessKeyConfig keyConfig)
        {
            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(keyConfig, txtBoxPassphrase.Text);
            _modulus = Convert.ToBase64String(accessKey.GetModulusByte());
            accessKey.SaveQRFile(ExportKeyPath, null);
        }

        /// <summary>
        /// Builds the remote file name from the optional folder and the key name: folder "Keys" and
        /// key "K1" give "Keys/K1.jpg", and an empty folder gives "K1.jpg". The QR file is written
        /// to the temp folder with a payload that names the file and group, then uploaded under the
        /// group's "ID".
        /// </summary>
        private async Task SaveToOneDriveAsync(LocalAccessKeyConfig keyConfig)
        {
            // Groups appear in the combo box only after GetAzureGroup has assigned
            // activeDirectory; with nothing selected, the later selected["Name"] throws and
            // creation is reported as failed.
            var selected = (Dictionary<string, string>)cmbGroupName.SelectedItem;
            string filePath;
            if (!string.IsNullOrEmpty(txtBoxOneDrive.Text))
            {
                filePath = txtBoxOneDrive.Text + "/" + txtBoxKeyName.Text + ".jpg";
            }
            else
            {
                filePath = txtBoxKeyName.Text + ".jpg";
            }

            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(keyConfig, txtBoxPassphrase.Text);
            _modulus = Convert.ToBase64String(accessKey.GetModulusByte());

            // GetKeyEnrollmentData throws for payloads over 300 bytes, before any QR file is
            // written.
            _modulus += GetKeyEnrollmentData(filePath, selected["Name"]);

            string path = Path.GetTempPath();
            // SaveQRFile returns the path it wrote, and that path is the one opened for the
            // upload.
            path = accessKey.SaveQRFile(path, "1 ? " + filePath + "?" + selected["Name"]);

            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

            await activeDirectory.UploadFileAsync(filePath, fileStream, selected["ID"]);
        }

        /// <summary>
        /// One trailing slash is removed before "/uploadkey" is appended, so "base/" and "base"
        /// both give "base/uploadkey". The enrollment text embeds the URL exactly as typed.
        /// </summary>
        private void SaveToKms(LocalAccessKeyConfig localAccessKeyConfig)
        {
            Uri pathUri = new Uri((txtKms.Text.EndsWith("/") ? txtKms.Text.Substring(0, txtKms.Text.Length - 1) : txtKms.Text) + "/uploadkey");
            string content = "2?{\"V\": \"1\",\"KMS\": {\"URL\": \"" + txtKms.Text + "\"}}";

            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(localAccessKeyConfig, txtBoxPassphrase.Text);
            _modulus = Convert.ToBase64String(accessKey.GetModulusByte());
            // Unlike the cloud type, the appended enrollment data has no size check here; it is
            // simply the Base64 of the ASCII content.
            _modulus += Convert.ToBase64String(Encoding.ASCII.GetBytes(content));

            // Copies the config fields and adds the Base64 key ID and a private key produced with
            // the enrollment content; the object is serialised with Json.NET for the POST body.
            AzureKms azureKms = new AzureKms
            {
                AADRevocation = localAccessKeyConfig.AADRevocation,
                CanExport = localAccessKeyConfig.CanExport,
                CanModKeyBkup = localAccessKeyConfig.CanModKeyBkup,
                KeyAlgo = localAccessKeyConfig.KeyAlgo,
                KeyBkupEn = localAccessKeyConfig.KeyBkupEn,
                KeyName = localAccessKeyConfig.KeyName,
                KeyExp = localAccessKeyConfig.KeyExp,
                KeyEnrollmentData = content,
                KeyId = Convert.ToBase64String(accessKey.GetKeyId()),
                PvtKey = accessKey.GeneratePrivateKey(content),
                Type = localAccessKeyConfig.Type,
                Ver = localAccessKeyConfig.Version
            };
            activeDirectory.PostToKms(pathUri, JsonConvert.SerializeObject(azureKms));
        }

        /// <summary>
        /// Produces the Base64 of "1?" + path + "?" + group. For example, file "K1.jpg" and group
        /// "G" give "1?K1.jpg?G", which is 10 ASCII bytes and well inside the limit. Encoding.ASCII
        /// replaces non-ASCII characters with '?' before the length is counted.
        /// </summary>
        private string GetKeyEnrollmentData(string fullFilePath, string groupName)
        {
            string unencryptedPayload = "1?" + fullFilePath + "?" + groupName;
            byte[] unencryptedBytes = Encoding.ASCII.GetBytes(unencryptedPayload);

            // A 300-byte payload is accepted and a 301-byte payload throws.
            if (unencryptedBytes.Length > 300)
            {
                throw new ArgumentException("String too long");
            }
            else
            {
                // fits ok return this for QR
                return Convert.ToBase64String(unencryptedBytes);
            }
        }

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, so only that error text
        /// is shown and later error texts keep their earlier visibility. Path, cloud folder and KMS
        /// URL are checked only while their controls are visible. Key name and passphrase are
        /// always checked, even when the passphrase box is hidden.
        /// </summary>
        private bool ValidateInputControls()
        {
            //Check Keyname policy
            if (!ValidateKeyName())
            {
                txtKeyNameErr.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                txtKeyNameErr.Visibility = Visibility.Hidden;
            }

            //Check Passphrase policy
            if (!ValidatePassphrase())
            {
                txtPassphraseErr.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                txtPassphraseErr.Visibility = Visibility.Hidden;
            }

            //Export key path - Check Directory path policy
            if (!ValidateDirectoryPath())
            {
                txtExportPathErr.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                txtExportPathErr.Visibility = Visibility.Hidden;
            }

            //OneDrive folder policy check
            if (!VaidateOnDrivePath())
            {
                txtOneDriveErr.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                txtOneDriveErr.Visibility = Visibility.Hidden;
            }

            //Kms URL policy check
            if (txtKms.IsVisible && (!Uri.IsWellFormedUriString(txtKms.Text, UriKind.Absolute)))
            {
                txtKmsError.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                txtKmsError.Visibility = Visibility.Hidden;
            }
            return true;
        }

        /// <summary>
        /// Hides four of the five error texts; the KMS error is hidden only when
        /// ValidateInputControls reaches that check and it passes.
        /// </summary>
        private void ClearInvalidFlags()
        {
            txtKeyNameErr.Visibility = Visibility.Hidden;
            txtPassphraseErr.Visibility = Visibility.Hidden;
            txtExportPathErr.Visibility = Visibility.Hidden;
            txtOneDriveErr.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Accepts 1 to 17 characters drawn from word characters and the punctuation in the class.
        /// An empty name fails because the class needs at least one match; "Key-01" passes, and "my
        /// key" or "a.b" fail.
        /// </summary>
        private bool ValidateKeyName()
        {
            if (txtBoxKeyName.Text.Length > MAX_KEY_NAME) return false;

            Regex re = new Regex(@"^[\w\!@#$%^&()_+=[{\]};,-]+$");
            if (!re.IsMatch(txtBoxKeyName.Text))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passphrase policy check
        /// </summary>
        private bool ValidatePassphrase()
        {
            // An empty or whitespace-only passphrase is accepted, and the key is then generated
            // with that text.
            if (string.IsNullOrWhiteSpace(txtBoxPassphrase.Text)) return true;

            //Check space in Passphrase
            var re = new Regex("[<> ]+");
            if (re.IsMatch(txtBoxPassphrase.Text))
            {
                return false;
            }

            //Check lowercase, uppercase, digit and special char
            bool isValid = new Regex("[a-z]+").IsMatch(txtBoxPassphrase.Text) && new Regex("[A-Z]+").IsMatch(txtBoxPassphrase.Text) && new Regex(".{8,15}").IsMatch(txtBoxPassphrase.Text) && new Regex("[0-9]+").IsMatch(txtBoxPassphrase.Text) && new Regex(@"[!@#$%^&*()_+=\[{\]};:|./?,-]+").IsMatch(txtBoxPassphrase.Text);
            if (!isValid)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// When shown, the path must be at most 200 characters and name a directory that exists at
        /// validation time.
        /// </summary>
        private bool ValidateDirectoryPath()
        {
            if (!txtBoxExportPath.IsVisible) return true;
            if (txtBoxExportPath.Text.Length > MAX_DIR_PATH) return false;

            return Directory.Exists(txtBoxExportPath.Text);
        }

        /// <summary>
        /// A hidden box or an empty folder name passes, and an empty name puts the upload at the
        /// root name. Otherwise the key-name character set applies, and since '/' is not in it,
        /// "Keys/Sub" fails.
        /// </summary>
        private bool VaidateOnDrivePath()
        {
            if (!txtBoxOneDrive.IsVisible) return true;
            if (txtBoxOneDrive.Text.Length == 0) return true;   // Default path
            Regex re = new Regex(@"^[\w\!@#$%^&()_+=[{\]};,-]+$");
            if (!re.IsMatch(txtBoxOneDrive.Text))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The message text goes to labSuccess in both outcomes; on failure the recorded type
        /// becomes INVALID_TYPE so ApplyKeyGenStatus will not show stale results.
        /// </summary>
        private void SetCreateKeyStatus(string msg, bool isSuccess)
        {
            isKeyGenSuccess = isSuccess;
            labSuccess.ImageText = msg;
            if (isSuccess)
            {
                labSuccess.Visibility = Visibility.Visible;
                keyGeneratedType = GetExportType();
                labBackup.Visibility = Visibility.Visible;
                labFailure.Visibility = Visibility.Hidden;
            }
            else
            {
                keyGeneratedType = EXPORT_TYPE.INVALID_TYPE;
                labBackup.Visibility = Visibility.Hidden;
                labSuccess.Visibility = Visibility.Hidden;
                labFailure.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every call, replacing the previous snapshot; the export type
        /// is stored as its integer value in text.
        /// </summary>
        public void FillTempBEAMKeysPair()
        {
            TempBEAMKeysPair = new Dictionary<string, object>();
            TempBEAMKeysPair.Add("ExportType", new BCUData()
            {
                propertyValue = ((int)GetExportType()).ToString(),
                propertyAccessMode = PropertyAccessMode.ReadWrite
            });

            TempBEAMKeysPair.Add("KeyName", new BCUData()
            {
                propertyValue = txtBoxKeyName.Text,
                propertyAccessMode = PropertyAccessMode.ReadWrite
            });

            TempBEAMKeysPair.Add("Passphrase", new BCUData()
            {
                propertyValue = txtBoxPassphrase.Text,
                propertyAccessMode = PropertyAccessMode.ReadWrite
            });

            TempBEAMKeysPair.Add("ExportPath", new BCUData()
            {
                propertyValue = txtBoxExportPath.Text,
                propertyAccessMode = PropertyAccessMode.ReadWrite
            });

        }

        /// <summary>
        /// Restores the snapshot into the controls. A missing key throws KeyNotFoundException,
        /// which is logged, and fields restored before it keep their new values.
        /// </summary>
        public void RetainBEAMSettings()
        {
            if (TempBEAMKeysPair == null) return;

            try
            {
                SetExportType(((BCUData)TempBEAMKeysPair["ExportType"]).propertyValue);
                // Setting the radio button updates this label through its handler only while the
                // mode is enabled, so it is set directly here.
                labSelectedType.Text = GetExportTypeName();
                txtBoxKeyName.Text = ((BCUData)TempBEAMKeysPair["KeyName"]).propertyValue;
                txtBoxPassphrase.Text = ((BCUData)TempBEAMKeysPair["Passphrase"]).propertyValue;
                txtBoxExportPath.Text = ((BCUData)TempBEAMKeysPair["ExportPath"]).propertyValue;
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e.Message);
            }
        }

        /// <summary>
        /// Returns true on the first snapshot entry whose value differs from the current control;
        /// with no snapshot it reports no change.
        /// </summary>
        public bool IsBeamKeysChanged()
        {
            if (TempBEAMKeysPair == null) return false;

            foreach (var item in TempBEAMKeysPair)
            {

                string beamKeyStored = ((BCUData)item.Value).propertyValue;
                switch (item.Key)
                {
                    case "KeyName":
                        if (txtBoxKeyName.Text != beamKeyStored) return true;
                        break;
                    case "Passphrase":
                        if (txtBoxPassphrase.Text != beamKeyStored) return true;
                        break;
                    case "ExportPath":
                        if (txtBoxExportPath.Text != beamKeyStored) return true;
                        break;
                    case "ExportType":
                        if (((int)GetExportType()).ToString() != beamKeyStored) return true;
                        break;
                    // Keys other than the four known ones are skipped.
                    default: continue;
                }
            }

            return false;
        }
        #region InitUIControls
        /// <summary>
        /// The KMS layout hides the passphrase controls, but any text already in the box is still
        /// passed to key generation in SaveToKms.
        /// </summary>
        private void OnCreateKmsChecked()
        {
            labGroupName.Visibility = Visibility.Visible;
            cmbGroupName.Visibility = Visibility.Visible;
            btnAzureLogin.Visibility = Visibility.Visible;
            labOneDrive.Visibility = Visibility.Hidden;
            txtBoxOneDrive.Visibility = Visibility.Hidden;
            labExportPath.Visibility = Visibility.Hidden;
            txtBoxExportPath.Visibility = Visibility.Hidden;
            btnBrowse.Visibility = Visibility.Hidden;
            lblKms.Visibility = Visibility.Visible;
            txtKms.Visibility = Visibility.Visible;
            txtBoxPassphrase.Visibility = Visibility.Hidden;
            tbpassPhraseLabel.Visibility = Visibility.Hidden;
            tbpassPhraseLabelInfo.Visibility = Visibility.Hidden;
            tbValidationMsg2.Visibility = Visibility.Hidden;
            tbValidationMsg3.Visibility = Visibility.Hidden;
            tbValidationMsg4.Visibility = Visibility.Hidden;
            tbValidationMsg5.Visibility = Visibility.Hidden;
            labSelectedType.Text = Properties.Resources.CreateKeyKms;
            imgInfoAdGroup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The local export layout shows the path and browse controls and hides the group and KMS
        /// controls.
        /// </summary>
        private void OnCreateExportChecked()
        {
            labGroupName.Visibility = Visibility.Hidden;
            cmbGroupName.Visibility = Visibility.Hidden;
            btnAzureLogin.Visibility = Visibility.Hidden;
            labOneDrive.Visibility = Visibility.Hidden;
            txtBoxOneDrive.Visibility = Visibility.Hidden;
            labExportPath.Visibility = Visibility.Visible;
            txtBoxExportPath.Visibility = Visibility.Visible;
            btnBrowse.Visibility = Visibility.Visible;
            lblKms.Visibility = Visibility.Hidden;
            txtKms.Visibility = Visibility.Hidden;
            txtBoxPassphrase.Visibility = Visibility.Visible;
            tbpassPhraseLabel.Visibility = Visibility.Visible;
            tbpassPhraseLabelInfo.Visibility = Visibility.Visible;
            tbValidationMsg2.Visibility = Visibility.Visible;
            tbValidationMsg3.Visibility = Visibility.Visible;
            tbValidationMsg4.Visibility = Visibility.Visible;
            tbValidationMsg5.Visibility = Visibility.Visible;
            labSelectedType.Text = Properties.Resources.CreateExportKey;
            imgInfoAdGroup.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The revocation layout shows both the export path and the group picker, plus the group
        /// info image.
        /// </summary>
        private void OnCreateExportRevocChecked()
        {
            labGroupName.Visibility = Visibility.Visible;
            cmbGroupName.Visibility = Visibility.Visible;
            btnAzureLogin.Visibility = Visibility.Visible;
            labOneDrive.Visibility = Visibility.Hidden;
            txtBoxOneDrive.Visibility = Visibility.Hidden;
            labExportPath.Visibility = Visibility.Visible;
            txtBoxExportPath.Visibility = Visibility.Visible;
            btnBrowse.Visibility = Visibility.Visible;
            lblKms.Visibility = Visibility.Hidden;
            txtKms.Visibility = Visibility.Hidden;
            txtBoxPassphrase.Visibility = Visibility.Visible;
            tbpassPhraseLabel.Visibility = Visibility.Visible;
            tbpassPhraseLabelInfo.Visibility = Visibility.Visible;
            tbValidationMsg2.Visibility = Visibility.Visible;
            tbValidationMsg3.Visibility = Visibility.Visible;
            tbValidationMsg4.Visibility = Visibility.Visible;
            tbValidationMsg5.Visibility = Visibility.Visible;
            labSelectedType.Text = Properties.Resources.CreateExportKeyADRevoc;
            imgInfoAdGroup.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The cloud layout shows the group picker and the cloud folder box and hides the local
        /// path.
        /// </summary>
        private void OnCreateOneDriveChecked()
        {
            labGroupName.Visibility = Visibility.Visible;
            cmbGroupName.Visibility = Visibility.Visible;
            btnAzureLogin.Visibility = Visibility.Visible;
            labOneDrive.Visibility = Visibility.Visible;
            txtBoxOneDrive.Visibility = Visibility.Visible;
            labExportPath.Visibility = Visibility.Hidden;
            txtBoxExportPath.Visibility = Visibility.Hidden;
            btnBrowse.Visibility = Visibility.Hidden;
            lblKms.Visibility = Visibility.Hidden;
            txtKms.Visibility = Visibility.Hidden;
            txtBoxPassphrase.Visibility = Visibility.Visible;
            tbpassPhraseLabel.Visibility = Visibility.Visible;
            tbpassPhraseLabelInfo.Visibility = Visibility.Visible;
            tbValidationMsg2.Visibility = Visibility.Visible;
            tbValidationMsg3.Visibility = Visibility.Visible;
            tbValidationMsg4.Visibility = Visibility.Visible;
            tbValidationMsg5.Visibility = Visibility.Visible;
            labSelectedType.Text = Properties.Resources.CreateKeyOneDrive;
            imgInfoAdGroup.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Unlike the radio handlers, this applies the layout whether or not the mode is enabled;
        /// with no radio button checked nothing changes.
        /// </summary>
        private void InitControls()
        {
            if (radioBtnCreateExport.IsChecked == true)
            {
                OnCreateExportChecked();
            }
            else if (radioBtnCreateExportRevoc.IsChecked == true)
            {
                OnCreateExportRevocChecked();
            }
            else if (radioBtnCreateOneDrive.IsChecked == true)
            {
                OnCreateOneDriveChecked();
            }
            else if (radioBtnKms.IsChecked == true)
            {
                OnCreateKmsChecked();
            }

        }
        #endregion

        /// <summary>
        /// Takes both dictionaries from the manager and seeds defaults only when "DoEnableBEAM" is
        /// absent, then fills the controls.
        /// </summary>
        public void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            p21PluginDict = pluginInformationManager[FeatureType.P21Configuration];
            biosPwdPluginDict = pluginInformationManager[FeatureType.BIOSPassword];
            if (!biosPwdPluginDict.ContainsKey("DoEnableBEAM"))
            {
                // One Way Sync - set default value.
                foreach (string key in defaultDictionary.Keys)
                {
                    biosPwdPluginDict.Add(key, defaultDictionary[key]);
                }
            }
            // PopulateUI must run first, because it checks the radio button that InitControls
            // reads to pick the layout.
            PopulateUI();
            InitControls();
        }

        private void PopulateUI()
        {
            try
            {
                string doEnableBeam = biosPwdPluginDict["DoEnableBEAM"];
                // Case-sensitive containment: "Enable" and values that include it give true, while
                // "Disable" gives false.
                bool beamEnabled = doEnableBeam.Contains("Enable"); // Enable or Enable One way both sets value as True.
                chkEnableAuthMode.IsChecked = beamEnabled;
                SetExportType((biosPwdPluginDict["ExportType"]));
                labSelectedType.Text = GetExportTypeName();
                txtBoxKeyName.Text = (biosPwdPluginDict["KeyName"]);
                // The passphrase is never loaded, so the box and the snapshot taken next both
                // start empty.
                txtBoxPassphrase.Text = "";
                txtBoxExportPath.Text = (biosPwdPluginDict["ExportPath"]);
                // Taking the snapshot right after loading makes the loaded values the baseline for
                // IsBeamKeysChanged.
                FillTempBEAMKeysPair();

                // Read last; if the key is missing, the exception is logged after the other fields
                // are set and Modulus keeps its earlier value.
                Modulus = (p21PluginDict["LocalAccessKey"]);
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e);
            }

        }

        /// <summary>
        /// Anything other than the first three buttons, including no button checked, maps to the
        /// KMS type.
        /// </summary>
        public EXPORT_TYPE GetExportType()
        {
            if (radioBtnCreateExport.IsChecked == true)
            {
                return EXPORT_TYPE.CREATE_EXPORT;
            }
            else if (radioBtnCreateExportRevoc.IsChecked == true)
            {
                return EXPORT_TYPE.CREATE_EXPORT_REVOCE;
            }
            else if (radioBtnCreateOneDrive.IsChecked == true)
            {
                return EXPORT_TYPE.CREATE_EXPORT_ONE_DRIVE;
            }
            else
            {
                return EXPORT_TYPE.CREATE_EXPORT_KMS;
            }
        }

        /// <summary>
        /// Follows the same order and fallback as GetExportType, so the name always matches the
        /// type.
        /// </summary>
        public string GetExportTypeName()
        {
            string exportTypeName = "";
            if (radioBtnCreateExport.IsChecked == true)
            {
                exportTypeName = Properties.Resources.CreateExportKey;
            }
            else if (radioBtnCreateExportRevoc.IsChecked == true)
            {
                exportTypeName = Properties.Resources.CreateExportKeyADRevoc;
            }
            else if (radioBtnCreateOneDrive.IsChecked == true)
            {
                exportTypeName = Properties.Resources.CreateKeyOneDrive;
            }
            else
            {
                exportTypeName = Properties.Resources.CreateKeyKms;
            }

            return exportTypeName;
        }

        /// <summary>
        /// A null string converts to 0, and non-numeric text throws FormatException, which the
        /// callers catch and log. A number matching no case leaves the radio buttons as they were.
        /// Checking a button fires its Checked handler.
        /// </summary>
        private void SetExportType(string settingVal)
        {
            switch (Convert.ToInt32(settingVal))
            {
                case (int)EXPORT_TYPE.CREATE_EXPORT:
                    radioBtnCreateExport.IsChecked = true;
                    break;
                case (int)EXPORT_TYPE.CREATE_EXPORT_REVOCE:
                    radioBtnCreateExportRevoc.IsChecked = true;
                    break;
                case (int)EXPORT_TYPE.CREATE_EXPORT_ONE_DRIVE:
                    radioBtnCreateOneDrive.IsChecked = true;
                    break;
                case (int)EXPORT_TYPE.CREATE_EXPORT_KMS:
                    radioBtnKms.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Writes BCUData values into the BIOS dictionary and plain strings into the P21
        /// dictionary. The passphrase is never written. When disabled, the key name and path are
        /// blanked but the export type is still saved, and Modulus is written only when enabled.
        /// </summary>
        public void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager)
        {
            // A null (indeterminate) checkbox state is not equal to false, so it takes the enabled
            // branch.
            if (chkEnableAuthMode.IsChecked == false)
            {
                biosPwdPluginDict["DoEnableBEAM"] = new BCUData() { propertyValue = "Disable", propertyAccessMode = PropertyAccessMode.ReadWrite };
                p21PluginDict["DoEnableBEAM"] = "Disable";
                biosPwdPluginDict["ExportType"] = new BCUData() { propertyValue = ((int)GetExportType()).ToString(), propertyAccessMode = PropertyAccessMode.ReadWrite };
                biosPwdPluginDict["KeyName"] = new BCUData() { propertyValue = "", propertyAccessMode = PropertyAccessMode.ReadWrite };
                biosPwdPluginDict["ExportPath"] = new BCUData() { propertyValue = "", propertyAccessMode = PropertyAccessMode.ReadWrite };
            }
            else
            {
                biosPwdPluginDict["DoEnableBEAM"] = new BCUData() { propertyValue = "Enable", propertyAccessMode = PropertyAccessMode.ReadWrite };
                p21PluginDict["DoEnableBEAM"] = "Enable";
                biosPwdPluginDict["ExportType"] = new BCUData() { propertyValue = ((int)GetExportType()).ToString(), propertyAccessMode = PropertyAccessMode.ReadWrite };
                biosPwdPluginDict["KeyName"] = new BCUData() { propertyValue = txtBoxKeyName.Text, propertyAccessMode = PropertyAccessMode.ReadWrite };
                biosPwdPluginDict["ExportPath"] = new BCUData() { propertyValue = txtBoxExportPath.Text, propertyAccessMode = PropertyAccessMode.ReadWrite };
                p21PluginDict["LocalAccessKey"] = Modulus;
            }

        }

        #region ITabbedPluginPage

        /// <summary>
        /// No preparation is needed, so the page always allows itself to be initialised.
        /// </summary>
        public bool PreInitialise(string currentTabPageName)
        {
            return true;
        }

        /// <summary>
        /// Always passes with an empty message; field checks happen only when a key is created.
        /// </summary>
        public bool PostValidate(string tabPageName, out string message)
        {
            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Always allows the save with no error text.
        /// </summary>
        public bool PreSavePolicyCheck(out string errorMessage)
        {
            errorMessage = string.Empty;
            return true;
        }

        #endregion ITabbedPluginPage

    }
}
