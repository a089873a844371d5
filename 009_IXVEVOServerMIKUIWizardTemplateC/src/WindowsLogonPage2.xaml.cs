/*
 * A WPF page that lets a user build a Windows logon policy as a list of credential combinations of
 * one to three factors, held in allowedCredentials.CredentialList. WinLogonPolicy exposes that
 * list as a string, converted in both directions by CredentialConverter2. The add handler reads
 * the selected factors and asks CredentialValidator2 whether the combination may be added. On a
 * conflict it asks the user, and on Yes it replaces the overlapping entries. After an add, a
 * confirmed replacement or a restore of defaults, the page clears the selection, rebuilds the
 * factor list and sends the new policy string to KeyValueChanged subscribers under the key
 * LogonPolicyAdmin.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    using IXVEVO.Server.MIK.UI.Templates.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages;

    public partial class WindowsLogonPage2 : UserControl, IPluginDictionaryChangeNotifier
    {

        /// <summary>
        /// Implemented explicitly so that subscribers are stored in notifyParent, which the page
        /// then invokes directly as a delegate.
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

        /// <summary>
        /// Invoked directly by the add and restore handlers, so at least one subscriber must be
        /// attached before either of them runs.
        /// </summary>
        NotifyHandler notifyParent;


        /// <summary>
        /// The getter serializes the current list on every read. The setter parses the string and
        /// replaces the whole list, so earlier entries are dropped rather than merged.
        /// </summary>
        public string WinLogonPolicy
        {
            get
            {
                return CredentialConverter2.ConvertCredentialListToString(allowedCredentials.CredentialList);
                
            }
            set
            {
               ObservableCollection<CredentialTuple> cList = CredentialConverter2.ConvertStringToCredentialList2(value);

               allowedCredentials.CredentialList = cList;
            }
        }

        /// <summary>
        /// Read-only and recomputed from the live list on each read, so it always reflects the
        /// latest add or removal.
        /// </summary>
        public string LogonSettingSumaryString
        {
            get
            {
                   return CredentialConverter2.ConvertCredentialListToPropertyString(allowedCredentials.CredentialList);
            }
        }

        /// <summary>
        /// Factor names offered as the first slot of a combination; these are the names copied into
        /// the picker.
        /// </summary>
        private  List<string> winLoginPolicyPrimaryCredentialsList = new List<string>();
        /// <summary>
        /// Also includes the "No credential at all" entry, which elsewhere in this class marks an
        /// empty secondary or tertiary slot.
        /// </summary>
        private  List<string> winLoginPolicyAuxiliaryCredentialsList = new List<string>();

        public WindowsLogonPage2()
        {
            InitializeComponent();

            // Also set again on each Loaded event, so the object is present both before and after
            // the control enters the visual tree.
            FactorContainer.CredeVisibility = new WinLogonCredentialVisibility();

            InitializeCredentialsLists();

        }
        /// <summary>
        /// Clears both lists before refilling them, so repeated calls after each add or restore
        /// keep 7 primary and 9 auxiliary names rather than appending duplicates.
        /// </summary>
        private void InitializeCredentialsLists()
        {
            winLoginPolicyPrimaryCredentialsList.Clear();
            winLoginPolicyAuxiliaryCredentialsList.Clear();

            availableFactors.FactorList = new ObservableCollection<string> { };

            winLoginPolicyPrimaryCredentialsList.Add("Password");
            winLoginPolicyPrimaryCredentialsList.Add("Fingerprint");
            winLoginPolicyPrimaryCredentialsList.Add("Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Contactless Card");
            winLoginPolicyPrimaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Face");
            winLoginPolicyPrimaryCredentialsList.Add("Bluetooth");

            winLoginPolicyAuxiliaryCredentialsList.Add("No credential at all");
            winLoginPolicyAuxiliaryCredentialsList.Add("Password");
            winLoginPolicyAuxiliaryCredentialsList.Add("Fingerprint");
            winLoginPolicyAuxiliaryCredentialsList.Add("Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Contactless Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Proximity Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Bluetooth");
            winLoginPolicyAuxiliaryCredentialsList.Add("PIN");

            // The picker receives a new collection copied from the primary names only, replacing
            // whatever factors were shown before.
            availableFactors.FactorList = new ObservableCollection<string>(winLoginPolicyPrimaryCredentialsList);

        }
        
        /// <summary>
        /// Builds a credential tuple from the current selection and dispatches on the validator's
        /// verdict. Rejected and duplicate cases stop early. Conflicting cases need a Yes from the
        /// user before the helper methods rewrite the list.
        /// </summary>
        private void btnAddCredential_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the click has no effect; no message is shown and the parent is
            // not notified.
            if(availableFactors.availableCredentialOptions.SelectedCredentials.Count == 0)
            {
                return;
            }
            
            List<string> credentialStrings;

            CredentialTuple obj = new CredentialTuple();

            // The first selected factor is always the primary. Only selections of exactly two or
            // three fill the later slots; with one selection only Primary is set.
            obj.Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0];
            if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                obj.Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1];
            else if(availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
            {
                obj.Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1];
                obj.Tertiary = availableFactors.availableCredentialOptions.SelectedCredentials[2];

            }

           // AddCredential already appends the tuple when the result is SUCCESS, so that case
           // falls straight through to the common tail below.
           CredentialValidationResult result = AddCredential(obj, out credentialStrings);
            // The selection is left as it was, so the user can correct it and click again.
            if (result == CredentialValidationResult.INVALID)
            {
                System.Windows.Forms.MessageBox.Show(IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_Msg1, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            else if (result == CredentialValidationResult.DUPLICATE)
            {
                // Starts from the single-factor message. For example, selecting Password and
                // Fingerprint switches to the two-factor text. Selecting Password plus "No
                // credential at all" keeps the single-factor text naming only Password.
                string msg = string.Format(IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_Msg7, obj.Primary);

                if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                {
                    if (!obj.Secondary.Equals("No credential at all"))
                    {
                        msg = string.Format(IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_Msg2, obj.Primary, obj.Secondary);
                    }
                }
                else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
                {
                    if (!obj.Secondary.Equals("No credential at all") && !obj.Tertiary.Equals("No credential at all"))
                    {
                        msg = string.Format(IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_Msg8, obj.Primary, obj.Secondary, obj.Tertiary);
                    }
                }
                System.Windows.Forms.MessageBox.Show(msg, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                // The list is unchanged, so the selection is reset but the method returns before
                // the parent is notified.
                availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
                InitializeCredentialsLists();
                return;
            }
            else if (result == CredentialValidationResult.PRIMARY_PRESENT_ALONE)
            {
                // The conflict text is followed by three line breaks and then each conflicting
                // credential string on its own line.
                string msgStr = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_Msg3;
                msgStr += System.Environment.NewLine;
                msgStr += IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_msg4;
                msgStr += System.Environment.NewLine;
                msgStr += System.Environment.NewLine;
                msgStr += System.Environment.NewLine;
                foreach (string str in credentialStrings)
                {
                    msgStr += str;
                    msgStr += System.Environment.NewLine;
                }
                
            System.Windows.Forms.DialogResult ret = System.Windows.Forms.MessageBox.Show(msgStr, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                if (ret == System.Windows.Forms.DialogResult.Yes)
                {
                    // A fresh tuple is built from the selection and re-validated inside the
                    // helper. Its return value is not checked here; control continues to the
                    // common tail either way.
                    if(availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                        AddCredentialForPrimaryPresentAlone(new CredentialTuple() { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1] });
                    else if(availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
                    {
                        AddCredentialForPrimaryPresentAlone(new CredentialTuple() { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1], Tertiary = availableFactors.availableCredentialOptions.SelectedCredentials[2] });
                    }
                }
                else
                {
                    // On No, the list and the selection stay as they are and the parent is not
                    // notified.
                    return;
                }
               

            }
            else if (result == CredentialValidationResult.PRIMARY_PRESENT_IN_COMBINATION)
            {
                string msgStr = IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_Msg3;
                msgStr += System.Environment.NewLine;
                msgStr += IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.Cred_Error_msg4;
                msgStr += System.Environment.NewLine;
                msgStr += System.Environment.NewLine;
                msgStr += System.Environment.NewLine;
                // Steps through conflicting strings two at a time. For example, with two selected
                // factors and strings [Password, PIN], it appends "Password <And_String> PIN". In
                // the three-string branches, the extra i++ makes one pass consume all three
                // strings. Other count pairings append nothing.
                for (int i = 0; i < credentialStrings.Count; i = i + 2)
                {
                    if(availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2 && credentialStrings.Count == 2)
                    {
                        string str = credentialStrings[i] + " "+IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.And_String+" " + credentialStrings[i+1];
                        msgStr += str;
                    }
                    else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2 && credentialStrings.Count == 3)
                    {
                        string str = credentialStrings[i] + " " + IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.And_String + " " + credentialStrings[i + 1] + " " + IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.And_String+ " "+credentialStrings[i + 2];
                        // Together with the loop step of 2, this advances i by 3, so the loop ends
                        // after one triple.
                        i++;
                        msgStr += str;
                    }
                    else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3 && credentialStrings.Count == 3)
                    {
                        string str = credentialStrings[i] + " " + IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.And_String + " " + credentialStrings[i + 1] + " " +IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties.Resources.And_String+ " " + credentialStrings[i + 2];
                        i++;
                        msgStr += str;
                    }
                    
                }

                System.Windows.Forms.DialogResult ret = System.Windows.Forms.MessageBox.Show(msgStr, "IXVEVO Client Security", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                if (ret == System.Windows.Forms.DialogResult.Yes)
                {
                    // As with the alone case, the helper's result is ignored and the common tail
                    // still runs.
                    if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 2)
                    {
                        AddCredentialForPrimaryPresentInCombination(new CredentialTuple() { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1] });
                    }
                    else if (availableFactors.availableCredentialOptions.SelectedCredentials.Count == 3)
                    {
                        AddCredentialForPrimaryPresentInCombination(new CredentialTuple() { Primary = availableFactors.availableCredentialOptions.SelectedCredentials[0], Secondary = availableFactors.availableCredentialOptions.SelectedCredentials[1], Tertiary = availableFactors.availableCredentialOptions.SelectedCredentials[2] });
                    }
                }
                else
                {
                    return;
                }
            }
            // Reached after SUCCESS and after a confirmed replacement. It resets the picker and
            // pushes the serialized list so the parent stores the new policy.
            availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
            InitializeCredentialsLists();
            notifyParent("LogonPolicyAdmin", CredentialConverter2.ConvertCredentialListToString(allowedCredentials.CredentialList));

        }

        /// <summary>
        /// Re-validates the tuple against a copy of the list. If the primary is still reported
        /// inside a combination, it removes the overlapping entries and appends the tuple.
        /// Otherwise it returns INVALID and leaves the list untouched.
        /// </summary>
        public CredentialValidationResult AddCredentialForPrimaryPresentInCombination(CredentialTuple obj)
        {
            List<string> credentialStrings;

            List<CredentialTuple> details = allowedCredentials.CredentialList.ToList();
            // The conflict strings are recomputed here and decide which removal rule applies
            // below.
            CredentialValidationResult result = CredentialValidator2.IsAddAllowed(details, obj, out credentialStrings);

            if (result == CredentialValidationResult.PRIMARY_PRESENT_IN_COMBINATION)
            {
                for (int i = 0; i < details.Count; i++)
                {
                    // A conflict-string count that is not a multiple of three (for example, 2 for
                    // a pair) removes every entry whose first or second slot is the new primary.
                    // Counts of 0, 3 or 6 instead remove entries that contain both the new primary
                    // and the new secondary in any slot.
                    if (credentialStrings.Count % 3 != 0)
                    {
                        if (details[i].Primary.Equals(obj.Primary) || details[i].Secondary.Equals(obj.Primary))
                        {
                            allowedCredentials.CredentialList.Remove(details[i]);
                            // The entry is removed from both the live list and the copy, and i is
                            // decremented so that the element shifted into this index is examined
                            // next.
                            details.RemoveAt(i); i--;
                        }
                    }
                    else
                    {
                        if ((details[i].Primary.Equals(obj.Primary) || details[i].Secondary.Equals(obj.Primary) || details[i].Tertiary.Equals(obj.Primary)) &&
                            (details[i].Primary.Equals(obj.Secondary) || details[i].Secondary.Equals(obj.Secondary) || details[i].Tertiary.Equals(obj.Secondary)))
                        {
                            allowedCredentials.CredentialList.Remove(details[i]);
                            details.RemoveAt(i); i--;
                        }
                    }
                }
                // The new tuple is appended after the removals, so it ends up at the end of the
                // list.
                allowedCredentials.CredentialList.Add(obj);
                return CredentialValidationResult.SUCCESS;
            }
            else
            {
                return CredentialValidationResult.INVALID;
            }
        }

        /// <summary>
        /// Handles selections whose factors already exist as single-factor entries. It removes
        /// those entries and any two-factor entries pairing the same factors, then appends the new
        /// combination; otherwise it returns INVALID.
        /// </summary>
        public CredentialValidationResult AddCredentialForPrimaryPresentAlone(CredentialTuple obj)
        {
            List<string> credentialStrings;

            // The foreach loops below iterate this copy while removing from the live list.
            // Removing from a collection while enumerating it would throw.
            List<CredentialTuple> details = allowedCredentials.CredentialList.ToList();
            CredentialValidationResult result = CredentialValidator2.IsAddAllowed(details, obj, out credentialStrings);

            if (result == CredentialValidationResult.PRIMARY_PRESENT_ALONE)
            {
                {
                    // Remove primary practically
                    foreach (CredentialTuple dpr in details)
                    {
                        // Only the first single-factor entry for each slot is removed, because of
                        // the break; a single entry is one whose secondary is "No credential at
                        // all".
                        if (dpr.Primary.Equals(obj.Primary) && dpr.Secondary.Equals("No credential at all"))
                        {
                            allowedCredentials.CredentialList.Remove(dpr);
                            break;
                        }
                    }
                }
                {
                    // Remove Secondary practically
                    foreach (CredentialTuple dpr in details)
                    {
                        if (dpr.Primary.Equals(obj.Secondary) && dpr.Secondary.Equals("No credential at all"))
                        {
                            allowedCredentials.CredentialList.Remove(dpr);
                            break;
                        }
                    }
                }

                foreach (CredentialTuple dpr in details)
                {
                    // Remove Tertiary practically
                    if (dpr.Primary.Equals(obj.Tertiary) && dpr.Secondary.Equals("No credential at all"))
                    {
                        allowedCredentials.CredentialList.Remove(dpr);
                        break;
                    }
                }

                // Looks only at entries whose tertiary is empty, that is, pairs. It removes a pair
                // when its first slot matches one of the new tuple's slots and another of its
                // slots matches a second one, in the combinations listed. The copy is not modified
                // here, so no index adjustment is needed.
                for (int i = 0; i < details.Count; i++)
                {
                    if (details[i].Tertiary.Equals("No credential at all"))
                    {
                        if ((details[i].Primary.Equals(obj.Primary) && ( details[i].Secondary.Equals(obj.Secondary) || details[i].Tertiary.Equals(obj.Tertiary))) ||
                            (details[i].Primary.Equals(obj.Primary) && (details[i].Secondary.Equals(obj.Tertiary) || details[i].Tertiary.Equals(obj.Secondary))) ||

                            (details[i].Primary.Equals(obj.Secondary) && (details[i].Secondary.Equals(obj.Tertiary) || details[i].Tertiary.Equals(obj.Primary))) ||
                            (details[i].Primary.Equals(obj.Secondary) && (details[i].Secondary.Equals(obj.Primary) || details[i].Tertiary.Equals(obj.Tertiary))) ||

                            (details[i].Primary.Equals(obj.Tertiary) && (details[i].Secondary.Equals(obj.Primary) || details[i].Tertiary.Equals(obj.Secondary))) ||
                            (details[i].Primary.Equals(obj.Tertiary) && (details[i].Secondary.Equals(obj.Secondary) || details[i].Tertiary.Equals(obj.Primary))))
                        {

                            allowedCredentials.CredentialList.Remove(details[i]);
                        }
                    }
                }
                // Appended once, after all matching entries are gone.
                allowedCredentials.CredentialList.Add(obj);
                return CredentialValidationResult.SUCCESS;
            }
            else
            {
                return CredentialValidationResult.INVALID;
            }
        }

        // Add item to collection.
        public CredentialValidationResult AddCredential(CredentialTuple obj, out List<string> credentialStrings)
        {
            // Overwritten by the out argument of IsAddAllowed, which receives its own assignment.
            credentialStrings = new List<string>();
            // Validation runs on a copy, so the validator cannot change the live collection.
            CredentialValidationResult result = CredentialValidator2.IsAddAllowed(allowedCredentials.CredentialList.ToList(), obj, out credentialStrings);

            // Only a clean SUCCESS changes the list. Every other verdict is returned unchanged for
            // the click handler to resolve with the user.
            if (result == CredentialValidationResult.SUCCESS)
            {
                allowedCredentials.CredentialList.Add(obj);
            }
            
            return result;
        }

        private void RestoreDefaults_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the WinLogonPolicy setter, which parses this fixed string and replaces
            // the whole list, before the picker is reset and the parent notified.
            WinLogonPolicy = "1,4,16,32,2,640,4096";
            availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
            InitializeCredentialsLists();
            notifyParent("LogonPolicyAdmin", CredentialConverter2.ConvertCredentialListToString(allowedCredentials.CredentialList));

        }

        /// <summary>
        /// Clears only the current selection; the allowed list and the parent are left unchanged.
        /// </summary>
        public void ClearCredentials()
        {
            availableFactors.availableCredentialOptions.SelectedCredentials.Clear();
        }

      
        /// <summary>
        /// Runs on every Loaded event, which WPF can raise more than once, replacing the visibility
        /// object each time.
        /// </summary>
        private void WinLogonPage_Loaded(object sender, RoutedEventArgs e)
        {
            FactorContainer.CredeVisibility = new WinLogonCredentialVisibility();
        }
    }
}
