/*
 * The BIOS password page of the BIOS authentication wizard: the current BIOS password, and whether to set,
 * remove or change it. BiosPasswordPluginUIClass reads and fills it through these properties and puts the
 * values into the BIOS password policy dictionary; the checks themselves are in BiosPasswordRules.
 */
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    public partial class BiosPassswordManager : UserControl
    {
        private MIKCore mikCoreObj;
        private bool isEditPolicy;

        public BiosPassswordManager(MIKCore mikCore, bool isEditPolicy)
        {
            InitializeComponent();
            mikCoreObj = mikCore;
            this.isEditPolicy = isEditPolicy;
            // Sets the panels' enabled state from the check boxes as the loaded XAML left them.
            UpdateControls();
        }

        /// <summary>
        /// Only a checked box counts; an unchecked or indeterminate one means no password action at
        /// all.
        /// </summary>
        private bool ChangePassword => passwordOptionCB.IsChecked == true;

        /// <summary>The password "remove" writes is the empty one.</summary>
        private string NewPasswordValue => ChangePassword && remPassCB.IsChecked == true ? string.Empty : newPassBox.Password;

        public BCUData CurrentPassword
        {
            get { return BiosPasswordRules.Stored(curPassBox.Password); }
            // A null BCUData or a null property value clears the box.
            set { curPassBox.Password = value?.propertyValue ?? string.Empty; }
        }

        public string CurrentPasswordText
        {
            get { return BiosPasswordRules.ToPlainText(curPassBox.Password); }
            // The text is Base64 of the UTF-16 password; null gives an empty box, and text that is
            // not valid Base64 makes Convert.FromBase64String throw.
            set { curPassBox.Password = BiosPasswordRules.FromPlainText(value); }
        }

        public BCUData ApplyNewPassword
        {
            get
            {
                // Applied only when the master box and one of the three actions are checked;
                // bool.ToString stores it as "True" or "False".
                bool apply = ChangePassword && (setPassCB.IsChecked == true || remPassCB.IsChecked == true || changePassCB.IsChecked == true);
                return BiosPasswordRules.Stored(apply.ToString());
            }
            set
            {
                // Only the exact text "True" turns the option on; null or any other text turns it
                // off.
                bool apply = value?.propertyValue == bool.TrueString;
                passwordOptionCB.IsChecked = apply;
                if (apply)
                {
                    // The action is inferred from the boxes, so NewPassword and CurrentPassword
                    // must be set before this. An empty new password means remove, even when both
                    // are empty; an empty current one means set; both filled means change, e.g.
                    // current "a" and new "b".
                    if (newPassBox.Password.Length == 0)
                    {
                        remPassCB.IsChecked = true;
                    }
                    else if (curPassBox.Password.Length == 0)
                    {
                        setPassCB.IsChecked = true;
                    }
                    else
                    {
                        changePassCB.IsChecked = true;
                    }
                }
                UpdateControls();
            }
        }

        public BCUData NewPassword
        {
            // With remove chosen this is WR_ONLY data with an empty value, whatever the
            // new-password box still holds.
            get { return BiosPasswordRules.Written(NewPasswordValue); }
            set { newPassBox.Password = value?.propertyValue ?? string.Empty; }
        }

        public string NewPasswordText
        {
            get { return BiosPasswordRules.ToPlainText(NewPasswordValue); }
            set { newPassBox.Password = BiosPasswordRules.FromPlainText(value); }
        }

        public BCUData ConfirmNewPassword
        {
            set { cnfNewPassBox.Password = value?.propertyValue ?? string.Empty; }
        }

        public bool PreSavePolicyWarning(out string message)
        {
            message = BiosPasswordRules.Warning(ChangePassword, curPassBox.Password);
            // True when there is no warning, which is unless no action is chosen and the current
            // password is empty.
            return message.Length == 0;
        }

        public bool PreSavePolicyErrorCheck(out string message)
        {
            // The first failing rule sets the message; with the master box unchecked the check
            // passes.
            return BiosPasswordRules.Check(ChangePassword, setPassCB.IsChecked == true, remPassCB.IsChecked == true, changePassCB.IsChecked == true,
                curPassBox.Password, newPassBox.Password, cnfNewPassBox.Password, out message);
        }

        private void Option_Changed(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        private void UpdateControls()
        {
            // Option_Changed can run while InitializeComponent is still loading the XAML, before
            // these panel fields are assigned.
            if (optionsPanel == null || newPasswordPanel == null)
            {
                return;
            }
            optionsPanel.IsEnabled = ChangePassword;
            // Removing needs no new password, so its boxes are disabled then.
            newPasswordPanel.IsEnabled = ChangePassword && remPassCB.IsChecked != true;
        }
    }
}
