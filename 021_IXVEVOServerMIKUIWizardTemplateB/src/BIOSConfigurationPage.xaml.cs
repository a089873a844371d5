/*
 * Hosts the BIOS settings page of the wizard. It builds a BCU setting list from an alias file in
 * the application base directory, or from the embedded alias file when that load returns null. The
 * settings are then filtered, given defaults and sorted before the list is handed to a
 * BCUAdvancedView. LoadUIFromPluginDictionary copies stored BCUData values onto the matching
 * settings. GeneratePluginDictionaryFromUI turns the selected, visible settings back into BCUData
 * keyed by setting name. GetSummaryPageData renders those same settings as labelled rows. Every
 * method works on the first element of each setting's Settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using IXVEVO.Server.MIK.BCU.UI;
using IXVEVO.Server.MIK.BCU.UI.ViewModel;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Manageability.BiosAlias;
using Mapster;
using BcuSettingEntity = IXVEVO.Server.MIK.BCU.UI.Entities.BcuSetting;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.BCU.UI.Entities;
using IXVEVO.Server.MIK.BCU.UI.PrebootWifi;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BCU
{
    /// <summary>
    /// Interaction logic for BIOSConfigurationPage.xaml
    /// </summary>
    public partial class BIOSConfigurationPage : UserControl
    {
        private BCUAdvancedView _bcuAdvancedView;
        /// <summary>
        /// The single setting list shared by every method here and passed to the advanced view.
        /// </summary>
        private IXVEVO.Server.MIK.BCU.UI.Entities.CollectionOf<BcuSettingEntity> _aliasSettings;
        /// <summary>
        /// Holds whichever dictionary was last loaded or generated. GeneratePluginDictionaryFromUI
        /// replaces it with a new one.
        /// </summary>
        private Dictionary<string, object> _pluginPropertiesDictionary;
        private const string ALIAS_FILE_NAME = "aliases.xml";
        /// <summary>
        /// Culture is captured once per page, for example "de-DE"; InitializeFormElements derives
        /// _currentLanguage from it ("de").
        /// </summary>
        private string _currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
        private string _currentLanguage = string.Empty;
        /// <summary>
        /// Static, so only the first page instance to initialize fills it, and later pages read
        /// that instance's categories.
        /// </summary>
        private static List<IXVEVO.Manageability.BiosAlias.CategorySetting> _lstCategories = null;
        private ILogger _logger;

        /// <summary>
        /// Constructor
        /// </summary>
        public BIOSConfigurationPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because InitializeFormElements adds the view into
            // grdHostBIOSConfigurationAdvancedView, which the XAML creates.
            InitializeFormElements();
        }

        /// <summary>
        /// Generate PluginDictionary object from UI
        /// </summary>
        /// <returns></returns>
        internal Dictionary<string, object> GeneratePluginDictionaryFromUI()
        {
            try
            {
                // CreatePluginPropertiesDictionary logs its own failures, so if it fails the
                // previously held dictionary is returned unchanged, and that may be null.
                CreatePluginPropertiesDictionary();
            }
            catch (Exception ex)
            {
                IXVEVO.Server.MIK.Logger.LogService.GetInstance().Error(@"Exception caught while generating PluginDictionary.", ex);
            }
            return _pluginPropertiesDictionary;
        }

        /// <summary>
        /// Load UI from PluginDictionary
        /// </summary>
        /// <param name="pluginDictionary"></param>
        internal void LoadUIFromPluginDictionary(Dictionary<string, object> pluginDictionary)
        {
            try
            {
                _pluginPropertiesDictionary = pluginDictionary;
                // Only settings whose names appear as keys are changed; all others keep their
                // current selection.
                PopulateSelectedValues(_aliasSettings);
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while loading UI from PluginDictionary.", ex);
            }
        }

        /// <summary>
        /// To get the summary page data from UI
        /// </summary>
        /// <returns></returns>
        internal System.Collections.Generic.List<WPFUserControls.PluginSummaryData> GetSummaryPageData()
        {
            System.Collections.Generic.List<WPFUserControls.PluginSummaryData> lstSummaryPageData = new System.Collections.Generic.List<WPFUserControls.PluginSummaryData>();
            try
            {
                // id advances only when a row is added, so row IDs run 1, 2, 3 with no gaps for
                // skipped settings.
                int id = 0;
                foreach (var setting in _aliasSettings)
                {
                    // Uses the same selected-and-visible filter as
                    // CreatePluginPropertiesDictionary, so the rows match the saved entries, apart
                    // from settings with no usable label.
                    if (setting.Settings[0].IsSelected && setting.SettingVisible)
                    {
                        string settingName = string.Empty;
                        string settingCategory = string.Empty;
                        // Labels are tried in the current language first, then in "en". If neither
                        // exists, settingName stays empty and the row is skipped below.
                        if (setting.Labels.ContainsKey(_currentLanguage))
                        {
                            settingName = setting.Labels[_currentLanguage];
                            settingCategory = RetrieveCategoryLabel(setting.Category, false);
                        }
                        else if (setting.Labels.ContainsKey("en"))
                        {
                            settingName = setting.Labels["en"];
                            settingCategory = RetrieveCategoryLabel(setting.Category, true);
                        }

                        if (!string.IsNullOrWhiteSpace(settingName))
                        {
                            string settingValueLabel = string.Empty;
                            if (setting.Settings[0].Values.Count > 0)
                            {
                                foreach (SettingValue settingValue in setting.Settings[0].Values)
                                {
                                    // The loop does not stop at a match, so if two values share a
                                    // name the last label wins.
                                    if (settingValue.Name.Equals(setting.Settings[0].SelectedValue))
                                    {
                                        settingValueLabel = settingValue.Label;
                                    }
                                }

                                // A selection with no matching value entry is shown by its raw
                                // value instead.
                                if (string.IsNullOrEmpty(settingValueLabel))
                                {
                                    settingValueLabel = setting.Settings[0].SelectedValue.ToString();
                                }
                            }
                            else
                            {
                                settingValueLabel = setting.Settings[0].SelectedValue.ToString();
                                // For the preboot Wi-Fi display template, the selected value is a
                                // serialized profile. Its summary text is shown, or the not-set
                                // resource if Deserialize returns null.
                                if (!string.IsNullOrEmpty(setting.Template) && setting.Template.Equals(PrebootWifiProfileViewModel.AliasDisplayTemplate, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    string deserializeError;
                                    ProfileBase profileOption = ProfileBase.Deserialize(settingValueLabel, out deserializeError);

                                    settingValueLabel = profileOption != null ? profileOption.SummaryText() : IXVEVO.Server.MIK.BCU.UI.Properties.Resources.BIOS_SETTING_NOT_SET;
                                }
                            }
                            lstSummaryPageData.Add(new WPFUserControls.PluginSummaryData()
                            {
                                SettingID = (++id).ToString(),
                                SettingGroupName = settingCategory,
                                SettingName = settingName,
                                SettingValue = settingValueLabel
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through returns the rows collected before it.
                _logger.Error(@"Exception caught while generating data for summary page.", ex);
            }
            return lstSummaryPageData;

        }


        /// <summary>
        /// Validates the GUI setting values and returns if BCU option selection is valid.
        /// </summary>
        /// <returns></returns>
        internal bool ValidateSettings()
        {
            // Reports invalid when the advanced view was never built because initialization
            // failed.
            if (_bcuAdvancedView != null)
            {
                return _bcuAdvancedView.ValidateSettings();
            }
            return false;
        }

        /// <summary>
        /// Initilaizes form elements
        /// </summary>
        private void InitializeFormElements()
        {
            try
            {
                _logger = LogService.GetInstance();

                // Keeps only the language part, e.g. "en-US" gives "en"; a culture name with no
                // dash is used whole.
                int dashIndex = _currentCulture.IndexOf('-');
                _currentLanguage = dashIndex >= 0 ? _currentCulture.Substring(0, dashIndex) : _currentCulture;
                IXVEVO.Manageability.BiosAlias.Builder langBuilder = new IXVEVO.Manageability.BiosAlias.Builder(string.Empty);
                IXVEVO.Manageability.BiosAlias.CollectionOf<IXVEVO.Manageability.BiosAlias.AliasSetting> aliasSettings = langBuilder.FromAliasFile(AppDomain.CurrentDomain.BaseDirectory + ALIAS_FILE_NAME, true);
                if (aliasSettings == null)
                {
                    aliasSettings = langBuilder.FromEmbeddedAliasFile(true);
                }
                // Order matters here. Internal settings are dropped before defaults are filled and
                // sorting runs, and the view is created last so it receives the final list.
                PopulateBcuSettings(aliasSettings);
                RemoveInternalSettings();
                PopulateDefaultValues();

                SortSettingsByOrdering();

                _bcuAdvancedView = new BCUAdvancedView(_aliasSettings);
                grdHostBIOSConfigurationAdvancedView.Children.Add(_bcuAdvancedView);
                // The categories are taken from this page's list only when no earlier page has set
                // the static field.
                if (null == _lstCategories)
                {
                    _lstCategories = _aliasSettings.Categories;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while initializing form elements.", ex);
            }

        }
      

        /// <summary>
        /// Converts the AliasSettings to BcuSetting and adds to CollectionOf<setting> object
        /// </summary>
        /// <param name="aliasSettings"></param>
        private void PopulateBcuSettings(IXVEVO.Manageability.BiosAlias.CollectionOf<AliasSetting> aliasSettings)
        {
            // A new collection is built on every call; its categories are taken directly from the
            // alias collection.
            _aliasSettings = new IXVEVO.Server.MIK.BCU.UI.Entities.CollectionOf<BcuSettingEntity>();
            _aliasSettings.Categories = aliasSettings.Categories;
            // Registers a fresh Mapster mapping for AliasSetting to BcuSetting. Adapt then copies
            // members with matching names, and Visible is assigned to SettingVisible by hand.
            TypeAdapterConfig<AliasSetting, BcuSettingEntity>.NewConfig();
            foreach (AliasSetting aliasSetting in aliasSettings)
            {
                BcuSettingEntity setting = TypeAdapter.Adapt<BcuSettingEntity>(aliasSetting);
                setting.SettingVisible = aliasSetting.Visible;
                _aliasSettings.Add(setting);
            }
            
        }

         /// <summary>
        /// Filters aliases for internal Category and removes it    
        /// </summary>
        private void RemoveInternalSettings()
        {
            try
            {
                if(_aliasSettings !=null)
                {
                    // The comparison ignores case, so "internal" or "INTERNAL" categories are
                    // removed as well.
                    _aliasSettings.RemoveAll(x => String.Compare(x.Category, 
                        "Internal",true)==0);
                }
            }
            catch(Exception ex)
            {
                _logger.Error(@"Exception caught while initializing form elements.", ex);
            }
        }

        /// <summary>
        /// Populate default values
        /// </summary>
        private void PopulateDefaultValues()
        {
            try
            {
                foreach (BcuSettingEntity aliasSetting in _aliasSettings)
                {
                    // Two cases fill in a blank selection with Default.Item1. In the first,
                    // Default has a non-blank Item2 and the type is Integer. In the second,
                    // Default exists without that and the type is IntegerWithListOfValues. Every
                    // other type keeps its selection.
                    if (aliasSetting.Settings[0].Default != null && !string.IsNullOrWhiteSpace(aliasSetting.Settings[0].Default.Item2))
                    {
                        if (aliasSetting.Settings[0].Type == DatatypeEnumeration.Integer && string.IsNullOrWhiteSpace(aliasSetting.Settings[0].SelectedValue.ToString()))
                        {
                            aliasSetting.Settings[0].SelectedValue = aliasSetting.Settings[0].Default.Item1;
                        }
                    }
                    else if (aliasSetting.Settings[0].Default != null && aliasSetting.Settings[0].Type == DatatypeEnumeration.IntegerWithListOfValues && string.IsNullOrWhiteSpace(aliasSetting.Settings[0].SelectedValue.ToString()))
                    {
                        aliasSetting.Settings[0].SelectedValue = aliasSetting.Settings[0].Default.Item1;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while populating default values.", ex);
            }
        }

        /// <summary>
        /// Populate value selected on screen
        /// </summary>
        /// <param name="aliasSettings"></param>
        private void PopulateSelectedValues(IXVEVO.Server.MIK.BCU.UI.Entities.CollectionOf<BcuSettingEntity> aliasSettings)
        {
            try
            {
                // With no dictionary loaded, the settings are left as they are.
                if (_pluginPropertiesDictionary != null)
                {
                    foreach (BcuSettingEntity setting in aliasSettings)
                    {
                        if (_pluginPropertiesDictionary.ContainsKey(setting.Name))
                        {
                            BCUData dataStore = (BCUData)_pluginPropertiesDictionary[setting.Name];
                            setting.Settings[0].SelectedValue = dataStore.propertyValue;
                            // Marking the setting selected and visible makes it pass the filter in
                            // CreatePluginPropertiesDictionary and GetSummaryPageData.
                            setting.Settings[0].IsSelected = true;
                            setting.SettingVisible = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while populating selected values.", ex);
            }
        }

        /// <summary>
        /// Sorts the Aliases based on the InCategoryOrdering attribute of the Alias.
        /// </summary>
        private void SortSettingsByOrdering()
        {
            try
            {
                _aliasSettings.Sort(delegate (BcuSettingEntity aliasSetting1, BcuSettingEntity aliasSetting2)
                {
                    // Orders the whole list by InCategoryOrdering alone, whatever each setting's
                    // category.
                    return aliasSetting1.InCategoryOrdering.CompareTo(aliasSetting2.InCategoryOrdering);
                });
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while sorting the settings by InCategoryOrdering", ex);
            }
        }

        /// <summary>
        /// Create BcuData object(with all options' data) and add to Plugin dictionary
        /// </summary>
        private void CreatePluginPropertiesDictionary()
        {
            try
            {
                // Only settings that are both selected and visible are written, keyed by setting
                // name. A duplicate name makes ToDictionary throw; that is caught, and the field
                // keeps its previous dictionary.
                _pluginPropertiesDictionary =
                        (from setting in _aliasSettings.Where(setting => setting.Settings[0].IsSelected && (setting.SettingVisible == true))
                         select new KeyValuePair<string, BCUData>(setting.Name, new BCUData()
                         {
                             propertyEnforcement = setting.IsEnforceable,
                             propertyAccessMode = MapAccessPermissionToAccessMode(setting.AccessPermissions),
                             propertyValue = setting.Settings[0].SelectedValue,
                             propertyBIOSName = setting.Settings,
                             BiosAuthentication = setting.BiosAuthenticationRequired
                         })).ToDictionary(x => x.Key, x => x.Value as object);
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while creating PluginPropertiesDictionary.", ex);
            }
        }

        /// <summary>
        /// Mapping AccessPermission enum to corresponding AccessMode enum values.
        /// </summary>
        /// <param name="accessEnumeration"></param>
        /// <returns></returns>
        private PropertyAccessMode MapAccessPermissionToAccessMode(IXVEVO.Manageability.BiosAlias.AccessEnumeration accessEnumeration)
        {
            // ReadWrite is the fallback for any value not listed below, and None maps to ReadWrite
            // too.
            PropertyAccessMode accessMode = PropertyAccessMode.ReadWrite;
            try
            {
                switch (accessEnumeration)
                {
                    case IXVEVO.Manageability.BiosAlias.AccessEnumeration.ReadWrite:
                        accessMode = PropertyAccessMode.ReadWrite;
                        break;
                    case IXVEVO.Manageability.BiosAlias.AccessEnumeration.ReadOnly:
                        accessMode = PropertyAccessMode.ReadOnly;
                        break;
                    case IXVEVO.Manageability.BiosAlias.AccessEnumeration.None:
                        accessMode = PropertyAccessMode.ReadWrite;
                        break;
                    case IXVEVO.Manageability.BiosAlias.AccessEnumeration.WriteOnly:
                        accessMode = PropertyAccessMode.WriteOnly;
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while mapping AccessPermission enum to corresponding AccessMode enum values.", ex);
            }
            return accessMode;
        }

        /// <summary>
        /// Retrive Category name from alias attribute value
        /// </summary>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        private string RetrieveCategoryLabel(string categoryName, bool defaultLanguage)
        {
            string categoryLabel = string.Empty;
            try
            {
                if (!defaultLanguage)
                {
                    // A missing title in the current language falls back to "en". If the category
                    // is not found, or has no "en" title, First or the indexer throws, which is
                    // caught, and the label returns empty.
                    categoryLabel = _lstCategories.Where(category => category.Name == categoryName).Select(category => category.Titles.ContainsKey(_currentLanguage) ? category.Titles[_currentLanguage] : category.Titles["en"]).First();
                }else
                {
                    // Used when the setting label itself came from "en", so the category title is
                    // kept in the same language.
                    categoryLabel = _lstCategories.Where(category => category.Name == categoryName).Select(category => category.Titles["en"]).First();
                }
               
            }
            catch (Exception ex)
            {
                _logger.Error(@"Exception caught while fetching category labels.", ex);
            }
            return categoryLabel;
        }
    }
}
