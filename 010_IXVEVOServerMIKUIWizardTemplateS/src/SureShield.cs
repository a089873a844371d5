/*
 * Keeps a settings page's toggles and two path lists in step with string settings, where each
 * toggle's state is stored as "enable" or "disable". Each string property drives its checkbox when
 * set, and the checkbox's Checked/Unchecked handlers write the same text back into the shared
 * backing field, so either side can change a setting. Threat protection controls two dependent
 * toggles: turning it on or off checks or unchecks and enables or disables them. Paths typed into
 * two text boxes build an add list and a remove list. Each list is split on demand into path
 * exclusions (ending in a backslash) and process exclusions (all other entries).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using WPFUserControls.Helper;

namespace IXVEVO.Server.MIK.UIWizardTemplate.SureShield
{
    /// <summary>
    /// Interaction logic for SureShield.xaml
    /// </summary>
    public partial class SureShield
    {
        /// <summary>
        /// Each backing field holds the last setting text, normally "enable" or "disable", and is
        /// written both by its property setter and by its checkbox handlers; it starts empty until
        /// either one runs.
        /// </summary>
        private string _notification = string.Empty;
        private string _customerExperienceImprovement = string.Empty;
        private string _protection = string.Empty;
        private string _enhancedThreatProtection = string.Empty;
        /// <summary>
        /// field as File Reputation Cloud
        /// </summary>
        private string _fileReputatioCloud = string.Empty;
        private string _debugLogs = string.Empty;
        private string _automaticUpdates = string.Empty;
        /// <summary>
        /// Created in the constructor from resource strings and otherwise only read or replaced
        /// through AddProcessFolder.
        /// </summary>
        private FeatureGroupData _addProcessFolder;

        /// <summary>
        /// Caches for the exclusion getters below: entries are added on each read but never removed
        /// there, so the remove buttons replace these lists to drop stale entries.
        /// </summary>
        private List<string> _addPathExclusion = new List<string>();
        private List<string> _addProcessExclusion = new List<string>();
        private List<string> _removePathExclusion = new List<string>();
        private List<string> _removeProcessExclusion = new List<string>();
        /// <summary>
        /// property as Notification
        /// </summary>
        public string Notification
        {
            get
            {
                return _notification;
            }
            // Only the exact, case-sensitive texts "enable" and "disable" move the checkbox; any
            // other text is stored as is and leaves the box untouched. A null value is not
            // accepted, since Equals is called on it.
            set
            {
                if (value.Equals("enable"))
                {
                    chkNotification.IsChecked = true;
                }
                else if (value.Equals("disable"))
                {
                    chkNotification.IsChecked = false;
                }
                _notification = value; // the Checked/Unchecked handlers run only when the state changes
            }
        }
        /// <summary>
        /// property as Customer Experience Improvement
        /// </summary>
        public string CustomerExperienceImprovement
        {
            get
            {
                return _customerExperienceImprovement;
            }
            // Same pattern as Notification, but the chkAllowHP handlers only update the field and
            // leave the checkbox Content unchanged.
            set
            {
                if (value.Equals("enable"))
                {
                    chkAllowHP.IsChecked = true;
                }
                else if (value.Equals("disable"))
                {
                    chkAllowHP.IsChecked = false;
                }
                _customerExperienceImprovement = value; // the Checked/Unchecked handlers run only when the state changes
            }
        }

        /// <summary>
        /// Builds a new three-item list on every read, so the combo box in the constructor gets its
        /// own copy.
        /// </summary>
        public List<string> Languages
        {
            get
            {
                return new List<string>()
                {
                    "English",
                    "Spanish",
                    "French"
                };
            }
        }

        /// <summary>
        /// property as Protection
        /// </summary>
        public string Protection
        {
            get
            {
                return _protection;
            }
            // Checking the box here also runs chkThreatProtection_Checked, which checks and
            // enables both dependent boxes; on "disable" the explicit handler call disables them
            // even when the box was already unchecked.
            set
            {
                if (value.Equals("enable"))
                {
                    chkThreatProtection.IsChecked = true;
                }
                else if (value.Equals("disable"))
                {
                    chkThreatProtection.IsChecked = false;
                    chkThreatProtection_Unchecked(this, null); // an unchecked box raises no Unchecked event
                }
                _protection = value; // the Checked/Unchecked handlers run only when the state changes
            }
        }
        /// <summary>
        /// property as Enhanced Threat Protection
        /// </summary>
        public string EnhancedThreatProtection
        {
            get
            {
                return _enhancedThreatProtection;
            }

            // When Protection is set to "disable" after this setter has run, the cascade unchecks
            // the box again and overwrites this field with "disable".
            set
            {
                if (value.Equals("enable"))
                {
                    chkEnhancedThreatProtection.IsChecked = true;
                }
                else if (value.Equals("disable"))
                {
                    chkEnhancedThreatProtection.IsChecked = false;
                }
                _enhancedThreatProtection = value; // the Checked/Unchecked handlers run only when the state changes
            }
        }

        /// <summary>
        /// Propeerty as File Reputation Cloud
        /// </summary>
        public string FileReputatioCloud
        {
            get
            {
                return _fileReputatioCloud;
            }

            // Like EnhancedThreatProtection, this box is also driven by the Protection cascade, so
            // the order in which the two properties are set decides the final value.
            set
            {
                if (value.Equals("enable"))
                {
                    chkFileReputationCloud.IsChecked = true;
                }
                else if (value.Equals("disable"))
                {
                    chkFileReputationCloud.IsChecked = false;
                }
                _fileReputatioCloud = value; // the Checked/Unchecked handlers run only when the state changes
            }
        }

        public string DebugLogs
        {
            get
            {
                return _debugLogs;
            }
            // Same pattern as the other toggles; the constructor starts this box unchecked.
            set
            {
                if (value.Equals("enable"))
                {
                    chkDebugLogs.IsChecked = true;
                }
                else if (value.Equals("disable"))
                {
                    chkDebugLogs.IsChecked = false;
                }
                _debugLogs = value; // the Checked/Unchecked handlers run only when the state changes
            }
        }

        /// <summary>
        /// Property as Automatic Updates
        /// </summary>
        public string AutomaticUpdates
        {
            get
            {
                return _automaticUpdates;
            }

            set
            {
                if (value.Equals("enable"))
                {
                    chkAutomaticUpdates.IsChecked = true;
                }
                else if (value.Equals("disable"))
                {
                    chkAutomaticUpdates.IsChecked = false;
                }
                _automaticUpdates = value; // the Checked/Unchecked handlers run only when the state changes
            }
        }

        /// <summary>
        /// Plain pass-through to _addProcessFolder with no change notification.
        /// </summary>
        public FeatureGroupData AddProcessFolder
        {
            get { return _addProcessFolder; }
            set { _addProcessFolder = value; }
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public SureShield()
        {
            // Must run first: it creates the named controls that the rest of the constructor and
            // every handler use.
            InitializeComponent();
            // The second argument joins two resource strings with one space between them; the
            // third argument is an empty string.
            _addProcessFolder = new FeatureGroupData(Properties.Resources.Add_Process_Folder_Text, Properties.Resources.Setting_Text + " " + Properties.Resources.Edit_Exclusion_Info, "");
            cmbLanguage.ItemsSource = Languages;
            // Both checkboxes start unchecked, and the null checks guard the case where a named
            // control is absent after InitializeComponent.
            if (this.chkAllowHP != null)
            {
                this.chkAllowHP.IsChecked = false;
            }
            // Both lists must exist before DataContext is set and before any add, remove or
            // summary member reads them, since those members do not check for null.
            this.WhiteListFiles = new List<string>();
            this.RemoveWhiteListFiles = new List<string>();
            if (chkDebugLogs != null)
            {
                this.chkDebugLogs.IsChecked = false;
            }
            // Bindings in the markup resolve against this object's properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Check check event of notification
        /// </summary>
        private void chkNotification_Checked(object sender, RoutedEventArgs e)
        {
            // Besides the field, the checkbox text switches to the On or Off resource string, as
            // in the other toggles except chkAllowHP.
            chkNotification.Content = Properties.Resources.Content_On;
            _notification = "enable";
        }

        /// <summary>
        /// UnCheck check event of notification
        /// </summary>
        private void chkNotification_Unchecked(object sender, RoutedEventArgs e)
        {
            chkNotification.Content = Properties.Resources.Content_Off;
            _notification = "disable";
        }

        private void chkAllowHP_Checked(object sender, RoutedEventArgs e)
        {
            // The handlers set the field only; the setter writes the same value again right after
            // changing IsChecked.
            _customerExperienceImprovement = "enable";
        }

        private void chkAllowHP_Unchecked(object sender, RoutedEventArgs e)
        {
            _customerExperienceImprovement = "disable";
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the link's absolute URI to Process.Start; marking the event handled stops the
            // link from navigating inside the hosting frame as well.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Entries added through btnAdd_Click are non-blank, contain no invalid path characters and
        /// are not duplicates; btnRemove_Click removes them by list-box position.
        /// </summary>
        public List<string> WhiteListFiles { get; set; }

        public List<string> RemoveWhiteListFiles { get; set; }

        public string AddedWhiteListFilesSummary
        {
            get
            {
                // Joins the entries with "\n" and trims the trailing newline, e.g. ["C:\Data\",
                // "app.exe"] gives "C:\Data\\napp.exe"; an empty list gives "".
                String summary = String.Empty;
                foreach (string value in WhiteListFiles)
                {
                    summary += value;
                    summary += "\n";
                }
                return summary.ToString().TrimEnd('\n');
            }
        }

        public string RemoveWhiteListFilesSummary
        {
            get
            {
                // Same join as AddedWhiteListFilesSummary, over the remove list.
                String summary = String.Empty;
                foreach (string value in RemoveWhiteListFiles)
                {
                    summary += value;
                    summary += "\n";
                }
                return summary.ToString().TrimEnd('\n');
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            string path = string.Empty;
            // Empty text is rejected without touching the box; text made only of whitespace falls
            // through to the last branch, which also clears it.
            if (string.IsNullOrEmpty(tbAddWhitelistFiles.Text))
            {
                MessageBox.Show(Properties.Resources.Path_Error_Msg, Properties.Resources.Error_Text, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else if (!String.IsNullOrWhiteSpace(tbAddWhitelistFiles.Text))
            {
                path = tbAddWhitelistFiles.Text;

                // Rejects text holding any character from Path.GetInvalidPathChars, such as '|',
                // and leaves the text in place so it can be corrected.
                if (path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                {
                    MessageBox.Show(Properties.Resources.Path_Invalid_Char_Error_Msg, Properties.Resources.Error_Text, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Contains uses ordinal, case-sensitive comparison, so "C:\Data\" and "c:\data\"
                // are both kept as separate entries.
                if (!WhiteListFiles.Contains(path))
                {
                    WhiteListFiles.Add(path);
                    // A plain List<string> raises no change notification, so the list box must be
                    // refreshed to show the new entry.
                    lbWhiteFiles.Items.Refresh();
                    tbAddWhitelistFiles.Text = string.Empty;
                }
                else
                {
                    MessageBox.Show(Properties.Resources.Path_Exist_Error_Msg, Properties.Resources.Warning_Text, MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    tbAddWhitelistFiles.Text = string.Empty;
                }
            }
            else
            {
                // Reached only for whitespace-only text such as "   ".
                MessageBox.Show(Properties.Resources.Path_Error_Msg, Properties.Resources.Error_Text, MessageBoxButton.OK, MessageBoxImage.Error);
                tbAddWhitelistFiles.Text = string.Empty;
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {

            // The click starts on the remove button inside an item template; walking up the visual
            // tree finds the ListBoxItem that holds it, and a click outside any item stops here.
            DependencyObject depObj = (DependencyObject)e.OriginalSource;
            while ((depObj != null) && !(depObj is ListBoxItem))
                depObj = VisualTreeHelper.GetParent(depObj);

            if (depObj == null) return;
            // The container's position in lbWhiteFiles is used as the index into WhiteListFiles,
            // so both must list the same items in the same order.
            int itemIndex = this.lbWhiteFiles.ItemContainerGenerator.IndexFromContainer(depObj);
            WhiteListFiles.RemoveAt(itemIndex);
            // Dropping the cached exclusion lists makes the next read rebuild them from
            // WhiteListFiles; without this the removed path would stay in them.
            this.AddPathExclusion = new List<string>();
            this.AddProcessExclusion = new List<string>();
            lbWhiteFiles.Items.Refresh();
        }

        public List<string> AddPathExclusion
        {
            get
            {
                // Each read merges entries ending in a backslash into the cache without
                // duplicates, e.g. "C:\Data\" is added while "C:\Tools\app.exe" is not.
                foreach (string item in WhiteListFiles)
                {
                    // Looks at the last character only; an empty entry would make Substring throw,
                    // but btnAdd_Click never adds one.
                    if ("\\" == item.Substring(item.Length - 1))
                    {
                        if (!_addPathExclusion.Contains(item))
                        {
                            _addPathExclusion.Add(item);
                        }
                    }
                }
                return _addPathExclusion;
            }
            set { _addPathExclusion = value; }
        }
        public List<string> AddProcessExclusion
        {
            get
            {
                // Complement of AddPathExclusion: entries not ending in a backslash, such as
                // "C:\Tools\app.exe", count as process exclusions.
                foreach (string item in WhiteListFiles)
                {
                    if ("\\" != item.Substring(item.Length - 1))
                    {
                        if (!_addProcessExclusion.Contains(item))
                        {
                            _addProcessExclusion.Add(item);
                        }
                    }
                }
                return _addProcessExclusion;
            }
            set { _addProcessExclusion = value; }
        }
        public List<string> RemovePathExclusion
        {
            get
            {
                // Same split as AddPathExclusion, but over RemoveWhiteListFiles and into its own
                // cache.
                foreach (string item in RemoveWhiteListFiles)
                {
                    if ("\\" == item.Substring(item.Length - 1))
                    {
                        if (!_removePathExclusion.Contains(item))
                        {
                            _removePathExclusion.Add(item);
                        }
                    }
                }
                return _removePathExclusion;
            }
            set { _removePathExclusion = value; }
        }
        public List<string> RemoveProcessExclusion
        {
            get
            {
                // Same split as AddProcessExclusion, but over RemoveWhiteListFiles.
                foreach (string item in RemoveWhiteListFiles)
                {
                    if ("\\" != item.Substring(item.Length - 1))
                    {
                        if (!_removeProcessExclusion.Contains(item))
                        {
                            _removeProcessExclusion.Add(item);
                        }
                    }
                }
                return _removeProcessExclusion;
            }
            set { _removeProcessExclusion = value; }
        }

        /// <summary>
        /// Check check event  for threat protection
        /// </summary>
        private void chkThreatProtection_Checked(object sender, RoutedEventArgs e)
        {
            chkThreatProtection.Content = Properties.Resources.Content_On;
            _protection = "enable";
            // The null checks matter because this handler can run during InitializeComponent,
            // before the dependent checkboxes are assigned. Checking them raises their own Checked
            // handlers, which set their fields and On text.
            if (chkEnhancedThreatProtection != null)
            {
                chkEnhancedThreatProtection.IsChecked = true;
                chkEnhancedThreatProtection.IsEnabled = true;
            }
            if (chkFileReputationCloud != null)
            {
                chkFileReputationCloud.IsChecked = true;
                chkFileReputationCloud.IsEnabled = true;
            }
        }

        /// <summary>
        /// UnCheck check event for threat protection
        /// </summary>
        private void chkThreatProtection_Unchecked(object sender, RoutedEventArgs e)
        {
            chkThreatProtection.Content = Properties.Resources.Content_Off;
            _protection = "disable";
            // Unchecking and disabling the dependent boxes raises their Unchecked handlers, so all
            // three fields end as "disable" and the user cannot turn the dependents back on.
            if (chkEnhancedThreatProtection != null)
            {
                chkEnhancedThreatProtection.IsChecked = false;
                chkEnhancedThreatProtection.IsEnabled = false;
            }
            if (chkFileReputationCloud != null)
            {
                chkFileReputationCloud.IsChecked = false;
                chkFileReputationCloud.IsEnabled = false;
            }
        }

        /// <summary>
        /// Check check event for Enhanced threat protection
        /// </summary>
        private void chkEnhancedThreatProtection_Checked(object sender, RoutedEventArgs e)
        {
            chkEnhancedThreatProtection.Content = Properties.Resources.Content_On;
            // Also reached through the threat protection cascade, not just by a direct click.
            _enhancedThreatProtection = "enable";
        }

        /// <summary>
        /// UnCheck check event for Enhanced threat protection
        /// </summary>
        private void chkEnhancedThreatProtection_Unchecked(object sender, RoutedEventArgs e)
        {
            chkEnhancedThreatProtection.Content = Properties.Resources.Content_Off;
            _enhancedThreatProtection = "disable";
        }

        /// <summary>
        /// Check check event of File Reputation Cloud
        /// </summary>
        private void chkFileReputationCloud_Checked(object sender, RoutedEventArgs e)
        {
            chkFileReputationCloud.Content = Properties.Resources.Content_On;
            // Like the enhanced box, also driven by the threat protection handlers.
            _fileReputatioCloud = "enable";
        }

        /// <summary>
        /// UnCheck check event of File Reputation Cloud
        /// </summary>
        private void chkFileReputationCloud_Unchecked(object sender, RoutedEventArgs e)
        {
            chkFileReputationCloud.Content = Properties.Resources.Content_Off;
            _fileReputatioCloud = "disable";
        }

        /// <summary>
        /// Check check event of debug logs
        /// </summary>
        private void chkDebugLogs_Checked(object sender, RoutedEventArgs e)
        {
            chkDebugLogs.Content = Properties.Resources.Content_On;
            // The constructor's explicit IsChecked = false raises this box's Unchecked handler
            // only if it was checked beforehand.
            _debugLogs = "enable";
        }

        /// <summary>
        /// UnCheck check event of debug logs
        /// </summary>
        private void chkDebugLogs_Unchecked(object sender, RoutedEventArgs e)
        {
            chkDebugLogs.Content = Properties.Resources.Content_Off;
            _debugLogs = "disable";
        }

        /// <summary>
        /// Check check event of Automatic Updates
        /// </summary>
        private void chkAutomaticUpdates_Checked(object sender, RoutedEventArgs e)
        {
            chkAutomaticUpdates.Content = Properties.Resources.Content_On;
            // Also reached when the AutomaticUpdates setter changes the checkbox state.
            _automaticUpdates = "enable";
        }

        /// <summary>
        /// UnCheck check event of Automatic Updates
        /// </summary>
        private void chkAutomaticUpdates_Unchecked(object sender, RoutedEventArgs e)
        {
            chkAutomaticUpdates.Content = Properties.Resources.Content_Off;
            _automaticUpdates = "disable";
        }

        private void btnAddRemove_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors btnAdd_Click for the remove list, with the same empty, whitespace,
            // invalid-character and duplicate rules.
            string path = string.Empty;
            if (string.IsNullOrEmpty(tbRemoveWhitelistFiles.Text))
            {
                MessageBox.Show(Properties.Resources.Path_Error_Msg, Properties.Resources.Error_Text, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            else if (!String.IsNullOrWhiteSpace(tbRemoveWhitelistFiles.Text))
            {
                path = tbRemoveWhitelistFiles.Text;

                // On an invalid character the text stays so it can be corrected, as in
                // btnAdd_Click.
                if (path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                {
                    MessageBox.Show(Properties.Resources.Path_Invalid_Char_Error_Msg, Properties.Resources.Error_Text, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Duplicates are judged only within RemoveWhiteListFiles; a path may appear in
                // both the add and the remove list.
                if (!RemoveWhiteListFiles.Contains(path))
                {
                    RemoveWhiteListFiles.Add(path);
                    lbRemoveWhiteFiles.Items.Refresh();
                    tbRemoveWhitelistFiles.Text = string.Empty;
                }
                else
                {
                    MessageBox.Show(Properties.Resources.Path_Exist_Error_Msg, Properties.Resources.Warning_Text, MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    tbRemoveWhitelistFiles.Text = string.Empty;
                }
            }
            else
            {
                // Whitespace-only text such as "  " lands here and is cleared.
                MessageBox.Show(Properties.Resources.Path_Error_Msg, Properties.Resources.Error_Text, MessageBoxButton.OK, MessageBoxImage.Error);
                tbRemoveWhitelistFiles.Text = string.Empty;
            }
        }

        private void btnRemovelst2_Click(object sender, RoutedEventArgs e)
        {
            // Same visual-tree walk as btnRemove_Click, but for the items of lbRemoveWhiteFiles.
            DependencyObject depObj = (DependencyObject)e.OriginalSource;
            while ((depObj != null) && !(depObj is ListBoxItem))
                depObj = VisualTreeHelper.GetParent(depObj);

            if (depObj == null) return;
            int itemIndex = this.lbRemoveWhiteFiles.ItemContainerGenerator.IndexFromContainer(depObj);
            // Relies on lbRemoveWhiteFiles listing RemoveWhiteListFiles in the same order, as the
            // index is shared.
            RemoveWhiteListFiles.RemoveAt(itemIndex);
            // Resets both caches so the next read of RemovePathExclusion or RemoveProcessExclusion
            // no longer includes the removed entry.
            RemovePathExclusion = new List<string>();
            RemoveProcessExclusion = new List<string>();
            lbRemoveWhiteFiles.Items.Refresh();
        }
    }
}
