/*
 * Backs a wizard page that edits the Windows session credential policy, a list of CredentialTuple
 * rules in allowedCredentials.CredentialList that each combine up to three factors. The policy
 * goes in and out as a string through CredentialConverter2, and while CopySettings is checked the
 * page mirrors the logon policy string and locks editing. The add button builds a tuple from the
 * picked factors and checks it with CredentialValidator2.IsAddAllowed. On a conflict the user is
 * asked before an AddCredentialFor method removes overlapping rules and adds the new one.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for WindowsSessionPage2.xaml
    /// </summary>
    public partial class WindowsSessionPage2 : UserControl, IXVEVO.Server.MIK.UI.Templates.Interfaces.IPluginDictionaryChangeNotifier
    {
        /// <summary>
        /// Rebuilt by InitializeCredentialsLists. Only this list is copied into
        /// availableFactors.FactorList, so its nine names are what the picker offers.
        /// </summary>
        List<string> sessionPolicyPrimaryCredentialsList = new List<string>();
        /// <summary>
        /// Differs from the primary list: it begins with "No credential at all" and has no "Face".
        /// It is rebuilt together with the primary list.
        /// </summary>
        List<string> sessionPolicyAuxiliaryCredentialsList = new List<string>();
        /// <summary>
        /// Holds the last value given to WinLogonPolicy so it can be reapplied when CopySettings is
        /// checked or the page loads again. It stays empty until that setter runs.
        /// </summary>
        string winLogonPolicyString = string.Empty;
        /// <summary>
        /// Backing delegate for the explicit KeyValueChanged event. It is null until a handler is
        /// attached, and RestoreDefaults_Click invokes it directly, so a handler must be attached
        /// before that link is used.
        /// </summary>
        IXVEVO.Server.MIK.UI.Templates.Interfaces.NotifyHandler notifyParent;

        public string WinSessionPolicy
        {
            get
            {
                // Serializes the current rule list on every read, so the value reflects all edits
                // made on the page so far.
                return (CredentialConverter2.ConvertCredentialListToString(allowedCredentials.CredentialList));
            }
            set
            {
                // A null, empty or whitespace value is ignored and the current rules stay as they
                // are. This is why applying a logon policy that was never set leaves the list
                // unchanged.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ObservableCollection<CredentialTuple> credentialList = CredentialConverter2.ConvertStringToCredentialList2(value);
                    // Only the first rule whose primary is "Spare Key" is found and removed before
                    // the list is assigned.
                    CredentialTuple sparekey = credentialList.FirstOrDefault((c) => { return c.Primary == "Spare Key"; });
                    if (sparekey != null)
                    {
                        credentialList.Remove(sparekey);
                    }
                    // The whole collection is replaced, not merged, so rules added on the page
                    // before this assignment are discarded.
                    allowedCredentials.CredentialList = credentialList;
                }
            }
        }
        public bool UseLogonPolicy
        {
            get
            {
                // An indeterminate (null) checkbox counts as using the logon policy.
                return (CopySettings.IsChecked ?? true);
            }
            set
            {
                // Changing IsChecked can raise the checkbox's Checked or Unchecked handler, which
                // locks or unlocks the editing controls.
                CopySettings.IsChecked = value;
            }
        }
        private void InitializeCredentialsLists()
        {
            // Both lists are cleared first, so the repeated calls made after every add attempt and
            // on restore never duplicate names.
            sessionPolicyPrimaryCredentialsList.Clear();
            sessionPolicyAuxiliaryCredentialsList.Clear();
            availableFactors.FactorList = new ObservableCollection<string>();

            sessionPolicyPrimaryCredentialsList.Add("Password");
            sessionPolicyPrimaryCredentialsList.Add("Fingerprint");
            sessionPolicyPrimaryCredentialsList.Add("Smart Card");
            sessionPolicyPrimaryCredentialsList.Add("Virtual Smart Card");
            sessionPolicyPrimaryCredentialsList.Add("Contactless Card");
            sessionPolicyPrimaryCredentialsList.Add("Proximity Card");
            sessionPolicyPrimaryCredentialsList.Add("Face");
            sessionPolicyPrimaryCredentialsList.Add("Bluetooth");
            sessionPolicyPrimaryCredentialsList.Add("PIN");

            sessionPolicyAuxiliaryCredentialsList.Add("No credential at all");
            sessionPolicyAuxiliaryCredentialsList.Add("Password");
            sessionPolicyAuxiliaryCredentialsList.Add("Fingerprint");
            sessionPolicyAuxiliaryCredentialsList.Add("Smart Card");
            sessionPolicyAuxiliaryCredentialsList.Add("Virtual Smart Card");
            sessionPolicyAuxiliaryCredentialsList.Add("Contactless Card");
            sessionPolicyAuxiliaryCredentialsList.Add("Proximity Card");
            sessionPolicyAuxiliaryCredentialsList.Add("Bluetooth");
            sessionPolicyAuxiliaryCredentialsList.Add("PIN");

            // The picker gets a new collection copied from the primary names, so selections or
            // edits made through the picker do not change sessionPolicyPrimaryCredentialsList.
            availableFactors.FactorList = new ObservableCollection<string>(sessionPolicyPrimaryCredentialsList);

        }
        /// <summary>
        /// Write-only. The value is always stored, but it is copied into the rule list only while
        /// UseLogonPolicy is true, which includes an indeterminate checkbox.
        /// </summary>
        public string WinLogonPolicy
        {
            set
            {
                winLogonPolicyString = value;
                if (UseLogonPolicy)
                    WinSessionPolicy = winLogonPolicyString;
            }
        }
        public string LogonSettingSumaryString
        {
            get
            {
                // Uses CredentialConverter2's property-string form, not the string form that
                // WinSessionPolicy returns.
                return CredentialConverter2.ConvertCredentialListToPropertyString(allowedCredentials.CredentialList);
            }
        }

        #region IPluginDictionaryChangeNotifer

        /// <summary>
        /// Explicit interface event whose handlers are kept in notifyParent, so the page raises it
        /// by calling that delegate.
        /// </summary>
        event IXVEVO.Server.MIK.UI.Templates.Interfaces.NotifyHandler IXVEVO.Server.MIK.UI.Templates.Interfaces.IPluginDictionaryChangeNotifier.KeyValueChanged
        {
            add
            {
                notifyParent += value;
            }
            remove
            {
                this.notifyParent -= value;
            }
        }

        #endregion
        public WindowsSessionPage2()
        {
            // InitializeComponent must run first, because FactorContainer and availableFactors are
            // created by the XAML and are used on the next lines.
            InitializeComponent();
            // The factor picker filters its choices through this visibility object. The Loaded
            // handler sets it again on each load.
            FactorContainer.CredeVisibility = new WinSessionCredeVisibility();
            InitializeCredentialsLists();
        }

        /// <summary>
        /// AddCredential : This method is for adding credential tuple into the credentials list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddCredential_Click(object sender, RoutedEventArgs e)
        {
            // With nothing picked, the click does nothing, and the selection and lists are left as
            // they are.
            if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 0)
            {
            }
            else
            {
                List<string> credentialString;
                // Picked factors fill Primary, Secondary and Tertiary in the order they were
                // picked. With one factor only Primary is set, and the other two keep
                // CredentialTuple's defaults.
                CredentialTuple obj = new CredentialTuple();
                obj.Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0];
                if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                    obj.Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1];
                else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
                {
                    obj.Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1];
                    obj.Tertiary = availableFactors.availableCredentialOptions.SelectedCredentials[2];
                }
                // credentialString receives the validator's description of the conflicting rules,
                // which the warning texts below use.
                CredentialValidationResult result = AddCredential(obj, out credentialString);
                // An invalid rule only shows an error. Control then falls through to the end,
                // where the selection is cleared and the lists are rebuilt.
                if (result == CredentialValidationResult.INVALID)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.Cred_Error_Msg1, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                //case 1 -If entry is duplicate
                else if (result == CredentialValidationResult.DUPLICATE)
                {
                    string Duplicate_summaryMsg;
                    // The message starts as the primary-only text. It switches to the two- or
                    // three-factor text only when every extra factor is a real one rather than "No
                    // credential at all".
                    Duplicate_summaryMsg = string.Format(Properties.Resources.Cred_Error_Msg7, obj.Primary);
                    if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                    {
                        if (!obj.Secondary.Equals("No credential at all"))
                        {
                            Duplicate_summaryMsg = string.Format(Properties.Resources.Cred_Error_Msg2, obj.Primary, obj.Secondary);
                        }
                    }
                    else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
                    {
                        if (!obj.Secondary.Equals("No credential at all") && !obj.Tertiary.Equals("No credential at all"))
                        {
                            Duplicate_summaryMsg = string.Format(Properties.Resources.Cred_Error_Msg8, obj.Primary, obj.Secondary, obj.Tertiary);

                        }

                    }
                    System.Windows.Forms.MessageBox.Show(Duplicate_summaryMsg, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
                    InitializeCredentialsLists();
                }

                //Case 2 -If primary Present Alone
                else if (result == CredentialValidationResult.PRIMARY_PRESENT_ALONE)
                {
                    string Present_SummaryMessage;
                    Present_SummaryMessage = Properties.Resources.Cred_Error_Msg3;
                    Present_SummaryMessage += System.Environment.NewLine;
                    Present_SummaryMessage += Properties.Resources.Cred_Error_msg4;
                    Present_SummaryMessage += System.Environment.NewLine;
                    Present_SummaryMessage += System.Environment.NewLine;
                    Present_SummaryMessage += System.Environment.NewLine;

                    // Each conflicting entry from the validator goes on its own line, below the
                    // two header texts and the blank lines.
                    foreach (var credstr in credentialString)
                    {
                        Present_SummaryMessage += credstr;
                        Present_SummaryMessage += System.Environment.NewLine;
                    }
                    System.Windows.Forms.DialogResult NavigationResult;
                    NavigationResult = System.Windows.Forms.MessageBox.Show(Present_SummaryMessage, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                    // Yes passes a tuple rebuilt from the current selection to
                    // AddCredentialForPrimaryPresentAlone; with a single factor picked, nothing is
                    // added. No returns at once and keeps the selection, skipping the clear at the
                    // end.
                    if (NavigationResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                            AddCredentialForPrimaryPresentAlone(new CredentialTuple { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1] });
                        else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
                        {
                            AddCredentialForPrimaryPresentAlone(new CredentialTuple { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1], Tertiary = availableFactors.availableCredentialOptions.SelectedCredentials[2] });
                        }
                    }
                    else
                        return;
                }


                //Case 3 -If primary Present In Combination
                else if (result == CredentialValidationResult.PRIMARY_PRESENT_IN_COMBINATION)
                {
                    string Present_SummaryMessage;
                    Present_SummaryMessage = Properties.Resources.Cred_Error_Msg3;
                    Present_SummaryMessage += System.Environment.NewLine;
                    Present_SummaryMessage += Properties.Resources.Cred_Error_msg4;
                    Present_SummaryMessage += System.Environment.NewLine;
                    Present_SummaryMessage += System.Environment.NewLine;
                    Present_SummaryMessage += System.Environment.NewLine;
                    // Only one group is ever appended. With two entries the step of 2 ends the
                    // loop, and with three the extra i++ makes the step 3. For example, two picked
                    // factors with entries "Password" and "PIN" give "Password", And_String,
                    // "PIN". Other count pairs append nothing.
                    for (int i = 0; i < credentialString.Count; i += 2)
                    {

                        if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2 && credentialString.Count == 2)
                        {
                            string str1 = credentialString[i] + " " + Properties.Resources.And_String + " " + credentialString[i + 1];
                            Present_SummaryMessage += str1;
                        }
                        else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2 && credentialString.Count == 3)
                        {
                            string str2 = credentialString[i] + " " + Properties.Resources.And_String + " " + credentialString[i + 1] + " " + Properties.Resources.And_String + " " + credentialString[i + 2];
                            i++;
                            Present_SummaryMessage += str2;
                        }
                        else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3 && credentialString.Count == 3)
                        {
                            string str3 = (credentialString[i] + " " + Properties.Resources.And_String + " " + credentialString[i + 1] + " " + Properties.Resources.And_String + " " + credentialString[i + 2]);
                            i++;
                            Present_SummaryMessage += str3;
                        }
                    }
                    System.Windows.Forms.DialogResult NavigationResult = System.Windows.Forms.MessageBox.Show(Present_SummaryMessage, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                    // Yes passes a tuple rebuilt from the selection to
                    // AddCredentialForPrimaryPresentInCombination. No returns early, keeps the
                    // selection and skips the clear below.
                    if (NavigationResult == System.Windows.Forms.DialogResult.Yes)
                    {

                        if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                        {
                            AddCredentialForPrimaryPresentInCombination(new CredentialTuple { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1] });
                        }
                        else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
                        {
                            AddCredentialForPrimaryPresentInCombination(new CredentialTuple { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1], Tertiary = availableFactors.availableCredentialOptions.SelectedCredentials[2] });
                        }
                    }
                    else
                        return;
                }
                // Reached after success, an invalid rule, a duplicate or an accepted replacement.
                // Clearing the picked factors and rebuilding the lists prepares the picker for the
                // next rule.
                availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
                InitializeCredentialsLists();
            }
        }

        /// <summary>
        /// RestoreDefaults_Click : This method will be call when user clicked on 
        /// RestoreDefaults hyper link for resetting logon rules to default state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestoreDefaults_Click(object sender, RoutedEventArgs e)
        {
            // The defaults go through the same setter that parses saved policies, so the whole
            // list is replaced and any "Spare Key" rule in the string is dropped.
            WinSessionPolicy = "1,4,16,32,256,4096,2,640";
            availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
            InitializeCredentialsLists();
            // The parent is notified under the key "RuntimePolicyAdmin" with the newly serialized
            // list, so the restored defaults reach the shared settings.
            notifyParent("RuntimePolicyAdmin", CredentialConverter2.ConvertCredentialListToString(allowedCredentials.CredentialList));
        }


        /// <summary>
        /// Validates obj against a copy of the current rules and appends it only on SUCCESS. Any
        /// other result leaves the list unchanged and is returned to the caller, with
        /// credentialStrings describing the conflicts.
        /// </summary>
        public CredentialValidationResult AddCredential(CredentialTuple obj, out List<string> credentialStrings)
        {
            credentialStrings = new List<string>();
            CredentialValidationResult setResult = CredentialValidator2.IsAddAllowed(allowedCredentials.CredentialList.ToList(), obj, out credentialStrings);
            if (setResult == CredentialValidationResult.SUCCESS)
            {
                allowedCredentials.CredentialList.Add(obj);
            }
            return setResult;
        }
        /// <summary>
        /// Re-validates before changing anything. If the result is no longer PRIMARY_PRESENT_ALONE,
        /// it returns INVALID and touches no rule.
        /// </summary>
        public CredentialValidationResult AddCredentialForPrimaryPresentAlone(CredentialTuple obj)
        {
            List<string> credentialStrings;
            // The loops below enumerate this snapshot and remove from the live collection, so the
            // collection being enumerated is never modified.
            List<CredentialTuple> tmpTuple = allowedCredentials.CredentialList.ToList<CredentialTuple>(); ;
            CredentialValidationResult setResult = CredentialValidator2.IsAddAllowed(tmpTuple, obj, out credentialStrings);
            if (setResult == CredentialValidationResult.PRIMARY_PRESENT_ALONE)
            {
                //itr for removing group entries with Primary = No credential at all
                foreach (var temp in tmpTuple)
                {
                    // For each of obj's three factors in turn, the first single-factor rule with
                    // that factor as primary is removed; such a rule is marked by a Secondary of
                    // "No credential at all". The break stops each loop after one match.
                    if (temp.Primary.Equals(obj.Primary))
                    {
                        if (temp.Secondary.Equals("No credential at all"))
                        {
                            allowedCredentials.CredentialList.Remove(temp);
                            break;
                        }
                    }
                }
                foreach (var temp in tmpTuple)
                {
                    if (temp.Primary.Equals(obj.Secondary))
                    {
                        if (temp.Secondary.Equals("No credential at all"))
                        {
                            allowedCredentials.CredentialList.Remove(temp);
                            break;
                        }
                    }
                }
                foreach (var temp in tmpTuple)
                {
                    if (temp.Primary.Equals(obj.Tertiary))
                    {
                        if (temp.Secondary.Equals("No credential at all"))
                        {
                            allowedCredentials.CredentialList.Remove(temp);
                            break;
                        }
                    }
                }

                //itr for removing group entries with Primary as any credential and if it has duplicates.
                foreach (var temp in tmpTuple)
                {
                    // Removes every rule whose Tertiary is "No credential at all" when its primary
                    // equals one of obj's factors and its secondary or tertiary equals another.
                    // For example, adding (Password, PIN, Face) removes (PIN, Face) and (Password,
                    // PIN) when their tertiary is "No credential at all".
                    if ((((
                        ((temp.Primary.Equals(obj.Primary)) &&
                        ((temp.Secondary.Equals(obj.Secondary)) || (temp.Tertiary.Equals(obj.Tertiary))) ||
                        ((temp.Primary.Equals(obj.Primary)) && ((temp.Secondary.Equals(obj.Tertiary)) || (temp.Tertiary.Equals(obj.Secondary))))) ||
                         (((temp.Primary.Equals(obj.Secondary)) &&
                         ((temp.Secondary.Equals(obj.Tertiary)) || (temp.Tertiary.Equals(obj.Primary))) ||
                         ((temp.Primary.Equals(obj.Secondary)) && ((temp.Secondary.Equals(obj.Primary)) || (temp.Tertiary.Equals(obj.Tertiary)))))) ||
                         (((temp.Primary.Equals(obj.Tertiary)) && ((temp.Secondary.Equals(obj.Primary)) || (temp.Tertiary.Equals(obj.Secondary))))) || ((temp.Primary.Equals(obj.Tertiary)) && ((temp.Secondary.Equals(obj.Secondary)) || (temp.Tertiary.Equals(obj.Primary)))))
                        ) && (temp.Tertiary.Equals("No credential at all"))))
                    {
                        allowedCredentials.CredentialList.Remove(temp);
                    }
                }

                // The new rule is appended after all removals, so it ends up last in the list.
                allowedCredentials.CredentialList.Add(obj);
                return CredentialValidationResult.SUCCESS;
            }
            return CredentialValidationResult.INVALID;
        }
        /// <summary>
        /// Uses the same re-validation guard as the method above. On any other result it returns
        /// INVALID and changes nothing.
        /// </summary>
        public CredentialValidationResult AddCredentialForPrimaryPresentInCombination(CredentialTuple obj)
        {
            List<string> credentialStrings;
            List<CredentialTuple> tmpTuple = allowedCredentials.CredentialList.ToList<CredentialTuple>();
            CredentialValidationResult setResult = CredentialValidator2.IsAddAllowed(tmpTuple, obj, out credentialStrings);
            if (setResult == CredentialValidationResult.PRIMARY_PRESENT_IN_COMBINATION)
            {
                for (int i = 0; i < tmpTuple.Count; i++)
                {
                    // A conflict count not divisible by three, such as two, removes every rule
                    // that has the new primary as its primary or secondary. For example, adding
                    // (Password, PIN) then removes (Face, Password) and (Password, Smart Card). A
                    // count of 0, 3 or 6 removes only rules that hold both the new primary and the
                    // new secondary in any slot.
                    if ((credentialStrings.Count % 3) != 0)
                    {
                        if ((tmpTuple[i].Primary.Equals(obj.Primary) || tmpTuple[i].Secondary.Equals(obj.Primary)))
                        {
                            allowedCredentials.CredentialList.Remove(tmpTuple[i]);
                            // The snapshot shrinks in step with the live list, and i is
                            // decremented so the rule that moves into slot i is still checked.
                            tmpTuple.RemoveAt(i);
                            i--;
                        }
                    }
                    else
                    {
                        if ((((tmpTuple[i].Primary.Equals(obj.Primary) || tmpTuple[i].Secondary.Equals(obj.Primary)) ||
                            tmpTuple[i].Tertiary.Equals(obj.Primary))) &&
                            ((tmpTuple[i].Primary.Equals(obj.Secondary)) || (tmpTuple[i].Secondary.Equals(obj.Secondary)) || (tmpTuple[i].Tertiary.Equals(obj.Secondary))))
                        {
                            allowedCredentials.CredentialList.Remove(tmpTuple[i]);
                            tmpTuple.RemoveAt(i);
                            i--;
                        }

                    }
                }
                allowedCredentials.CredentialList.Add(obj);
                return CredentialValidationResult.SUCCESS;
            }
            return CredentialValidationResult.INVALID;
        }

        private void CopySettings_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Editing is locked while the page mirrors the logon policy, and the stored logon
            // string replaces the rules. An empty stored string leaves the rules as they were.
            allowedCredentials.IsEnabled = false;
            btnAddCredential.IsEnabled = false;
            RestoreDefaults.IsEnabled = false;
            UseLogonPolicy = true;
            WinSessionPolicy = winLogonPolicyString;
        }

        private void CopySettings_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unlocking keeps the rules mirrored from the logon policy as the starting point for
            // further edits.
            allowedCredentials.IsEnabled = true;
            btnAddCredential.IsEnabled = true;
            RestoreDefaults.IsEnabled = true;
            UseLogonPolicy = false;
        }
        public void ClearCredentials()
        {
            // Only the picked factors are cleared. The rule list itself is untouched.
            availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
        }

        /// <summary>
        /// This will take care of reloading the controls when we navigate between pages many times.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinSessionPage_Loaded(object sender, RoutedEventArgs e)
        {
            FactorContainer.CredeVisibility = new WinSessionCredeVisibility();
            // The logon policy is reapplied only when IsChecked is exactly true. An indeterminate
            // box skips it here, even though UseLogonPolicy reads such a box as true.
            bool isChecked = CopySettings.IsChecked == true;
            if (isChecked == true)
                WinSessionPolicy = winLogonPolicyString;
        }
    }
}
