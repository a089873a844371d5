/*
 * Provides a WPF wizard page for client-security options: fingerprint enrollment and finger
 * counts, the fingerprint false accept rate, smart card lock on removal, PIN length limits, and
 * domain groups allowed to bypass the password along with a maximum attempt count. The constructor
 * fills the combo boxes and synchronously queries the machine's domain for all groups to show as
 * selectable bypass groups. Through ITabbedPluginPage, the page loads its controls from the
 * ClientSecurity plugin dictionary and later writes them back, converting between the dictionary's
 * string encodings and the control states. The Sync* handlers rebuild each min or max combo box's
 * item list whenever its partner changes, so a maximum list never starts below the chosen minimum
 * and a minimum list never runs past the chosen maximum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using WPFUserControls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public partial class AdvancedOptionsPage2 : UserControl, ITabbedPluginPage
    {
        /// <summary>
        /// Registered as a dependency property so XAML bindings see changes; with no metadata it
        /// holds the int default 0 until the plugin dictionary sets it.
        /// </summary>
        public static readonly DependencyProperty FingerprintsFalseAcceptRateProperty = DependencyProperty.Register("FingerprintsFalseAcceptRate", typeof(int), typeof(AdvancedOptionsPage2));

        /// <summary>
        /// Seed lists for the four combo boxes; the Sync* methods later detach these and fill the
        /// boxes' Items directly with strings over the same style of values.
        /// </summary>
        private List<string> fingerPrintMinList = new List<string> { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
        private List<string> fingerPrintMaxList = new List<string> { "2", "3", "4", "5", "6", "7", "8", "9", "10"};
        private List<string> pinMinList = new List<string> { "4", "5", "6", "7", "8", "9", "10", "11", "12" };
        private List<string> pinMaxList = new List<string> { "4", "5", "6", "7", "8", "9", "10", "11", "12" };

        /// <summary>
        /// Round-trips through the combo box text, which the constructor fills with the integers 0
        /// to 99; the save path converts this text with Convert.ToUInt32.
        /// </summary>
        public string PasswordMaxAttempt
        {
            get { return maxAttemptsCB.Text; }
            set { maxAttemptsCB.Text = value.ToString(); }
        }

        /// <summary>
        /// Serializes the selected bypass groups as a comma-separated SID list, e.g. selected
        /// groups with SIDs "S1" and "S2" give "S1,S2"; with no groups, or none selected, the
        /// result is the empty string.
        /// </summary>
        public string BypassGroupSID
        {
            get
            {
                string selectedGroupSID = string.Empty;

                if (GroupSIDList != null && GroupSIDList.Count > 0)
                {
                    foreach (ActiveDirectoryGroup g in GroupSIDList)
                    {
                        if (g.IsSelected == true)
                        {
                            selectedGroupSID += g.SIDName;
                            selectedGroupSID += ",";
                        }
                    }

                    // Each selected SID is followed by a comma, so the final trailing comma is
                    // trimmed off here.
                    return selectedGroupSID.TrimEnd(',');
                }
                else
                {
                    return selectedGroupSID;
                }
            }
            // Only marks matching groups as selected and never clears others, so loading adds to
            // whatever is already ticked; a null value leaves the list untouched.
            set
            {
                if (value != null)
                {
                    String[] GroupsSIDStringArray = value.Split(',');
                    List<String> SIDStringList = new List<string>();
                    for (int i = 0; i < GroupsSIDStringArray.Length; i++)
                    {
                        // Drops empty pieces such as those produced by ",," or a trailing comma,
                        // so they never match a group.
                        if (GroupsSIDStringArray[i].Length > 0)
                            SIDStringList.Add(GroupsSIDStringArray[i]);
                    }
                    foreach (string s in SIDStringList)
                    {
                        foreach (ActiveDirectoryGroup g in GroupSIDList)
                        {
                            if (g.SIDName == s)
                            {
                                g.IsSelected = true;
                            }
                        }
                    }

                    // Rebinds the list after the IsSelected flags have been changed on the
                    // existing items.
                    listActiveDirectorySID.ItemsSource = GroupSIDList;
                }
            }
        }

        /// <summary>
        /// Builds a newline-separated display text, one "Name(SID)" line per selected group; since
        /// GetDomainGroupSIDList stores names wrapped in parentheses, "(Admins)" with SID "S1"
        /// becomes "Admins(S1)".
        /// </summary>
        public string BypassGroupSIDName
        {
            get
            {
                string selectedSIDGroupName = string.Empty;
                if (GroupSIDList != null && GroupSIDList.Count > 0)
                {
                    foreach (ActiveDirectoryGroup g in GroupSIDList)
                    {
                        if (g.IsSelected == true)
                        {
                            selectedSIDGroupName += string.Concat(g.GroupName.Trim(new char[] { '(', ')' }), "(" + g.SIDName + ")");
                            selectedSIDGroupName += "\n";
                        }
                    }

                    return selectedSIDGroupName.TrimEnd('\n');
                }
                else
                {
                    return selectedSIDGroupName;
                }
            }
        }

        public ObservableCollection<ActiveDirectoryGroup> ActiveDirectoryGroupSID
        {
            get;
            set;
        }

        /// <summary>
        /// Alias for ActiveDirectoryGroupSID; both names read and write the same collection.
        /// </summary>
        public ObservableCollection<ActiveDirectoryGroup> GroupSIDList
        {
            get
            {
                return ActiveDirectoryGroupSID;
            }
            set
            {
                ActiveDirectoryGroupSID = value;
            }
        }

        public AdvancedOptionsPage2()
        {
            // Must run first, because every named control used below is created here.
            this.InitializeComponent();

            // Initialize comboboxes.
            fingerPrintMinComboBox.ItemsSource = fingerPrintMinList;
            fingerPrintMaxComboBox.ItemsSource = fingerPrintMaxList;
            pinMinComboBox.ItemsSource = pinMinList;
            pinMaxComboBox.ItemsSource = pinMaxList;

            fingerPrintMinComboBox.Items.Refresh();
            fingerPrintMaxComboBox.Items.Refresh();
            pinMinComboBox.Items.Refresh();
            pinMaxComboBox.Items.Refresh();

            // Offers 0 through 99 as selectable maximum attempt counts.
            for (int i = 0; i < 100; i++)
            {
                maxAttemptsCB.Items.Add(i);
            }

            // Blocks the constructor while the domain is queried; on failure the list is left
            // empty and infoLabel shows the error text.
            GetDomainGroupSIDList();
            listActiveDirectorySID.ItemsSource = ActiveDirectoryGroupSID;

            maxAttemptsCB.SelectedItem = PasswordMaxAttempt;

            // Makes this page the binding source so XAML can bind to properties like
            // FingerprintsFalseAcceptRate.
            this.DataContext = this;
        }

        /// <summary>
        /// The setter applies visibility itself because assigning IsChecked its current value
        /// raises no Checked or Unchecked event, so the handlers alone could leave the min and max
        /// controls in the wrong state after loading.
        /// </summary>
        private bool ForceFingerPrintEnrolled
        {
            get { return fingerPrintCB.IsChecked.Value; }
            set
            {
                fingerPrintCB.IsChecked = value;
                if (value == true)
                {
                    fingerPrintMinComboBox.Visibility = Visibility.Visible;
                    fingerPrintMaxComboBox.Visibility = Visibility.Visible;
                    fingerPrintMinTB.Visibility = Visibility.Visible;
                    fingerPrintMaxTB.Visibility = Visibility.Visible;
                }
                else
                {
                    fingerPrintMinComboBox.Visibility = Visibility.Hidden;
                    fingerPrintMaxComboBox.Visibility = Visibility.Hidden;
                    fingerPrintMinTB.Visibility = Visibility.Hidden;
                    fingerPrintMaxTB.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The getter parses the selected item and throws if nothing is selected; the setter
        /// silently ignores values outside 1 to 10, keeping the previous selection.
        /// </summary>
        private int FingerprintsMinFingers
        {
            get
            {
                return int.Parse(fingerPrintMinComboBox.SelectedItem.ToString());
            }
            set
            {
                if ((value >= 1) && (value <= 10))
                {
                    fingerPrintMinComboBox.SelectedValue = value.ToString();
                }
            }
        }

        /// <summary>
        /// The setter accepts 2 to 12 and otherwise leaves the selection unchanged; the getter
        /// throws when no item is selected.
        /// </summary>
        private int FingerprintsMaxFingers
        {
            get
            {
                return int.Parse(fingerPrintMaxComboBox.SelectedItem.ToString());
            }
            set
            {
                if ((value >= 2) && (value <= 12))
                {
                    fingerPrintMaxComboBox.SelectedValue = value.ToString();
                }
            }
        }

        public int FingerprintsFalseAcceptRate
        {
            get
            {
                return (int)this.GetValue(FingerprintsFalseAcceptRateProperty);
            }
            set
            {
                this.SetValue(FingerprintsFalseAcceptRateProperty, value);
            }
        }

        public string AcceptrateStringInfo
        {
            get
            {
                return String.Format(Properties.Resources.Adv_False_Acceptance_Rate_String_Tooltip, FingerprintsFalseAcceptRate);
            }
        }

        /// <summary>
        /// Maps only three exact rates to tooltip texts, e.g. 100000 gives the medium text; any
        /// other rate, including the unset 0, gives an empty string.
        /// </summary>
        public string BalanceStringInfo
        {
            get
            {
                if (FingerprintsFalseAcceptRate == 10000)
                {
                    return Properties.Resources.Adv_balance_String_Low_Tooltip;
                }
                else if (FingerprintsFalseAcceptRate == 100000)
                {
                    return Properties.Resources.Adv_balance_String_Medium_Tooltip;
                }
                else if (FingerprintsFalseAcceptRate == 1000000)
                {
                    return Properties.Resources.Adv_balance_String_High_Tooltip;
                }
                else
                    return string.Empty;
            }
        }

        private bool SmartcardLockUponRemoval
        {
            get { return smartCardCB.IsChecked.Value; }
            set { smartCardCB.IsChecked = value; }
        }

        /// <summary>
        /// int.TryParse writes 0 into its out argument on failure, so the fallback to 5 has to be
        /// reapplied afterward; text like "abc" or an empty box therefore reads as 5.
        /// </summary>
        public int PinMinLength
        {
            get
            {
                int minValue = 5;
                bool success = int.TryParse(pinMinComboBox.Text, out minValue);

                if (!success)
                    minValue = 5;

                return minValue;
            }
            set
            {
                if ((value >= 4) && (value <= 12))
                {
                    pinMinComboBox.SelectedValue = value.ToString();
                }
            }
        }

        /// <summary>
        /// Same parse-with-fallback scheme as PinMinLength, but a non-numeric box reads as 10.
        /// </summary>
        private int PinMaxLength
        {
            get
            {
                int minValue = 10;
                bool success = int.TryParse(pinMaxComboBox.Text, out minValue);

                if (!success)
                    minValue = 10;

                return minValue;
            }
            set
            {
                if ((value >= 4) && (value <= 12))
                {
                    pinMaxComboBox.SelectedValue = value.ToString();
                }
            }
        }

        /// <summary>
        /// Every key is read with the dictionary indexer and int.Parse, so a missing key or
        /// non-numeric value throws instead of falling back to a default.
        /// </summary>
        void ITabbedPluginPage.PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, dynamic> pluginDictionary = pluginInfoManager[FeatureType.ClientSecurity];

            // Fingerprint enrollment is stored as "1"/"0", while smart card lock below uses
            // "True"/"False"; each flag must be compared against its own encoding.
            ForceFingerPrintEnrolled                                            = pluginDictionary["ForceFingerPrintEnrolled"] == "1";                                       
            FingerprintsMinFingers                                              = int.Parse(pluginDictionary["FingerprintsMinFingers"]);
            FingerprintsMaxFingers                                              = int.Parse(pluginDictionary["FingerprintsMaxFingers"]);
            FingerprintsFalseAcceptRate                                         = int.Parse(pluginDictionary["FingerprintsFalseAcceptRate"]);
            SmartcardLockUponRemoval                                            = pluginDictionary["SmartcardLockUponRemoval"] == "True";
            PinMinLength                                                        = int.Parse(pluginDictionary["PinMinLength"]);
            PinMaxLength                                                        = int.Parse(pluginDictionary["PinMaxLength"]);
            // "S-1-0-0" is the stored value for no bypass group, so it is turned into an empty
            // string to leave every group unselected.
            BypassGroupSID                                                      = (pluginDictionary["PasswordBypassGroups"] == "S-1-0-0") ? "" : pluginDictionary["PasswordBypassGroups"];
            // Saving stores this value as a UInt32 rather than a string, so it is turned back into
            // text for the combo box.
            PasswordMaxAttempt                                                  = pluginDictionary["PasswordBypassMaxAttempts"].ToString();
        }

        void ITabbedPluginPage.PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, object> pluginDictionary = pluginInfoManager[FeatureType.ClientSecurity];
            
            pluginDictionary["ForceFingerPrintEnrolled"]                        = ForceFingerPrintEnrolled ? "1" : "0";

            // Both branches write the current combo selections, so the finger counts are stored
            // whether or not enrollment is forced.
            if (ForceFingerPrintEnrolled)
            {
                // Save the Min Max combobox value only if it is enabled
                pluginDictionary["FingerprintsMinFingers"]                      = FingerprintsMinFingers.ToString();
                pluginDictionary["FingerprintsMaxFingers"]                      = FingerprintsMaxFingers.ToString();
            }
            else
            {
                // If FingerPrint is disabled then keep the default value
                pluginDictionary["FingerprintsMinFingers"]                      = FingerprintsMinFingers.ToString();
                pluginDictionary["FingerprintsMaxFingers"]                      = FingerprintsMaxFingers.ToString();
            }                                                                   

            pluginDictionary["FingerprintsFalseAcceptRate"]                     = FingerprintsFalseAcceptRate.ToString();
            pluginDictionary["SmartcardLockUponRemoval"]                        = SmartcardLockUponRemoval ? "True" : "False";
            pluginDictionary["PinMinLength"]                                    = PinMinLength.ToString();
            pluginDictionary["PinMaxLength"]                                    = PinMaxLength.ToString();
            // Mirrors the load path: an empty selection is stored as "S-1-0-0" rather than as an
            // empty string.
            pluginDictionary["PasswordBypassGroups"]                            = (BypassGroupSID == "") ?  "S-1-0-0" : BypassGroupSID;
            // Throws when the combo text is not a non-negative integer; the value is stored as
            // UInt32, unlike the other string-valued keys.
            pluginDictionary["PasswordBypassMaxAttempts"]                       = Convert.ToUInt32(PasswordMaxAttempt);
        }

        /// <summary>
        /// Fills ActiveDirectoryGroupSID with every group found in the computer's domain, each
        /// unselected and with its name wrapped in parentheses.
        /// </summary>
        private void GetDomainGroupSIDList()
        {
            try
            {
                infoLabel.Content = "";
                // Starts from an empty collection so a failed query still leaves the list bindable
                // and empty.
                ActiveDirectoryGroupSID = new ObservableCollection<ActiveDirectoryGroup>(new List<ActiveDirectoryGroup>());
                List<ActiveDirectoryGroup> activeDirectorySIDList = new List<ActiveDirectoryGroup>();
                using (PrincipalContext pc = new PrincipalContext(ContextType.Domain))
                using (GroupPrincipal gresult = new GroupPrincipal(pc))
                using (PrincipalSearcher groupSearcher = new PrincipalSearcher(gresult))
                using (PrincipalSearchResult<Principal> groupResults = groupSearcher.FindAll())
                {
                foreach (Principal prin in groupResults)
                {         
                    var x = prin as GroupPrincipal; 
                    if (x != null)
                    {
                        var sid = x.Sid;
                        activeDirectorySIDList.Add(new ActiveDirectoryGroup() { SIDName = sid.ToString(), IsSelected = false, GroupName = "(" + x.Name + ")" });
                    }
                }
                }

                // Distinct relies on ActiveDirectoryGroup's own equality when removing duplicates.
                ActiveDirectoryGroupSID = new ObservableCollection<ActiveDirectoryGroup>( activeDirectorySIDList.Distinct().ToList());
                if (activeDirectorySIDList.Count == 0)
                    infoLabel.Content = Properties.Resources.BypassGroups_Error;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                LogService.GetInstance().Error("LDAP server could not be connected.");
                infoLabel.Content = Properties.Resources.BypassGroups_Error;
            }
        }

        #region UI Event Methods

        private void smartCardCB_Checked(object sender, RoutedEventArgs e)
        {
            smartCardCB.Content = Properties.Resources.chkBox_Enabled;
        }

        private void smartCardCB_Unchecked(object sender, RoutedEventArgs e)
        {
            smartCardCB.Content = Properties.Resources.chkBox_Disabled;
        }


        #region Fingerprint - ComboBox events(User can modify)
        /// <summary>
        /// Rebuilds the max box's items from the selected minimum up to max; e.g. min "4" with max
        /// "3" yields items 4 to 10 with "4" selected, while min "2" with max "6" yields 2 to 10
        /// and keeps "6". The min parameter is not read here.
        /// </summary>
        private void SyncFPMinComboBox(ComboBox minCb, ComboBox maxCb, int min, int max)
        {
            try
            {
                string selectedMinItem = minCb.SelectedItem.ToString();
                int compareMinValue = int.Parse(selectedMinItem);

                string selectedMaxItem = maxCb.SelectedItem.ToString();
                int CompareMaxValue = int.Parse(selectedMaxItem);

                // Items cannot be edited while ItemsSource is set, so the original list is
                // detached before clearing and refilling.
                maxCb.ItemsSource = null;
                if (maxCb.HasItems == true)
                {
                    maxCb.Items.Clear();
                }
                else
                {
                    maxCb.Items.Refresh();
                }

                for (int i = compareMinValue; i <= max; i++)
                {
                    maxCb.Items.Add(i.ToString());
                }

                // After rebuilding, index 0 equals the chosen minimum, so selecting it pulls the
                // maximum up to match.
                if (compareMinValue > CompareMaxValue)
                    maxCb.SelectedIndex = 0;
                else
                    maxCb.Text = selectedMaxItem;

                maxCb.Items.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the min box's items from min up to the selected maximum; e.g. max "6" with min
        /// "8" yields items 1 to 6 with "1" selected.
        /// </summary>
        private void SyncFPMaxComboBox(ComboBox minCb, ComboBox maxCB, int min, int max)
        {
            try
            {
                string selectedMaxItem = maxCB.SelectedItem.ToString();
                int compareMaxValue = int.Parse(selectedMaxItem);

                string selectedmin = minCb.SelectedItem.ToString();
                int CompareMinValue = int.Parse(selectedmin);

                minCb.ItemsSource = null;
                if (minCb.HasItems == true)
                {
                    minCb.Items.Clear();
                }
                else
                {
                    minCb.Items.Refresh();
                }

                for (int i = min; i <= compareMaxValue; i++)
                {
                    minCb.Items.Add(i.ToString());
                }

                if (compareMaxValue < CompareMinValue)
                    minCb.SelectedIndex = 0;
                else
                    minCb.Text = selectedmin;


                minCb.Items.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Each of DropDownClosed, KeyDown and KeyUp runs the same sync, so both choosing and
        /// typing keep the pair consistent.
        /// </summary>
        private void fingerPrintMaxComboBox_DropDownClosed(object sender, EventArgs e)
        {
            SyncFPMaxComboBox(fingerPrintMinComboBox, fingerPrintMaxComboBox, 1, 10);
        }

        private void fingerPrintMaxComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            SyncFPMaxComboBox(fingerPrintMinComboBox, fingerPrintMaxComboBox, 1, 10);
        }

        private void fingerPrintMaxComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            SyncFPMaxComboBox(fingerPrintMinComboBox, fingerPrintMaxComboBox, 1, 10);
        }

        private void fingerPrintMinComboBox_DropDownClosed(object sender, EventArgs e)
        {
            SyncFPMinComboBox(fingerPrintMinComboBox, fingerPrintMaxComboBox, 1, 10);
        }

        private void fingerPrintMinComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            SyncFPMinComboBox(fingerPrintMinComboBox, fingerPrintMaxComboBox, 1, 10); 
        }

        private void fingerPrintMinComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            SyncFPMinComboBox(fingerPrintMinComboBox, fingerPrintMaxComboBox, 1, 10);
        }
        #endregion Fingerprint - ComboBox events(User can modify))

        #region PIN - ComboBox events(User can modify)
        /// <summary>
        /// Same scheme as SyncFPMinComboBox for PIN lengths: min "8" with max "6" yields max items
        /// 8 to 12 with "8" selected.
        /// </summary>
        private void SyncPINMinComboBox(ComboBox minCb, ComboBox maxCb, int min, int max)
        {
            try
            {
                string selectedMinItem = minCb.SelectedItem.ToString();
                int compareMinValue = int.Parse(selectedMinItem);

                string selectedMaxItem = maxCb.SelectedItem.ToString();
                int compareMaxValue = int.Parse(selectedMaxItem);

                maxCb.ItemsSource = null;
                if (maxCb.HasItems == true)
                {
                    maxCb.Items.Clear();
                }
                else
                {
                    maxCb.Items.Refresh();
                }

                for (int i = compareMinValue; i <= max; i++)
                {
                    maxCb.Items.Add(i.ToString());
                }

                if (compareMinValue > compareMaxValue)
                    maxCb.SelectedIndex = 0;
                else
                    maxCb.Text = selectedMaxItem;


                maxCb.Items.Refresh();
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the min box from min up to the selected maximum, also capped at 12; e.g. max
        /// "9" with min "5" yields 4 to 9 and keeps "5".
        /// </summary>
        private void SyncPINMaxComboBox(ComboBox minCb, ComboBox maxCB, int min, int max)
        {
            try
            {
                string selectedMaxItem = maxCB.SelectedItem.ToString();
                int compareMaxValue = int.Parse(selectedMaxItem);

                string selectedmin = minCb.SelectedItem.ToString();
                int compareMinValue = int.Parse(selectedmin);

                minCb.ItemsSource = null;
                if (minCb.HasItems == true)
                {
                    minCb.Items.Clear();
                }
                else
                {
                    minCb.Items.Refresh();
                }

                for (int i = min; ((i <= compareMaxValue) && (i <= 12)); i++)
                {
                    minCb.Items.Add(i.ToString());
                }

                // When the maximum drops below the current minimum, index 0 selects the lowest
                // allowed length, min.
                if (compareMaxValue < compareMinValue)
                    minCb.SelectedIndex = 0;
                else
                    minCb.Text = selectedmin;


                minCb.Items.Refresh();
            }
            catch { }

        }


        private void pinMinComboBox_DropDownClosed(object sender, EventArgs e)
        {
            SyncPINMinComboBox(pinMinComboBox, pinMaxComboBox, 4, 12);
        }

        private void pinMinComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            SyncPINMinComboBox(pinMinComboBox, pinMaxComboBox, 4, 12);
        }

        private void pinMinComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            SyncPINMinComboBox(pinMinComboBox, pinMaxComboBox, 4, 12); 
        }

        private void pinMaxComboBox_DropDownClosed(object sender, EventArgs e)
        {
            SyncPINMaxComboBox(pinMinComboBox, pinMaxComboBox, 4, 12);
        }

        private void pinMaxComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            SyncPINMaxComboBox(pinMinComboBox, pinMaxComboBox, 4, 12);
        }

        private void pinMaxComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            SyncPINMaxComboBox(pinMinComboBox, pinMaxComboBox, 4, 12);
        }
        #endregion PIN - ComboBox events(User can modify)


        /// <summary>
        /// Hidden keeps the controls' layout space, so the page does not shift when enrollment is
        /// toggled.
        /// </summary>
        private void fingerPrintCB_Checked(object sender, RoutedEventArgs e)
        {
            fingerPrintCB.Content = Properties.Resources.chkBox_Enabled;
            fingerPrintMinComboBox.Visibility = Visibility.Visible;
            fingerPrintMaxComboBox.Visibility = Visibility.Visible;
            fingerPrintMinTB.Visibility = Visibility.Visible;
            fingerPrintMaxTB.Visibility = Visibility.Visible;
        }

        private void fingerPrintCB_Unchecked(object sender, RoutedEventArgs e)
        {
            fingerPrintCB.Content = Properties.Resources.chkBox_Disabled;
            fingerPrintMinComboBox.Visibility = Visibility.Hidden;
            fingerPrintMaxComboBox.Visibility = Visibility.Hidden;
            fingerPrintMinTB.Visibility = Visibility.Hidden;
            fingerPrintMaxTB.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// AcceptrateStringInfo and BalanceStringInfo are plain computed getters with no change
        /// notification, so their text is copied into the labels each time the tooltip opens to
        /// reflect the current rate.
        /// </summary>
        private void image_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            acceptrateString.Content = AcceptrateStringInfo;
            balanceString.Content = BalanceStringInfo;
        }
        #endregion
    }
}
