/*
 * Hosts a WPF list of BIOS alias settings that the user can search, group by category or show
 * flat, sort by column, select and edit. All handlers work on the collection passed to the
 * constructor. The list view's ItemsSource is an ObservableCollection built from it, and the
 * setting objects inside are shared, so a change to IsSelected or SelectedValue made through
 * either is seen by both. Selecting a setting or changing its value runs cascade rules that push
 * selections or values onto other settings by name, and a change to the cover removal sensor shows
 * or hides two dependent settings and rebuilds the list. Initialize runs on Loaded and must come
 * before the filters, grouping or counts, because these all act on the default collection view of
 * ItemsSource.
 */
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using IXVEVO.Server.MIK.BCU.UI.Entities;
using IXVEVO.Manageability.BiosAlias;
using System.Windows.Documents;
using System.Collections.Generic;
using WPFUserControls;
using System;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.BCU.UI.ViewModel;

namespace IXVEVO.Server.MIK.BCU.UI
{
    public partial class BCUAdvancedView : UserControl
    {
        #region Private members
        /// <summary>
        /// Header clicked last for sorting, paired with the arrow adorner drawn on it; both stay
        /// null until the first header click, and gvchSettingName_Click uses them to remove the old
        /// arrow and choose the next direction.
        /// </summary>
        private GridViewColumnHeader _listViewSortCol = null;
        private SortAdorner _listViewSortAdorner = null;
        /// <summary>
        /// Settings passed in; the cascade loops and the lookups by Name walk this collection
        /// rather than the list view's copy of it.
        /// </summary>
        private Entities.CollectionOf<BcuSetting> _aliasSettings = null;
        /// <summary>
        /// Setting whose button opened a popup most recently; OnPopupOrderedListUpdated writes the
        /// popup's result back into it, so it must still refer to that setting when the popup
        /// raises its event.
        /// </summary>
        private BcuSetting _tempAliasSetting = null;        
        private ILogger _logger;
        /// <summary>
        /// When true, Expander_Loaded opens the special group's expander as the rebuilt list loads;
        /// RefreshUI sets it and both view toggle handlers clear it.
        /// </summary>
        public bool ExpandSurePlatFormGroup { get; set; }
        /// <summary>
        /// Culture name read once when the control is built, e.g. "de-DE"; a later change to the
        /// thread's culture is not seen.
        /// </summary>
        private string _currentCulture = Thread.CurrentThread.CurrentCulture.Name;
        /// <summary>
        /// Language part of the culture, set in the constructor and used as the key into Labels and
        /// Descriptions when searching.
        /// </summary>
        private string _currentLanguage = string.Empty;

        #endregion Private members

        #region Public methods       
        public BCUAdvancedView(Entities.CollectionOf<BcuSetting> bcuSettings)
        {
            // A failure here is only logged and the constructor still returns the control.
            try
            {
                _aliasSettings = bcuSettings;
                _logger = LogService.GetInstance();
                // Keeps the text before the first hyphen: "en-US" gives "en", a name with no
                // hyphen such as "fr" is kept whole, and an empty culture name stays empty.
                _currentLanguage = _currentCulture.IndexOf('-') < 0 ? _currentCulture : _currentCulture.Substring(0, _currentCulture.IndexOf('-'));
                InitializeComponent();
                // Binding, filters and grouping wait for Loaded because they need the named child
                // controls from InitializeComponent.
                this.Loaded += BCUAdvancedView_Loaded;

            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in constructor.", ex);
            }
        }

        /// <summary>
        /// Returns false at the first selected String or IgnoreCaseString setting whose current
        /// value fails its DisplayMask pattern. Settings that are unselected, of another type or
        /// with a blank mask are not checked, so an empty collection gives true. Only Settings[0]
        /// of each alias is looked at.
        /// </summary>
        public bool ValidateSettings()
        {
            bool returnVal = true;
            foreach (AliasSetting setting in _aliasSettings)
            {
                if (setting.Settings[0].IsSelected)
                {
                        if (setting.Settings[0].Type == DatatypeEnumeration.String)
                        {
                            // The mask is used as an unanchored regex, so any matching part of the
                            // value passes unless the pattern itself has ^ and $; e.g. the mask
                            // "[0-9]+" accepts "abc1".
                            if (!string.IsNullOrWhiteSpace(setting.DisplayMask)
                                        && !(new Regex(setting.DisplayMask).IsMatch((setting.Settings[0].SelectedValue).ToString())))
                            {
                                return returnVal = false;
                            }
                        }
                        else if (setting.Settings[0].Type == DatatypeEnumeration.IgnoreCaseString)
                        {
                            // Same check as for plain strings; the Regex is built here without an
                            // ignore-case option.
                            if (!string.IsNullOrWhiteSpace(setting.DisplayMask) && !(new Regex(setting.DisplayMask).IsMatch((setting.Settings[0].SelectedValue).ToString())))
                            {
                                return returnVal = false;
                            }
                        }
                }
            }
            return returnVal;
        }
        #endregion Public methods

        #region EventHandlers        
        private void BCUAdvancedView_Loaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// The search text and the show-selected-only box exclude each other: typing disables the
        /// checkbox, and clearing the text enables it again.
        /// </summary>
        private void txtSearchTerm_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtSearchTerm.Text))
                {
                    chkShowSelectedSettingsOnly.IsEnabled = false;
                }
                else
                {
                    chkShowSelectedSettingsOnly.IsEnabled = true;
                }
                // Refresh re-runs whichever filter the view holds; FilterSearchText reads
                // txtSearchTerm.Text itself, so the new text needs no passing.
                ICollectionView cv = CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.Refresh();

            }

            catch (Exception ex)
            {
                _logger.Error("Exception caught while performing filter based search.", ex);
            }

        }

        /// <summary>
        /// The two view toggles act as a pair: checking one unchecks the other, and unchecking one
        /// checks the other again, so one of them stays checked.
        /// </summary>
        private void tbCategoryView_Checked(object sender, RoutedEventArgs e)
        {            
            ExpandSurePlatFormGroup = false;
            // Category view groups the view by Category and orders each group by
            // InCategoryOrdering.
            CreateGroup();
            tbListView.IsChecked = false;
        }

        /// <summary>
        /// Unchecking this button by hand turns on the list view, whose Checked handler then
        /// removes the grouping.
        /// </summary>
        private void tbCategoryView_UnChecked(object sender, RoutedEventArgs e)
        {
            tbListView.IsChecked = true;
        }

        private void tbListView_Checked(object sender, RoutedEventArgs e)
        {
            ExpandSurePlatFormGroup = false;
            // List view clears the grouping and all of the view's sort descriptions.
            RemoveGroup();
            tbCategoryView.IsChecked = false;
        }

        private void tbListView_UnChecked(object sender, RoutedEventArgs e)
        {
            tbCategoryView.IsChecked = true;
        }

        /// <summary>
        /// The selected-only filter replaces the search filter, and the search box stays disabled
        /// while it is on; unchecking puts the search filter back.
        /// </summary>
        private void chkShowSelectedSettingsOnly_Checked(object sender, RoutedEventArgs e)
        {
            txtSearchTerm.IsEnabled = false;
            AssignFilterForShowOnlySelectedSettings();
        }

        private void chkShowSelectedSettingsOnly_Unchecked(object sender, RoutedEventArgs e)
        {
            txtSearchTerm.IsEnabled = true;
            AssignFilterForSearchText();
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Walks ItemsSource, which still holds the items the filter hides, so hidden
                // settings are selected too. No cascades or cover-removal handling run here,
                // unlike in the single-setting handler.
                foreach (AliasSetting setting in lvSettings.ItemsSource)
                {
                    setting.Settings[0].IsSelected = true;
                }
                // The count covers only visible settings, so it can be lower than the number just
                // selected.
                UpdateCountOfSelectedSettings();

                // Assigning the filter again makes the view re-evaluate it, so items show or hide
                // according to their new selection state.
                if (chkShowSelectedSettingsOnly.IsChecked == true)
                {
                    AssignFilterForShowOnlySelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while selecting all settings.", ex);
            }
        }

        /// <summary>
        /// Clears every item in ItemsSource, hidden ones included, then updates the count and the
        /// selected-only filter in the same way as select-all.
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (AliasSetting setting in lvSettings.ItemsSource)
                {
                    setting.Settings[0].IsSelected = false;
                }
                UpdateCountOfSelectedSettings();

                if (chkShowSelectedSettingsOnly.IsChecked == true)
                {
                    AssignFilterForShowOnlySelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while unselecting all settings.", ex);
            }
        }

        /// <summary>
        /// The category checkbox carries its category name in Tag. Names are compared upper-cased,
        /// so "Security" and "SECURITY" pick out the same group. Unlike select-all, this handler
        /// does not assign the selected-only filter again.
        /// </summary>
        private void chkSelectAllSettingsUnderCategory_Checked(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the log message can name the category if the loop fails.
            string category = string.Empty;
            try
            {
                // Only a CheckBox sender is handled; any other sender changes nothing.
                CheckBox src = sender as CheckBox;
                if (src != null)
                {
                    category = src.Tag as string;
                    foreach (AliasSetting setting in lvSettings.ItemsSource)
                    {
                        if (setting.Category.ToUpper().Equals(category.ToUpper()))
                        {
                            setting.Settings[0].IsSelected = true;
                        }
                    }
                    UpdateCountOfSelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while selecting all settings under category <" + category + ">", ex);
            }
        }

        /// <summary>
        /// Clears the selection of every item whose Category equals the checkbox's Tag, ignoring
        /// case, then updates the count.
        /// </summary>
        private void chkSelectAllSettingsUnderCategory_Unchecked(object sender, RoutedEventArgs e)
        {
            string category = string.Empty;
            try
            {
                CheckBox src = sender as CheckBox;
                if (src != null)
                {
                    category = src.Tag as string;
                    foreach (AliasSetting setting in lvSettings.ItemsSource)
                    {
                        if (setting.Category.ToUpper().Equals(category.ToUpper()))
                        {
                            setting.Settings[0].IsSelected = false;
                        }
                    }
                    UpdateCountOfSelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while unselecting all settings under category <" + category + ">", ex);
            }
        }

        /// <summary>
        /// Selecting one setting also selects each setting named in its cascade list, found in the
        /// full collection by alias Name. The cover removal sensor then gets its extra handling.
        /// The count and the optional filter are updated last so that they include all these
        /// changes.
        /// </summary>
        private void chkSelectSetting_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox src = sender as CheckBox;
                // The checkbox sits in the row template, so its DataContext is the row's alias
                // setting.
                BcuSetting tempAliasSetting = src.DataContext as BcuSetting;
                SettingDefinition tempSettingDefinition = tempAliasSetting.Settings[0];
                // CascadeHelper supplies the names of the settings this one cascades to; an empty
                // list leaves every other setting untouched.
                List<string> cascadeSettingList = CascadeHelper.GetCascadeSettingList(tempSettingDefinition);
                if (cascadeSettingList.Count > 0)
                {
                    foreach (BcuSetting aliasItem in _aliasSettings)
                    {
                        if (cascadeSettingList.Contains(aliasItem.Name))
                        {
                            aliasItem.Settings[0].IsSelected = true;
                        }
                    }
                }

                //Custom handling for surePlatform specifically for Cover Removed Sensor              
                if (string.Equals(tempSettingDefinition.Name, "Cover Removal Sensor", StringComparison.OrdinalIgnoreCase))
                {
                    // The name is compared ignoring case; the custom handler reads IsSelected and
                    // the current value to decide whether the two dependent settings are shown.
                    SurePlatform_CustomHandling(tempSettingDefinition);
                }


                UpdateCountOfSelectedSettings();
                if (chkShowSelectedSettingsOnly.IsChecked == true)
                {
                    AssignFilterForShowOnlySelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while selecting a specific setting.", ex);
            }
        }

        /// <summary>
        /// Unselecting clears the selection of each cascade target as well; with an empty list the
        /// loop does nothing, so no count check is needed.
        /// </summary>
        private void chkSelectSetting_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox src = sender as CheckBox;
                BcuSetting tempAliasSetting = src.DataContext as BcuSetting;
                SettingDefinition tempSettingDefinition = tempAliasSetting.Settings[0];
                List<string> cascadeSettingList = CascadeHelper.GetCascadeSettingList(tempSettingDefinition); ;
                foreach (BcuSetting aliasItem in _aliasSettings)
                {
                    if (cascadeSettingList.Contains(aliasItem.Name))
                    {
                        aliasItem.Settings[0].IsSelected = false;
                    }
                }


                //Custom handling for surePlatform specifically for Cover Removed Sensor              
                if (string.Equals(tempSettingDefinition.Name, "Cover Removal Sensor", StringComparison.OrdinalIgnoreCase))
                {
                    // Same check as on selection; the handler reads IsSelected itself, so the
                    // branch it takes follows the value bound at this point.
                    SurePlatform_CustomHandling(tempSettingDefinition);
                }

                UpdateCountOfSelectedSettings();
                if (chkShowSelectedSettingsOnly.IsChecked == true)
                {
                    AssignFilterForShowOnlySelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while unselecting a specific setting.", ex);
            }
        }

        /// <summary>
        /// The header's Tag names the property to sort by. Clicking the same header flips the
        /// direction: a first click sorts ascending, a second descending, a third ascending again,
        /// and clicking any other header starts ascending.
        /// </summary>
        private void gvchSettingName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                string sortBy = column.Tag.ToString();
                if (_listViewSortCol != null)
                {
                    // The old arrow and sort are removed before the new ones are added, so only
                    // one column is sorted at a time.
                    AdornerLayer.GetAdornerLayer(_listViewSortCol).Remove(_listViewSortAdorner);
                    lvSettings.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                // The adorner is read only when the column matches, and a match means an earlier
                // click has already set it.
                if (_listViewSortCol == column && _listViewSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                _listViewSortCol = column;
                _listViewSortAdorner = new SortAdorner(_listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(_listViewSortCol).Add(_listViewSortAdorner);
                lvSettings.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while sorting the settings in ascending/descending order.", ex);
            }
        }


        /// <summary>
        /// Chooses the popup from the setting's Template: the preboot Wi-Fi priority template
        /// (compared ignoring case) opens the priority list with the full settings collection, and
        /// any other template opens the boot order popup. Both receive the current order from
        /// CreateOrderedList and report back through OrderedListUpdated.
        /// </summary>
        private void btnOrderedListValueTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kept in a field because the result comes back later through
                // OnPopupOrderedListUpdated, not from ShowDialog.
                this._tempAliasSetting = (sender as Button)?.DataContext as BcuSetting;
                
                PopupOrderedList popupOrderedList = null;
                if (_tempAliasSetting?.Template != null && _tempAliasSetting.Template.Equals(PrebootWifiProfileViewModel.AliasDisplayPriorityTemplate, StringComparison.OrdinalIgnoreCase))
                {
                    popupOrderedList = new PopupPrebootWifiPriorityList((CreateOrderedList(this._tempAliasSetting)),_aliasSettings);
                }

                else
                {
                    // CreateOrderedList returns null when it cannot read the setting, and that
                    // null is passed on to the popup.
                    popupOrderedList = new PopupBootOrder(CreateOrderedList(this._tempAliasSetting));
                }
                
                // The handler is attached to a new popup on each click, so it only hears from the
                // dialog opened here.
                popupOrderedList.OrderedListUpdated += OnPopupOrderedListUpdated;
                popupOrderedList.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while popping the modal dialog for selecting ordered list setting.", ex);
            }
        }

        /// <summary>
        /// Opens the profile editor on the setting behind the button; the popup receives the
        /// setting object itself, and no result is read back here.
        /// </summary>
        private void btnPrebootWifiProfileValueTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._tempAliasSetting = (sender as Button)?.DataContext as BcuSetting;
                PopupWifiProfile popupWifiProfile = new PopupWifiProfile(this._tempAliasSetting);
                popupWifiProfile.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while popping the modal dialog for selecting the Preboot Wi-Fi Profile text.", ex);
            }
        }

        /// <summary>
        /// Clearing needs no dialog: a view model built around the clicked setting does it
        /// directly.
        /// </summary>
        private void btnPrebootWifiProfileValueClearTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this._tempAliasSetting = (sender as Button)?.DataContext as BcuSetting;
                PrebootWifiProfileViewModel prebootWifiViewModel = new PrebootWifiProfileViewModel(this._tempAliasSetting);
                prebootWifiViewModel.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while popping the modal dialog for clearing the Preboot Wi-Fi Profile.", ex);
            }
        }


        /// <summary>
        /// Stores the popup's order as one string joined by comma and space, e.g. ["USB", "HDD"]
        /// becomes "USB, HDD", which CreateOrderedList splits back on the next open.
        /// </summary>
        private void OnPopupOrderedListUpdated(List<string> orderedList)
        {
            try
            {
                this._tempAliasSetting.Settings[0].SelectedValue = CreateCsvOrderedList(orderedList);
                
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for OrderedListUpdated event.", ex);
            }
        }

        /// <summary>
        /// Colours the box for the text as it will be after this keystroke, since Text does not yet
        /// hold e.Text; the typed characters are appended at the end. Input is never blocked, only
        /// coloured.
        /// </summary>
        private void txtBoxDataTemplate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                TextBox source = sender as TextBox;
                if (source != null)
                {
                    ValidateUserTextInput(source, source.Text + e.Text);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewTextInput event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// Checks the final text again when the box loses focus, covering edits the preview
        /// handlers did not check.
        /// </summary>
        private void txtBoxDataTemplate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox source = sender as TextBox;
                if (source != null)
                {
                    ValidateUserTextInput(source, source.Text);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for LostFocus event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// Deletions raise no text input, so Backspace and Delete are checked on key release, when
        /// Text already shows the removal.
        /// </summary>
        private void txtBoxDataTemplate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                TextBox source = sender as TextBox;
                if (source != null)
                {
                    if (e.Key == Key.Back || e.Key == Key.Delete)
                    {
                        ValidateUserTextInput(source, source.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewKeyUp event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// On every change to a text setting, applies the cascade rules of its first value. A rule
        /// with no regex sets the target setting to a fixed value; a rule with a regex extracts the
        /// target's value from the typed text.
        /// </summary>
        private void txtBoxDataTemplate_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox source = sender as TextBox;
                if (source == null)
                {
                    return;
                }

                // In this template the DataContext is the alias, not the definition.
                SettingDefinition settingDefinition = (source.DataContext as AliasSetting).Settings[0];

                // For text settings the cascade rules come from the first entry in Values,
                // whatever the typed text is.
                SettingValue settingValue = settingDefinition.Values[0];
                if (settingValue == null)
                {
                    return;
                }

                if (settingValue.Cascade == null)
                {
                    return;
                }

                // Each rule is a triple of target setting name, value name and regex, and whether
                // the regex is null picks the kind of cascade.
                foreach (Tuple<string, string, string> cascadeItem in settingValue.Cascade)
                {
                    string settingName = cascadeItem.Item1;
                    string valueName = cascadeItem.Item2;
                    string regEx = cascadeItem.Item3;
                    if (regEx == null)
                    {
                        CascadeByValue(settingName, valueName);
                    }
                    else // cascade by extraction as regEx is NOT NULL
                    {
                        CascadeByExtraction(settingName, source.Text, regEx);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for TextChanged event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// The password handlers mirror the text box handlers, reading Password instead of Text;
        /// they only colour the box and store nothing.
        /// </summary>
        private void passwordValueTemplate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                PasswordBox source = sender as PasswordBox;
                if (source != null)
                {
                    ValidateUserPasswordInput(source, source.Password + e.Text);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewTextInput event on passwordValueTemplate.", ex);
            }
        }

        private void passwordValueTemplate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                PasswordBox source = sender as PasswordBox;
                if (source != null)
                {
                    ValidateUserPasswordInput(source, source.Password);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for LostFocus event on passwordValueTemplate.", ex);
            }
        }

        /// <summary>
        /// Backspace and Delete raise no text input, so the remaining password is checked again
        /// after the key is released.
        /// </summary>
        private void passwordValueTemplate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                PasswordBox source = sender as PasswordBox;
                if (source != null)
                {
                    if (e.Key == Key.Back || e.Key == Key.Delete)
                    {
                        ValidateUserPasswordInput(source, source.Password);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewKeyUp event on passwordValueTemplate.", ex);
            }
        }

        /// <summary>
        /// Serves combo boxes whose DataContext is a SettingDefinition. The cover removal sensor's
        /// handling runs first, even when nothing is selected. Then the new item's cascade rules
        /// are applied, with the item's Label as the text for regex extraction.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox source = sender as ComboBox;
                if (source == null)
                {
                    return;
                }

                // SelectedItem is null while the box has no selection, and the handler then ends
                // after the custom handling.
                SettingValue changedItem = source.SelectedItem as SettingValue;
                var context = source.DataContext;
                

                //Custom handling for surePlatform specifically for Cover Removed Sensor
                if (context is SettingDefinition && string.Equals((context as SettingDefinition).Name, "Cover Removal Sensor", StringComparison.OrdinalIgnoreCase))
                {
                    SurePlatform_CustomHandling(context as SettingDefinition);
                }

                if (changedItem == null)
                {
                    return;
                }

                if (changedItem.Cascade == null)
                {
                    return;
                }

                foreach (Tuple<string, string, string> cascadeItem in changedItem.Cascade)
                {
                    string settingName = cascadeItem.Item1;
                    string valueName = cascadeItem.Item2;
                    string regEx = cascadeItem.Item3;
                    if (regEx == null)
                    {
                        CascadeByValue(settingName, valueName);
                    }
                    else // cascade by extraction as regEx is NOT NULL
                    {
                        // Extraction works on the chosen item's display Label, not on its Name.
                        CascadeByExtraction(settingName, changedItem.Label, regEx);
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for SelectionChanged event on ComboBox.", ex);
            }
        }

        /// <summary>
        /// Event Handler for SurePlatform custom logic based on Configuration field 
        /// If Cover Removed Sensor - Cover Removed Sensor Mode is set to Cover_Removed_Sensor_enabled emable and set visibility  "_PowerOffUpOnCoverRemoval" and "_ClearTPMOnBootAfterCoverRemoval" settings 
        /// </summary>
        /// <param name="changedItem"></param>
        private void SurePlatform_CustomHandling(SettingDefinition changedItem) {
            // The dependent settings are shown only while the sensor setting is selected and its
            // value is anything other than the exact text "Disable". The list is rebuilt only when
            // a visibility really changed, so repeated calls in the same state do nothing further.
            if (changedItem.IsSelected && (changedItem.SelectedValue).ToString() != "Disable")
            {
                if (EnableDisableSurePlatformSettings(true)){
                    RefreshUI();
                }
            }
            else
            {
                if (EnableDisableSurePlatformSettings(false))
                {
                    RefreshUI();
                }
            }
        }

        /// <summary>
        /// Rebuilds the list after a visibility change. A new ObservableCollection gets a new
        /// default view, so the filter and grouping must be applied to it again. The expand flag is
        /// set first so the special group's expander opens as the new groups load.
        /// </summary>
        private void RefreshUI()
        {
            ExpandSurePlatFormGroup = true;
            // The scroll viewer is found once; after the rebuild it is asked to scroll to its
            // current vertical offset.
            ScrollViewer temp = FindScrollViewer(lvSettings);
            lvSettings.DataContext = _aliasSettings;
            lvSettings.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<BcuSetting>(_aliasSettings);
            AssignFilterForShowOnlyVisibleSettings();
            // The search filter replaces the visible-only filter set just before it; it checks
            // SettingVisible itself, so hidden settings stay hidden.
            AssignFilterForSearchText();
            if (tbListView.IsChecked == false)
            {
                // Grouping is applied again only in category view, since the new view starts
                // ungrouped.
                CreateGroup();
            }

            if (temp != null) temp.ScrollToVerticalOffset(temp.VerticalOffset); //To retain the current posotion of scroll after refreshing the UI

            // With selected-only on, that filter replaces the search filter, and the count is
            // refreshed to include the settings whose visibility just changed.
            if (chkShowSelectedSettingsOnly.IsChecked == true)
            {
                AssignFilterForShowOnlySelectedSettings();
                UpdateCountOfSelectedSettings();
            }
        }

        /// <summary>
        /// Function to Get the Scrollviner of the listViewer
        /// </summary>
        /// <param name="d"> DependencyObject </param>
        /// <returns>Scrollviewer of the listview</returns>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            // Depth-first search of the visual tree that returns the first ScrollViewer found, d
            // itself included, or null when there is none, e.g. before the list view's template is
            // applied.
            if (d is ScrollViewer)
            {
                return d as ScrollViewer;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                ScrollViewer sw = FindScrollViewer(VisualTreeHelper.GetChild(d, i));
                if (sw != null)
                {
                    return sw;
                }
            }
            return null;
        }

        /// <summary>
        /// Function to enable the SurePlatform Cover Removed settings visibility
        /// </summary>
        /// <param name="visible"></param>
        /// <returns> boolean bit indicating whether Visibility of setting were toggled or not</returns>
        private bool EnableDisableSurePlatformSettings(bool visible)
        {
            // Looks up the two dependent settings by exact alias Name; either may be absent and is
            // then skipped. Returns true only if at least one SettingVisible value changed: e.g.
            // both already visible with visible=true gives false.
            bool retVal = false;
            BcuSetting powerUpOnCoverRemovalSetting = _aliasSettings.Where(a => a.Name == "_PowerOffUpOnCoverRemoval").FirstOrDefault();
            BcuSetting clearTPMOnBootAfterCoverRemovalSetting = _aliasSettings.Where(a => a.Name == "_ClearTPMOnBootAfterCoverRemoval").FirstOrDefault();
          
            // Hiding also unselects both settings so they are not counted while invisible, even
            // when they were hidden already; showing keeps their selection as it was.
            if (!visible)
            {
                if (powerUpOnCoverRemovalSetting != null)
                {
                    powerUpOnCoverRemovalSetting.Settings[0].IsSelected = false;
                }
                if (clearTPMOnBootAfterCoverRemovalSetting != null)
                {
                    clearTPMOnBootAfterCoverRemovalSetting.Settings[0].IsSelected = false;
                }
            }

            if (powerUpOnCoverRemovalSetting != null && powerUpOnCoverRemovalSetting.SettingVisible != visible)
            {
                retVal = true;
                powerUpOnCoverRemovalSetting.SettingVisible = visible;
            }
            if (clearTPMOnBootAfterCoverRemovalSetting != null && clearTPMOnBootAfterCoverRemovalSetting.SettingVisible != visible)
            {
                retVal = true;
                clearTPMOnBootAfterCoverRemovalSetting.SettingVisible = visible;
            }
            return retVal;            
        }
       
        /// <summary>
        /// Opens a modal table of the cascade rules of the clicked setting's first definition,
        /// titled with the setting's display label from CascadeHelper.
        /// </summary>
        private void CascadeImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                CascadeTableViewer cascadeWindow = new CascadeTableViewer();
                var source = sender as Image;
                AliasSetting aliasSetting = source.DataContext as AliasSetting;
                cascadeWindow.CascadeSetting = aliasSetting.Settings[0];
                cascadeWindow.Title = "Cascade information" + " for \"" + CascadeHelper.GetSettingLabelString(aliasSetting.Name) + "\"";
                cascadeWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for MouseDown event on CascadeImage.", ex);
            }
        }
        #endregion Eventhandlers

        #region Private methods
        /// <summary>
        /// Order matters: the default preboot priority is filled in before the list copies the
        /// collection, ItemsSource is set before any view call because the filters and grouping act
        /// on its default view, and the count comes last.
        /// </summary>
        private void Initialize()
        {
            try
            {
                SetDefaultPrebootPrioritySettings();
                lvSettings.DataContext = _aliasSettings;
                lvSettings.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<BcuSetting>(_aliasSettings);
                tbCategoryView.IsChecked = true;
                tbListView.IsChecked = false;
                // The search filter assigned next replaces this one; both hide settings whose
                // SettingVisible is false.
                AssignFilterForShowOnlyVisibleSettings();
                AssignFilterForSearchText();
                CreateGroup();
                UpdateCountOfSelectedSettings();
                _logger.Info("Initialization of BIOS Configuration plugin completed...");
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught during initialization of BIOS Configuration plugin.", ex);
            }
        }


        /// <summary>
        /// Shows the count in brackets, e.g. "(12)".
        /// </summary>
        private void UpdateCountOfSelectedSettings()
        {
            txtBlkNumberOfSelectedSettings.Text = "(" + CountNumberOfSelectedSettings().ToString() + ")";
        }

        /// <summary>
        /// When the preboot Wi-Fi priority setting exists and its selected value is empty, it
        /// receives all its value names in their defined order, joined as "a, b, c"; a value that
        /// is already set is left alone.
        /// </summary>
        private void SetDefaultPrebootPrioritySettings()
        {
            BcuSetting prebootWifiDefaultPrioritySetting = (_aliasSettings.FirstOrDefault(a => a.Name == "_PrebootWifiAutoConnPriority"));
            if (prebootWifiDefaultPrioritySetting?.Settings[0] != null && string.IsNullOrEmpty((prebootWifiDefaultPrioritySetting.Settings[0].SelectedValue).ToString()))
            {
                List<string> prebootWifiDefaultOrderedItems = prebootWifiDefaultPrioritySetting.Settings[0].Values.Select(value => value.Name).ToList();
                prebootWifiDefaultPrioritySetting.Settings[0].SelectedValue = CreateCsvOrderedList(prebootWifiDefaultOrderedItems);
            }
        }
        /// <summary>
        /// Runs as each expander in the grouped list loads. An expander opens only when its Tag
        /// equals the special group name, ignoring case, and the expand flag is set; otherwise its
        /// state is left as it is.
        /// </summary>
        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            var expandControl = e.Source as Expander;
            if (expandControl == null) {
                return;
            }
            
            if (string.Equals(expandControl.Tag.ToString(), "SurePlatform", StringComparison.OrdinalIgnoreCase)
                && ExpandSurePlatFormGroup)
            {
                expandControl.IsExpanded = true;
            }
        }

        /// <summary>
        /// Groups the default view by Category and orders items inside each group by
        /// InCategoryOrdering.
        /// </summary>
        private void CreateGroup()
        {
            try
            {
                CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.GroupDescriptions.Clear();
                PropertyGroupDescription pgd = new PropertyGroupDescription("Category");
                cv.GroupDescriptions.Add(pgd);
                // The sort is added without clearing the existing sort descriptions, so any
                // earlier ones keep priority over it.
                cv.SortDescriptions.Add(new SortDescription("InCategoryOrdering", ListSortDirection.Ascending));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while creating group.", ex);
            }
        }

        /// <summary>
        /// Clears both the grouping and all sorting of the default view.
        /// </summary>
        private void RemoveGroup()
        {
            try
            {
                CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.GroupDescriptions.Clear();
                cv.SortDescriptions.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while removing group.", ex);
            }
        }


        /// <summary>
        /// Replaces any sort on the view with SettingName ascending.
        /// </summary>
        private void SortSettingsAlphabeticallyAscending()
        {
            try
            {
                CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.SortDescriptions.Clear();
                cv.SortDescriptions.Add(new SortDescription("SettingName", ListSortDirection.Ascending));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while sorting settings in alphabetical ascending order of Setting Name.", ex);
            }
        }
        /// <summary>
        /// Replaces any sort on the view with SettingName descending.
        /// </summary>
        private void SortSettingsAlphabeticallyDescending()
        {
            try
            {
                CollectionView cv = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.SortDescriptions.Clear();
                cv.SortDescriptions.Add(new SortDescription("SettingName", ListSortDirection.Descending));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while sorting settings in alphabetical descending order of Setting Name.", ex);
            }
        }

        /// <summary>
        /// The view holds a single Filter, so this replaces the search or visible-only filter; the
        /// selected filter still hides invisible settings.
        /// </summary>
        private void AssignFilterForShowOnlySelectedSettings()
        {
            try
            {
                ICollectionView cv = CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.Filter = FilterShowSelected;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while assigning filter for showing only selected settings.", ex);
            }
        }

        private void AssignFilterForShowOnlyVisibleSettings()
        {
            try
            {
                ICollectionView cv = CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.Filter = FilterShowVisible;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while assigning filter for showing only selected settings.", ex);
            }
        }

        /// <summary>
        /// Hidden settings are rejected first. After that, with the checkbox checked an item passes
        /// only if its first definition is selected, and unchecked every visible item passes. If an
        /// exception occurs before retVal is set, it is logged and the item is shown, because
        /// retVal starts true.
        /// </summary>
        private bool FilterShowSelected(object item)
        {
            bool retVal = true;
            try
            {
                retVal = (item as BcuSetting).SettingVisible;
                if (!retVal)
                {
                    return retVal;
                }
                if (chkShowSelectedSettingsOnly.IsChecked == true)
                {
                    retVal = (item as AliasSetting).Settings[0].IsSelected;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while filtering only selected settings.", ex);
            }
            return retVal;
        }

        /// <summary>
        /// Only SettingVisible decides; if reading it fails, the item is shown.
        /// </summary>
        private bool FilterShowVisible(object item)
        {
            bool retVal = true;
            try
            {
                retVal = (item as BcuSetting).SettingVisible;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while filtering only visible settings.", ex);
            }
            return retVal;
        }

        private void AssignFilterForSearchText()
        {
            try
            {
                ICollectionView cv = CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                cv.Filter = FilterSearchText;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while assigning filter for showing settings containing search text.", ex);
            }
        }

        /// <summary>
        /// Visible items pass while the search box is empty. Otherwise the match is a
        /// case-insensitive substring of the label or description in the UI language, falling back
        /// to English, and an item with neither language passes. E.g. typing "boot" matches the
        /// label "Network Boot".
        /// </summary>
        private bool FilterSearchText(object item)
        {
            bool retVal = true;
            try
            {
                retVal = (item as BcuSetting).SettingVisible;
                if (!retVal)
                {
                    return retVal;
                }

                if (!String.IsNullOrEmpty(txtSearchTerm.Text))
                {
                    BcuSetting o = (item as BcuSetting);
                    // A language is used only if both Labels and Descriptions have its key; a
                    // setting with just a label in the UI language falls through to English.
                    if (o != null && o.Labels.ContainsKey(_currentLanguage) && o.Descriptions.ContainsKey(_currentLanguage))
                    {
                        retVal = o.Labels[_currentLanguage].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0
                                            || (o.Descriptions[_currentLanguage].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                    else if (o != null && o.Labels.ContainsKey("en") && o.Descriptions.ContainsKey("en"))
                    {
                        retVal = o.Labels["en"].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0
                                            || (o.Descriptions["en"].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while filtering settings containing search text.", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Counts items in ItemsSource that are both visible and selected, whatever the active
        /// filter hides; gives 0 when the settings collection is null, and on failure returns the
        /// count reached so far.
        /// </summary>
        private int CountNumberOfSelectedSettings()
        {
            int retVal = 0;
            try
            {
                if (_aliasSettings != null)
                {
                    foreach (BcuSetting el in lvSettings.ItemsSource)
                    {
                        if (el.SettingVisible)
                        {
                            if (el.Settings[0].IsSelected)
                            {
                                retVal++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while counting number of selected settings.", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Splits the current value on commas, trims each part and drops empty parts, e.g. "USB, ,
        /// HDD" gives ["USB", "HDD"]. A blank value falls back to all value names in definition
        /// order; with no values either, or on failure, the result is null.
        /// </summary>
        private List<string> CreateOrderedList(BcuSetting aliasSetting)
        {
            List<string> orderedItems = null;
            try
            {
                if (!string.IsNullOrWhiteSpace((aliasSetting.Settings[0].SelectedValue).ToString()))
                {
                    orderedItems = ((aliasSetting.Settings[0].SelectedValue).ToString()).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                }
                else if (aliasSetting.Settings[0].Values != null && aliasSetting.Settings[0].Values.Count > 0)
                {
                    orderedItems = aliasSetting.Settings[0].Values.Select(s => s.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while creating ordered items list", ex);
            }
            return orderedItems;
        }

        /// <summary>
        /// Reverse of the split in CreateOrderedList; an empty list gives an empty string.
        /// </summary>
        private string CreateCsvOrderedList(List<string> items)
        {
            return string.Join(", ", items);
        }

        /// <summary>
        /// The box's Tag holds the pattern. White means empty, light green means the pattern
        /// matches somewhere in the text, and light salmon means no match. As in ValidateSettings,
        /// an unanchored pattern accepts partial matches. A null Tag or an invalid pattern throws
        /// before any colour is set and is logged.
        /// </summary>
        private void ValidateUserTextInput(TextBox textBox, string text)
        {
            try
            {
                Regex regEx = new Regex(textBox.Tag.ToString());
                if (string.IsNullOrEmpty(text))
                {
                    textBox.Background = Brushes.White;
                }
                else if (regEx.IsMatch(text))
                {
                    textBox.Background = Brushes.LightGreen;
                }
                else if (!regEx.IsMatch(text))
                {
                    textBox.Background = Brushes.LightSalmon;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while validating user input with regular expressions.", ex);
            }
        }

        /// <summary>
        /// Same colour rules as ValidateUserTextInput, applied to a PasswordBox.
        /// </summary>
        private void ValidateUserPasswordInput(PasswordBox passwordBox, string text)
        {
            try
            {
                Regex regEx = new Regex(passwordBox.Tag.ToString());
                if (string.IsNullOrEmpty(text))
                {
                    passwordBox.Background = Brushes.White;
                }
                else if (regEx.IsMatch(text))
                {
                    passwordBox.Background = Brushes.LightGreen;
                }
                else if (!regEx.IsMatch(text))
                {
                    passwordBox.Background = Brushes.LightSalmon;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while validating user input password with regular expressions.", ex);
            }
        }

        /// <summary>
        /// Cascades by value. Given the setting's name and the specified value's name, find the setting in the list of settings
        /// and set the specified value as its selected value.
        /// </summary>
        /// <param name="settingName">Name of the setting to be cascaded</param>
        /// <param name="valueName">Name of the value to which the setting should be cascaded</param>
        private void CascadeByValue(string settingName, string valueName)
        {
            try
            {
                // Stops at the first setting with exactly this Name, and nothing changes if none
                // matches.
                foreach (var setting in _aliasSettings)
                {
                    if (setting.Name == settingName)
                    {
                        string selectedValueLabel = CascadeHelper.GetValueLabelString(setting.Settings[0], valueName);
                        // SelectedValue receives the label text that CascadeHelper finds for the
                        // value name, not the raw value name.
                        setting.Settings[0].SelectedValue = selectedValueLabel;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while doing cascade by value.", ex);
            }
        }

        /// <summary>
        /// Cascades by extraction. Given the setting's name and the specified completeValue,
        /// compute the value to be cascaded. This is done by using the specified regEx.
        /// </summary>
        /// <param name="settingName">Name of the setting to be cascading. In our case, 'Network Boot'.</param>
        /// <param name="completeValue">A concatenated value from which we compute the actual cascaded value.</param>
        /// <param name="regEx">The regular expression used to compute/extract the cascaded value.</param>
        private void CascadeByExtraction(string settingName, string completeValue, string regEx)
        {
            try
            {
                // Only the first setting with exactly this Name is updated, with whatever
                // CascadeHelper extracts from the full text by the regex.
                foreach (var setting in _aliasSettings)
                {
                    if (setting.Name == settingName)
                    {
                        string cascadedValue = CascadeHelper.ComputeValueFromRegex(completeValue, regEx);
                        setting.Settings[0].SelectedValue = cascadedValue;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while doing cascade by extraction.", ex);
            }
        }

        /// <summary>
        /// Finds the SettingValue that owns the current selection by comparing each entry in every
        /// value's Values with SelectedValue read as a string; the first match wins, and null is
        /// returned when none matches.
        /// </summary>
        private SettingValue GetSelectedValue(SettingDefinition settingDefinition)
        {
            foreach (SettingValue settingValue in settingDefinition.Values)
            {
                foreach (var value in settingValue.Values)
                {
                    if (value == settingDefinition.SelectedValue as string)
                    {
                        return settingValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A checkbox setting runs the cascade rules of the value that matches its current
        /// selection, and regex rules extract from that value's Label. If the selection matches no
        /// value, or that value has no rules, nothing else changes.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox source = sender as CheckBox;
                if (source == null)
                {
                    return;
                }

                BcuSetting setting = source.DataContext as BcuSetting;
                SettingDefinition settingDefinition = setting.Settings[0];
                SettingValue settingValue = GetSelectedValue(settingDefinition);
                if (settingValue == null)
                {
                    return;
                }

                if (settingValue.Cascade == null)
                {
                    return;
                }

                foreach (Tuple<string, string, string> cascadeItem in settingValue.Cascade)
                {
                    string settingName = cascadeItem.Item1;
                    string valueName = cascadeItem.Item2;
                    string regEx = cascadeItem.Item3;
                    if (regEx == null)
                    {
                        CascadeByValue(settingName, valueName);
                    }
                    else // cascade by extraction as regEx is NOT NULL
                    {
                        CascadeByExtraction(settingName, settingValue.Label, regEx);
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for SelectionChanged event on ComboBox.", ex);
            }

        }

        #endregion Private methods         
    }
}
