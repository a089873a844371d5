/*
 * Holds the editable state of one pre-boot Wi-Fi profile for the popup dialog. The profile is
 * deserialized from the JSON in the first SettingDefinition's SelectedValue, kept in _profile
 * while the dialog is open, and written back only by Save, while Clear instead sets the stored
 * value to empty after a confirmation. Choosing an entry of ProfileTypes converts _profile to that
 * profile class; bound properties read from or write through to _profile and raise PropertyChanged
 * for every dependent property so indicators, password panels and IsValid refresh. Import and
 * Export move the profile to and from a JSON file picked in a Windows Forms dialog.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Windows;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.BCU.UI.PrebootWifi;
using IXVEVO.Server.MIK.BCU.UI.Properties;
using IXVEVO.Server.MIK.Logger;
using WinForms = System.Windows.Forms;

namespace IXVEVO.Server.MIK.BCU.UI.ViewModel
{
    public class PrebootWifiProfileViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The setting value of not set.
        /// </summary>
        public static readonly string BiosNotSetValue = string.Empty;

        /// <summary>
        /// The setting value of enabled.
        /// </summary>
        public static readonly string BiosEnableValue = "Enable";

        /// <summary>
        /// The setting value of disabled.
        /// </summary>
        public static readonly string BiosDisableValue = "Disable";

        /// <summary>
        /// Display the value.
        /// </summary>
        public static readonly string AliasDisplayTemplate = "Preboot Wi-Fi Profile";

        /// <summary>
        /// Display or update the priority.
        /// </summary>
        public static readonly string AliasDisplayPriorityTemplate = "Preboot Wi-Fi Profile Priority";

        /// <summary>
        /// The underlying alias setting.
        /// </summary>
        private readonly AliasSetting _setting;

        /// <summary>
        /// The underlying profile.
        /// </summary>
        private ProfileBase _profile;

        /// <summary>
        /// Derived properties such as IsValid have no setters, so the setters of the values they
        /// depend on raise them explicitly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns all profile type.
        /// </summary>
        public static ProfileBase[] ProfileTypes =>
            new ProfileBase[]
            {
                new ProfilePersonal(),
                new ProfileEapTls(),
                new ProfileEapTtls(),
                new ProfileEapPeap(),
            };

        /// <summary>
        /// The level 3 of alias name of section Preboot Wi-Fi Profile.
        /// </summary>
        public string Name => _setting.Settings[0].Name;

        /// <summary>
        /// The profile template prompt.
        /// </summary>
        public string ProfileTemplatePrompt => Resources.PREBOOT_WIFI_TEMPLATE_PROMPT;

        /// <summary>
        /// Constructor for PrebootWifiProfileViewModel.
        /// </summary>
        /// <param name="setting"></param>
        public PrebootWifiProfileViewModel(AliasSetting setting)
        {
            _setting = setting;
            _profile = new ProfilePersonal();
            // SelectedValue is converted with ToString and trimmed, so a whitespace-only value
            // counts as not set and the default personal profile is kept.
            string jsonString = _setting.Settings[0].SelectedValue.ToString().Trim();
            if (!string.IsNullOrEmpty(jsonString))
            {
                // A null deserialization result keeps the personal profile; the error message is
                // discarded here.
                _profile = ProfileBase.Deserialize(jsonString, out string _) ?? _profile;
            }
            // Pushes the loaded profile into the bound properties and converts it to the matching
            // ProfileTypes entry.
            UpdateSource();
        }

        /// <summary>
        /// Update the xaml based on the current profile.
        /// </summary>
        private void UpdateSource()
        {
            // ProfileTypes builds a new array on every access, so each iteration creates fresh
            // instances whose EnumType alone is compared. If nothing matches, the index and the
            // profile class stay as they were.
            for (int i = 0; i < ProfileTypes.Length; i++)
            {
                if (ProfileTypes[i].EnumType == _profile.EnumType)
                {
                    // Assigning through the setter, even with an unchanged index, runs
                    // ProfileBase.FromType and refreshes every type-dependent property.
                    SelectedProfileIndex = i;
                    break;
                }
            }

            // Read only after the index assignment, because FromType may have replaced _profile.
            SSID = _profile.SSID;
            // Only the exact, case-sensitive string Enable counts as on. The setter writes back to
            // the profile only on a change: a profile with AutoConnect null yields false, equal to
            // the initial false, so the profile keeps null rather than Disable.
            AutoConnect = !string.IsNullOrEmpty(_profile.AutoConnect) && _profile.AutoConnect.Equals(BiosEnableValue);
            ScanAnyway = !string.IsNullOrEmpty(_profile.ScanAnyway) && _profile.ScanAnyway.Equals(BiosEnableValue);

            // Reset first, so a profile without a password, or a type that uses none, ends with no
            // secure password.
            _securePassword = null;
            if (!string.IsNullOrEmpty(_profile.Password) && IsPasswordNeeded)
            {
                // Routed through OnPasswordChanged so _profile.Password is rewritten from the
                // secure copy and the password indicators and IsValid are re-raised.
                OnPasswordChanged((new NetworkCredential(string.Empty, _profile.Password)).SecurePassword);
            }

            CaCertDisplay = string.Empty;
            if (!string.IsNullOrEmpty(_profile.CaCert))
            {
                // Only the descriptive text from the out parameter is used, with lines joined by a
                // newline.
                ProfileBase.CertificateFromBase64(_profile.CaCert, out string certificateInformation, "\n");
                CaCertDisplay = certificateInformation;
            }
        }

        /// <summary>
        /// Returns the chosen path, or null when the user cancels.
        /// </summary>
        private string BrowseCertificate()
        {
            WinForms.OpenFileDialog ofd = new WinForms.OpenFileDialog
            {
                CheckFileExists = true,
                Filter = Resources.BROWSE_FILTER_CERTIFICATE,
            };
            if (ofd.ShowDialog() == WinForms.DialogResult.OK)
            {
                return ofd.FileName;
            }
            return null;
        }

        /// <summary>
        /// Will be executed by the Browse button in xaml.
        /// </summary>
        public void OnBrowseCaCert()
        {
            string filename = BrowseCertificate();
            // Nothing changes on cancel or when the chosen file no longer exists.
            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                // The file is encoded to Base64 with an empty SecureString argument; assigning
                // CaCertDisplay then re-raises the required indicator and IsValid.
                _profile.CaCert = ProfileBase.CertificateToBase64(filename, new SecureString(), out string certificateInformation, "\n");
                CaCertDisplay = certificateInformation;
            }
        }

        private bool Validate()
        {
            // Both checks run against _profile as it stands: no missing required fields and a
            // password accepted by ValidatePassword.
            return _profile.VerifyRequiredFields().Length == 0 && _profile.ValidatePassword();
        }

        /// <summary>
        /// Returns true if the profile configuration is valid.
        /// </summary>
        public bool IsValid => Validate();

        /// <summary>
        /// Clears the profile.
        /// </summary>
        /// <returns>true on clear.</returns>
        public bool Clear()
        {
            var result = MessageBox.Show(Resources.PROMPT_CLEAR_PROFILE, Name, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // Empty is the not-set value; _profile itself is left unchanged, so a later Save
                // would write it back.
                _setting.Settings[0].SelectedValue = BiosNotSetValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the profile.
        /// </summary>
        /// <returns>true on save.</returns>
        public bool Save()
        {
            // Re-applies the current profile before validating, which re-runs FromType for the
            // selected type and rebuilds the secure password from _profile.Password.
            UpdateSource();
            if (Validate())
            {
                // The setting receives the stored form from Serialize with no argument; Export
                // passes true for its file output.
                _setting.Settings[0].SelectedValue = _profile.Serialize();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Export will be executed by the export button in xaml.
        /// </summary>
        public void Export()
        {
            // The first setting name seeds the file name, and the user is asked before
            // overwriting.
            WinForms.SaveFileDialog sfd = new WinForms.SaveFileDialog
            {
                FileName = _setting.Settings[0].Name,
                OverwritePrompt = true,
                Filter = Resources.BROWSE_FILTER_JSON,
            };

            if (sfd.ShowDialog() == WinForms.DialogResult.OK)
            {
                try
                {
                    // Any write failure, such as a read-only path, is caught and shown with the
                    // path and message rather than thrown.
                    File.WriteAllText(sfd.FileName, _profile.Serialize(true));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        string.Format(Resources.ERR_EXPORT_PREBOOT_WIFI_SETTINGS_FAILED, sfd.FileName, ex.Message),
                        Name,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Import will be executed by the import button in xaml.
        /// </summary>
        public void Import()
        {
            WinForms.OpenFileDialog ofd = new WinForms.OpenFileDialog
            {
                CheckFileExists = true,
                Filter = Resources.BROWSE_FILTER_JSON,
            };

            if (ofd.ShowDialog() == WinForms.DialogResult.OK)
            {
                try
                {
                    string jsonString = File.ReadAllText(ofd.FileName);
                    // An empty file skips deserialization but still refreshes the display from the
                    // current profile.
                    if (!string.IsNullOrEmpty(jsonString))
                    {
                        // A null result keeps the old profile. The error message is checked after
                        // the assignment, so a profile returned together with an error is still
                        // kept, while the message is turned into an exception for the catch below
                        // to report.
                        _profile = ProfileBase.Deserialize(jsonString, out string errorMessage) ?? _profile;
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            throw new Exception(errorMessage);
                        }
                    }
                    UpdateSource();
                    // UpdateSource assigns SSID from _profile itself, so the setter sees no change
                    // and never raises SSID; this event makes the bound text show the imported
                    // name.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SSID)));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(
                        string.Format(Resources.ERR_IMPORT_PREBOOT_WIFI_SETTINGS_FAILED, ofd.FileName, ex.Message),
                        Name,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Hide the import and export button because operations on these buttons will affect the xaml
        /// rendering, such as translated controls will become untranslated again.
        /// </summary>
        public Visibility ImportExportVisibility => Visibility.Hidden;

        /// <summary>
        /// Starts at 0, matching ProfilePersonal, the first ProfileTypes entry and the
        /// constructor's default profile.
        /// </summary>
        private int _selectedProfileIndex;

        /// <summary>
        /// The selected profile index.
        /// </summary>
        public int SelectedProfileIndex
        {
            get => _selectedProfileIndex;
            set
            {
                if (_selectedProfileIndex != value)
                {
                    _selectedProfileIndex = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedProfileIndex)));
                }

                // An index of -1 (no selection) skips conversion. Any other index converts
                // _profile via FromType, which receives the old profile, keeps the old one on a
                // null result, and then re-raises everything that depends on the profile type.
                if (_selectedProfileIndex != -1)
                {
                    _profile = ProfileBase.FromType(ProfileTypes[SelectedProfileIndex].EnumType, _profile) ?? _profile;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCaCertificateNeeded)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPasswordNeeded)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PasswordClearText)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowClearPasswordVisibility)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowSecurePasswordVisibility)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowPasswordImageVisibility)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CaCertDisplay)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CaCertRequiredIndicatorVisibility)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PasswordLengthErrorVisibility)));
                }
            }
        }

        /// <summary>
        /// The profile SSID.
        /// </summary>
        public string SSID
        {
            get => _profile.SSID;
            set
            {
                if (_profile.SSID != value)
                {
                    // Whitespace-only input is stored as null, e.g. a single space becomes null,
                    // so the required indicator shows and the required-field check fails.
                    _profile.SSID = string.IsNullOrWhiteSpace(value) ? null : value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SSID)));
                }
                // Raised even without a change, so the reassignment in UpdateSource still
                // refreshes the indicator and IsValid.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SsidRequiredIndicatorVisibility)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
            }
        }

        /// <summary>
        /// Returns the ssid required indicator visibility.
        /// </summary>
        public Visibility SsidRequiredIndicatorVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(_profile.SSID))
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        private bool _autoConnect = false;

        /// <summary>
        /// Bind with checkbox in xaml.
        /// </summary>
        public bool AutoConnect
        {
            get => _autoConnect;
            set
            {
                if (_autoConnect != value)
                {
                    _autoConnect = value;
                    // The profile stores the strings Enable or Disable, not a bool.
                    _profile.AutoConnect = _autoConnect ? BiosEnableValue : BiosDisableValue;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutoConnect)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutoConnectText)));
                }
            }
        }

        /// <summary>
        /// Returns the displayed autoConnect text.
        /// </summary>
        public string AutoConnectText
        {
            get
            {
                return AutoConnect ? Resources.SETTING_ENABLE : Resources.SETTING_DISABLE;
            }
        }

        private bool _scanAnyway;

        /// <summary>
        /// Bind with checkbox in xaml.
        /// </summary>
        public bool ScanAnyway
        {
            get => _scanAnyway;
            set
            {
                if (_scanAnyway != value)
                {
                    _scanAnyway = value;
                    // Same write-back rule as AutoConnect: the profile is only touched when the
                    // checkbox value actually changes.
                    _profile.ScanAnyway = _scanAnyway ? BiosEnableValue : BiosDisableValue;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScanAnyway)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ScanAnywayText)));
                }
            }
        }

        /// <summary>
        /// Returns the displayed scanAnyway text.
        /// </summary>
        public string ScanAnywayText
        {
            get
            {
                return ScanAnyway ? Resources.SETTING_ENABLE : Resources.SETTING_DISABLE;
            }
        }

        private SecureString _securePassword;
        private string _caCertDisplayDisplay;

        /// <summary>
        /// Bind with ca certificate display in xaml.
        /// </summary>
        public string CaCertDisplay
        {
            get
            {
                // Types that use no CA certificate show N/A regardless of the stored text.
                if (!IsCaCertificateNeeded)
                {
                    return "N/A";
                }
                return _caCertDisplayDisplay;
            }
            set
            {
                // While no certificate is needed the assignment is ignored and the stored text is
                // left as it was; the indicator and IsValid are raised in every case.
                if (_caCertDisplayDisplay != value && IsCaCertificateNeeded)
                {
                    _caCertDisplayDisplay = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CaCertDisplay)));
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CaCertRequiredIndicatorVisibility)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
            }
        }

        /// <summary>
        /// Returns the CA certificate required indicator visibility.
        /// </summary>
        public Visibility CaCertRequiredIndicatorVisibility
        {
            get
            {
                // CaCert is looked up by reflection as a field of the concrete profile class and
                // compared with RequiredFields; the indicator shows only for a required
                // certificate that is still empty.
                if (!_profile.RequiredFields.Contains(_profile.GetType().GetField(nameof(ProfileBase.CaCert))))
                {
                    return Visibility.Hidden;
                }
                else if (!string.IsNullOrEmpty(_profile.CaCert))
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns true if the profile uses a CA certificate.
        /// </summary>
        public bool IsCaCertificateNeeded
        {
            get
            {
                // True when CaCert appears among either the required or the optional fields of the
                // current profile class.
                return _profile.RequiredFields.Contains(_profile.GetType().GetField(nameof(ProfileBase.CaCert))) ||
                       _profile.OptionalFields.Contains(_profile.GetType().GetField(nameof(ProfileBase.CaCert)));
            }
        }

        /// <summary>
        /// Handles the password changed.
        /// </summary>
        /// <param name="password">The current password.</param>
        public void OnPasswordChanged(SecureString password)
        {
            _securePassword = password;
            // Cleared first, so an empty box leaves the profile with a null password rather than
            // an empty string.
            _profile.Password = null;
            if (_securePassword.Length > 0)
            {
                // NetworkCredential converts the SecureString into the plain string the profile
                // stores.
                _profile.Password = new NetworkCredential(string.Empty, _securePassword).Password;
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowPasswordImageVisibility)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PasswordLengthErrorVisibility)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
        }

        private bool _showClearPassword = false;

        /// <summary>
        /// Returns or sets whether to show the clear password.
        /// </summary>
        public bool ShowClearPassword
        {
            get
            {
                return _showClearPassword;
            }
            set
            {
                // Each change swaps which of the clear and masked password views is visible and
                // refreshes the clear text.
                if (_showClearPassword != value)
                {
                    _showClearPassword = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowClearPassword)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowClearPasswordVisibility)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PasswordLengthErrorVisibility)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PasswordClearText)));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowSecurePasswordVisibility)));
                }
            }
        }

        /// <summary>
        /// Show password image visibility.
        /// </summary>
        public Visibility ShowPasswordImageVisibility
        {
            get
            {
                // The reveal image appears only when there is text to reveal and the profile type
                // uses a password.
                if (_securePassword != null && _securePassword.Length > 0 && IsPasswordNeeded)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Password clear text.
        /// </summary>
        public string PasswordClearText
        {
            get
            {
                // Types without a password show N/A in the clear-text view.
                if (!IsPasswordNeeded)
                {
                    return "N/A";
                }
                else if (_securePassword != null && _securePassword.Length > 0)
                {
                    return (new NetworkCredential(string.Empty, _securePassword)).Password;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// ShowClearPassword visibility.
        /// </summary>
        public Visibility ShowClearPasswordVisibility
        {
            get
            {
                if (IsPasswordNeeded)
                {
                    // With a password type, the clear view shows only while ShowClearPassword is
                    // set; otherwise it is always Visible while ShowSecurePasswordVisibility is
                    // Hidden, so the two views never show together.
                    return ShowClearPassword ? Visibility.Visible : Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        public Visibility PasswordLengthErrorVisibility
        {
            get
            {
                // Shown only for a non-empty password shorter than Constants.PasswordMinLength;
                // Collapsed also releases its layout space.
                if (_securePassword != null && _securePassword.Length > 0 && _securePassword.Length < Constants.PasswordMinLength)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ShowSecurePassword visibility.
        /// </summary>
        public Visibility ShowSecurePasswordVisibility
        {
            get
            {
                if (IsPasswordNeeded)
                {
                    return ShowClearPassword ? Visibility.Hidden : Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public bool IsPasswordNeeded
        {
            get
            {
                // A profile whose Type is null or empty counts as needing a password, as does any
                // type listing Password among its required or optional fields.
                return string.IsNullOrEmpty(_profile.Type) ||
                       _profile.RequiredFields.Contains(_profile.GetType().GetField(nameof(ProfileBase.Password))) ||
                       _profile.OptionalFields.Contains(_profile.GetType().GetField(nameof(ProfileBase.Password)));
            }
        }
    }
}
