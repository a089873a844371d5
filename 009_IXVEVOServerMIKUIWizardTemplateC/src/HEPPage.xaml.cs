/*
 * A WPF settings page that edits a protection manifest held as XML and writes it back into a
 * plugin dictionary. The parameterless constructor requires a manifest XML and an XSD beside the
 * executable. It turns the manifest into a view model through ManifestViewModelResolver and
 * exposes its standard and custom category collections to two tree views.
 * PopulateUIFromPluginDictionary replaces that state from a stored manifest string.
 * PopulatePluginDictionaryFromUI converts the view model back, copies the checkbox flags onto it,
 * validates the XML against the XSD and stores it. The remaining handlers toggle expansion,
 * generation-tag visibility and restore-defaults, and enable or disable controls as the main
 * checkbox changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using System.Xml.Linq;
using System.Xml.Schema;


namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for HEPPage.xaml
    /// </summary>
    public partial class HEPPage : UserControl, ITabbedPluginPage
    {
        /// <summary>
        /// Tracks whether generation tags are currently shown; it starts true, so the first click
        /// on the generation button hides them.
        /// </summary>
        private bool _showGeneration = true;
        /// <summary>
        /// Each public property below wraps a dependency property registered at the end of the
        /// class, so WPF bindings and change notification go through the property system.
        /// </summary>
        public bool EnableHEP
        {
            get => (bool)GetValue(EnableHEPProperty);
            set => SetValue(EnableHEPProperty, value);
        }

        public bool EnableAutomaticUpdate
        {
            get { return (bool)GetValue(EnableAutomaticUpdateProperty); }
            set { SetValue(EnableAutomaticUpdateProperty, value); }
        }

        public bool EnableNetworkIsolation
        {
            get { return (bool)GetValue(EnableNetworkIsolationProperty); }
            set { SetValue(EnableNetworkIsolationProperty, value); }
        }

        public string NetworkIsolationGenerationTag
        {
            get { return (string)GetValue(NetworkIsolationGenerationTagProperty); }
            set { SetValue(NetworkIsolationGenerationTagProperty, value); }
        }

        /// <summary>
        /// Backed by EnablePersisteneProperty, which is registered under the name
        /// EnablePersistence; bindings use that registered name.
        /// </summary>
        public bool EnablePersistence
        {
            get { return (bool)GetValue(EnablePersisteneProperty); }
            set { SetValue(EnablePersisteneProperty, value); }
        }

        public bool EnableRestoreDefaults
        {
            get { return (bool)GetValue(EnableRestoreDefaultsProperty); }
            set { SetValue(EnableRestoreDefaultsProperty, value); }
        }
        /// <summary>
        /// Top-level standard categories. PopulateUIFromPluginDictionary clears and refills this
        /// same collection instance instead of assigning a new one.
        /// </summary>
        public ActualObservableCollection<Category> Applications
        {
            get => (ActualObservableCollection<Category>)GetValue(ApplicationsProperty);
            set => SetValue(ApplicationsProperty, value);
        }

        /// <summary>
        /// Custom categories. Restore defaults assigns this collection to
        /// HepApplications.CustomCategories, so custom entries survive a reset.
        /// </summary>
        public ActualObservableCollection<Category> CustomApplications
        {
            get => (ActualObservableCollection<Category>)GetValue(CustomApplicationsProperty);
            set => SetValue(CustomApplicationsProperty, value);
        }


        public bool ExpandAllCategories
        {
            get => (bool)GetValue(ExpandAllCategoriesProperty);
            set => SetValue(ExpandAllCategoriesProperty, value);
        }

        public bool ExpandCustomCategories
        {
            get => (bool)GetValue(ExpandCustomCategoriesProperty);
            set => SetValue(ExpandCustomCategoriesProperty, value);
        }
        /// <summary>
        /// View model root that PopulatePluginDictionaryFromUI converts back into a manifest.
        /// Applications and CustomApplications are refilled from it whenever it is replaced.
        /// </summary>
        private HEPApplications HepApplications
        {
            get; set;
        }
        /// <summary>
        /// Set only by the one-argument constructor, after the parameterless constructor has
        /// finished.
        /// </summary>
        private string CustomCategoryName
        {
            get; set;
        }
        /// <summary>
        /// Chains to this(), so all file checks and manifest loading run before the name is stored;
        /// a missing file throws before the name is set.
        /// </summary>
        public HEPPage(string customCategoryName) : this()
        {
            this.CustomCategoryName = customCategoryName;
        }
        /// <summary>
        /// Both the manifest and its schema must exist in the application base directory, or
        /// construction throws. The schema is not read here, but ValidateXml needs it later on
        /// save.
        /// </summary>
        public HEPPage()
        {
            var cfgFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml");
            if (!File.Exists(cfgFilePath))
            {
                throw new Exception("Unable to initialize plugin. HP Sure Run Missing Manifest File.");
            }
            var installerSchemaFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xsd");
            if (!File.Exists(installerSchemaFile))
            {
                throw new Exception("Unable to initialize plugin. HP Sure Run Missing Manifest xsd file.");
            }

            var manifestObject = XMLHelper.LoadObjectFromFile(cfgFilePath);

            // Collections and flags are set before InitializeComponent, so they already hold the
            // default manifest when the XAML elements are created.
            HepApplications = ManifestViewModelResolver.ToViewModel(manifestObject);
            Applications = HepApplications.Children;
            CustomApplications = HepApplications.CustomCategories;
            ExpandAllCategories = true;
            ExpandCustomCategories = true;
            EnableRestoreDefaults = true;
            EnablePersistence = manifestObject.IsPersistenceEnabled();

            InitializeComponent();
            // ExpandAll needs the tree views, which exist only after InitializeComponent. Both
            // trees use ExpandAllCategories here, and both flags are true at this point.
            ExpandAll(tvCategories, this.ExpandAllCategories);
            ExpandAll(CustomCategoriesTreeView, this.ExpandAllCategories);
        }
        /// <summary>
        /// Replaces the page state with the manifest stored in the plugin dictionary under the HEP
        /// feature.
        /// </summary>
        void ITabbedPluginPage.PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {

            var pluginManifest = pluginInformationManager[FeatureType.HEP];
            // EnableHEP becomes true only when the stored value is exactly "Enabled"; any other
            // string, or null, gives false.
            EnableHEP = ((string)pluginManifest["HEPEnabled"] == "Enabled");
            var manifestString = (string)pluginManifest["Manifest"];
            var manifestObject = XMLHelper.LoadObjectFromXML(manifestString);
            this.HepApplications = ManifestViewModelResolver.ToViewModel(manifestObject);
           
            EnableAutomaticUpdate = manifestObject.EnableAutomaticUpdate;
            EnableNetworkIsolation = manifestObject.EnableNetworkIsolation;
            EnablePersistence = manifestObject.IsPersistenceEnabled();
            // Fills the resource format string with the manifest's minimum and maximum generation,
            // in that order.
            NetworkIsolationGenerationTag = string.Format(Properties.Resources.networkIsolationGen, 
                manifestObject.NetworkIsolationMinGeneration, 
                manifestObject.NetworkIsolationMaxGeneration);

            // Clear then AddRange keeps the existing collection objects that the page already
            // exposes, while their contents come from the newly resolved view model.
            Applications.Clear();
            Applications.AddRange(HepApplications.Children);
            CustomApplications.Clear();
            CustomApplications.AddRange(HepApplications.CustomCategories);

            ExpandAll(tvCategories, this.ExpandAllCategories);
            // Unlike the constructor, the custom tree follows its own flag,
            // ExpandCustomCategories.
            ExpandAll(CustomCategoriesTreeView, this.ExpandCustomCategories);
        }

        /// <summary>
        /// Writes the page state back under the HEP feature. "HEPEnabled" is written first, so it
        /// is already stored even if validation below throws.
        /// </summary>
        void ITabbedPluginPage.PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInformationManager)
        {
            var pluginState = pluginInformationManager[FeatureType.HEP];
            pluginState["HEPEnabled"] = EnableHEP ? "Enabled": "Disabled";

            // With HEP disabled, every top-level standard category is deselected before
            // conversion, so the saved manifest reflects that.
            if(!EnableHEP)
            {
                selectAllCB(false);
            }

            // The manifest is rebuilt from HepApplications, and the checkbox values are then
            // copied onto it, overriding whatever the view model produced for those flags.
            var manifestObject = ManifestViewModelResolver.ToObject(HepApplications);

            manifestObject.EnableAutomaticUpdate = EnableAutomaticUpdate;
            manifestObject.EnableNetworkIsolation = EnableNetworkIsolation;

            manifestObject.EnableDisablePersistence(EnablePersistence);

            // ToString serialises the manifest to the XML text that is validated and stored.
            var manifestOrmlCompile = manifestObject.ToString();

            // Any schema message aborts the save with an exception; pluginState["Manifest"] then
            // keeps its previous value.
            var errorMessage = ValidateXml(manifestOrmlCompile);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                throw new Exception("HEPManifest xsd validation failed." + errorMessage);
            }
            pluginState["Manifest"] = manifestOrmlCompile;
        }
        /// <summary>
        /// Loads the XSD from the base directory on every call, with an empty target namespace.
        /// Each validation error appends its message and a newline to the result, so an empty
        /// string means valid. Malformed XML makes XDocument.Parse throw rather than return a
        /// message.
        /// </summary>
        private static string ValidateXml(string manifestXml)
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            schemas.Add("", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xsd"));

            XDocument xdoc = XDocument.Parse(manifestXml);
            string msg = "";
            xdoc.Validate(schemas, (o, e) =>
            {
                msg += e.Message+ Environment.NewLine;
            });
            return msg;
        }

        private void chkSelectAll_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Runs for both check and uncheck; the new state is applied to every top-level
            // standard category.
            var selected = chkSelectAll.IsChecked.Value;
            
            selectAllCB(selected);
        }
        /// <summary>
        /// Sets IsSelected only on the top-level items of Applications; custom categories are not
        /// touched.
        /// </summary>
        private void selectAllCB(bool select)
        {
            foreach (var category in Applications)
            {
                category.IsSelected = select;
            }
        }

        /// <summary>
        /// Walks the tree depth-first. ContainerFromItem returns null for items whose containers
        /// have not been generated yet, and such items and their subtrees are skipped. Children are
        /// visited before their parent's IsExpanded is set.
        /// </summary>
        private void ExpandAll(ItemsControl items, bool expand)
        {
            foreach (object obj in items.Items)
            {
                ItemsControl childControl = items.ItemContainerGenerator.ContainerFromItem(obj) as ItemsControl;
                if (childControl != null)
                {
                    ExpandAll(childControl, expand);
                }
                TreeViewItem item = childControl as TreeViewItem;
                if (item != null)
                    item.IsExpanded = expand;
            }
        }
        /// <summary>
        /// Tabs are identified by comparing header text with localized resource strings, so the
        /// headers must equal Resources.Standard or Resources.Custom. Restore-defaults is enabled
        /// only on the standard tab. The expand button shows "Collapse" when that tab's flag is
        /// true.
        /// </summary>
        private void tabCategories_OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            TabItem selectedTab = TabCategories.SelectedItem as TabItem;
            if (selectedTab.Header.ToString() == Properties.Resources.Standard)
            {
                EnableRestoreDefaults = true;
                if (this.ExpandAllCategories)
                {
                    SetExpandCollapseData(Properties.Resources.CollapseAll, "Images/Collapse.png");
                }
                else
                {
                    SetExpandCollapseData(Properties.Resources.ExpandAll, "Images/Expand.png");
                }
            }
            else if (selectedTab.Header.ToString() == Properties.Resources.Custom)
            {
                EnableRestoreDefaults = false;
                if (this.ExpandCustomCategories)
                {
                    SetExpandCollapseData(Properties.Resources.CollapseAll, "Images/Collapse.png");
                }
                else
                {
                    SetExpandCollapseData(Properties.Resources.ExpandAll, "Images/Expand.png");
                }
            }
        }

        /// <summary>
        /// Toggles _showGeneration and the button caption, then walks only the standard categories
        /// in Applications; custom categories are not changed.
        /// </summary>
        private void btnShowGeneration_Click(object sender, RoutedEventArgs e)
        {
            if (_showGeneration)
            {
                NetworkIsolationGenTag.Visibility = Visibility.Hidden;

                btnShowGenerationTag.Content = Properties.Resources.Show_Generation;
                _showGeneration = false;
                foreach (Category category in Applications)
                {
                    SetCategoryGenerationVisible(category, false);
                }
            }
            else
            {
                NetworkIsolationGenTag.Visibility = Visibility.Visible;

                btnShowGenerationTag.Content = Properties.Resources.Hide_Generation;
                _showGeneration = true;
                foreach (Category category in Applications)
                {
                    SetCategoryGenerationVisible(category, true);
                }
            }
        }

        /// <summary>
        /// Flips the expand flag of the visible tab only, so each tab keeps its own expanded state.
        /// The button is then updated and that tree is expanded or collapsed.
        /// </summary>
        private void btnExpandAll_Click(object sender, RoutedEventArgs e)
        {
            TabItem selectedTab = TabCategories.SelectedItem as TabItem;
            if (selectedTab.Header.ToString() == Properties.Resources.Standard)
            {
                this.ExpandAllCategories = !this.ExpandAllCategories;
                if (this.ExpandAllCategories)
                {
                    SetExpandCollapseData(Properties.Resources.CollapseAll, "Images/Collapse.png");
                    ExpandAll(tvCategories, this.ExpandAllCategories);
                }
                else
                {
                    SetExpandCollapseData(Properties.Resources.ExpandAll, "Images/Expand.png");
                    ExpandAll(tvCategories, this.ExpandAllCategories);
                }
            }
            else if (selectedTab.Header.ToString() == Properties.Resources.Custom)
            {
                this.ExpandCustomCategories = !this.ExpandCustomCategories;
                if (this.ExpandCustomCategories)
                {
                    SetExpandCollapseData(Properties.Resources.CollapseAll, "Images/Collapse.png");
                    ExpandAll(CustomCategoriesTreeView, this.ExpandCustomCategories);
                }
                else
                {
                    SetExpandCollapseData(Properties.Resources.ExpandAll, "Images/Expand.png");
                    ExpandAll(CustomCategoriesTreeView, this.ExpandCustomCategories);
                }
            }
        }

        /// <summary>
        /// UriSource on a BitmapImage must be set between BeginInit and EndInit. The path is
        /// relative and is resolved against the application's base URI.
        /// </summary>
        private void SetExpandCollapseData(string buttonText, string imageLocation)
        {
            btnExpandAll.Content = buttonText;
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.UriSource = new Uri(imageLocation, UriKind.Relative);
            src.EndInit();
            imgExpand.Source = src;
        }

        /// <summary>
        /// Reloads the default manifest from disk, replacing only the standard categories.
        /// Applications is cleared first, so if loading throws, the error is only logged and the
        /// standard list stays empty.
        /// </summary>
        private void btnRestoreDefaults_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Applications.Clear();

                // LoadApplicationFromManifest returns null when the file is absent.
                ManifestObject manifestObject = XMLHelper.LoadObjectFromFile(LoadApplicationFromManifest());
                this.HepApplications = ManifestViewModelResolver.ToViewModel(manifestObject);
                // the custom applications shown stay, and are the ones saved
                this.HepApplications.CustomCategories = CustomApplications;

                foreach (Category category in this.HepApplications.Children)
                {
                    Applications.Add(category);
                }

                // Resets the button and flag to the expanded state.
                SetExpandCollapseData(Properties.Resources.CollapseAll, "Images/Collapse.png");
                this.ExpandAllCategories = true;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Disabling HEP also sets the three option values to false. HEPEnable_Checked only
        /// re-enables the controls, so earlier values are not restored on re-enabling.
        /// </summary>
        private void HEPEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            HEPEnable.Content = Properties.Resources.chkBox_Disabled;
            EnableAutoUpdate.IsEnabled = false;
            chkEnableNetworkIsolation.IsEnabled = false;
            chkEnablePersistence.IsEnabled = false;

            EnableAutomaticUpdate = false;
            EnableNetworkIsolation = false;
            EnablePersistence = false;
            enablenwisolationtext.Visibility = Visibility.Hidden;
            selectcategoriesboarder.Visibility = Visibility.Hidden;
            imgExpand.Visibility = Visibility.Hidden;
            btnExpandAll.Visibility = Visibility.Hidden;
        }

        private void HEPEnable_Checked(object sender, RoutedEventArgs e)
        { 
            HEPEnable.Content = Properties.Resources.chkBox_Enabled;

            EnableAutoUpdate.IsEnabled = true;
            chkEnableNetworkIsolation.IsEnabled = true;
            chkEnablePersistence.IsEnabled = true;
            enablenwisolationtext.Visibility = Visibility.Visible;
            selectcategoriesboarder.Visibility = Visibility.Visible;
            imgExpand.Visibility = Visibility.Visible;
            btnExpandAll.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Returns the full path of the default manifest, or null when no such file exists in the
        /// base directory.
        /// </summary>
        private string LoadApplicationFromManifest()
        {
            string XMLFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml");

            if (File.Exists(XMLFilePath))
            {
                return XMLFilePath;
            }
            else
            {
                return null;
            }
            
        }

        /// <summary>
        /// The threshold control is usable only while network isolation is checked.
        /// </summary>
        private void chkEnableNetworkIsolation_Checked(object sender, RoutedEventArgs e)
        {
            threshold.IsEnabled = true;
            chkEnableNetworkIsolation.Content = Properties.Resources.chkBox_Enabled;
        }

        private void chkEnableNetworkIsolation_Unchecked(object sender, RoutedEventArgs e)
        {
            threshold.IsEnabled = false;
            chkEnableNetworkIsolation.Content = Properties.Resources.chkBox_Disabled;
        }

        /// <summary>
        /// Sets the tag flag on leaves, and on any non-leaf category that carries a GenerationTag,
        /// without descending below it. Untagged non-leaves pass the call down to their children.
        /// Example: for A (untagged) → B (tagged, with child C), only B is set and C is left
        /// unchanged.
        /// </summary>
        private void SetCategoryGenerationVisible(Category category, bool visible)
        {
            if (category.Children != null && category.Children.Count > 0)
            {
                var passThrough = true;
                if (category.GenerationTag != null)
                {
                    //This category carries a generation tag. Show the generation
                    category.ShowWatchItemGenerationTag = visible;
                    passThrough = false;
                }
                if (passThrough)
                {
                    //Then we need to keep rolling
                    foreach (var childCategory in category.Children)
                    {
                        SetCategoryGenerationVisible(childCategory, visible);
                    }
                }               
            }
            else
            {
                category.ShowWatchItemGenerationTag = visible;
            }
        }

        /// <summary>
        /// These checkbox handlers only switch the caption between the enabled and disabled
        /// resource texts.
        /// </summary>
        private void EnableAutoUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            EnableAutoUpdate.Content = Properties.Resources.chkBox_Disabled;
        }

        private void EnableAutoUpdate_Checked(object sender, RoutedEventArgs e)
        {
            EnableAutoUpdate.Content = Properties.Resources.chkBox_Enabled;
        }

        private void chkEnablePersistence_Checked(object sender, RoutedEventArgs e)
        {
            chkEnablePersistence.Content = Properties.Resources.chkBox_Enabled;
        }

        private void chkEnablePersistence_Unchecked(object sender, RoutedEventArgs e)
        {
            chkEnablePersistence.Content = Properties.Resources.chkBox_Disabled;
        }

        /// <summary>
        /// Registered without metadata, so each default is the type's default: false for bool, null
        /// for the string and collection properties.
        /// </summary>
        public static readonly DependencyProperty EnableHEPProperty =
            DependencyProperty.Register("EnableHEP", typeof(bool), typeof(HEPPage));

        public static readonly DependencyProperty EnableAutomaticUpdateProperty =
            DependencyProperty.Register("EnableAutomaticUpdate", typeof(bool), typeof(HEPPage));

        public static readonly DependencyProperty EnableNetworkIsolationProperty =
            DependencyProperty.Register("EnableNetworkIsolation", typeof(bool), typeof(HEPPage));

        public static readonly DependencyProperty NetworkIsolationGenerationTagProperty =
            DependencyProperty.Register("NetworkIsolationGenerationTag", typeof(string), typeof(HEPPage));

        public static readonly DependencyProperty EnablePersisteneProperty =
            DependencyProperty.Register("EnablePersistence", typeof(bool), typeof(HEPPage));

        public static readonly DependencyProperty EnableRestoreDefaultsProperty =
            DependencyProperty.Register("EnableRestoreDefaults", typeof(bool), typeof(HEPPage));

        public static readonly DependencyProperty ApplicationsProperty =
            DependencyProperty.Register("Applications", typeof(ActualObservableCollection<Category>), typeof(HEPPage));

        public static readonly DependencyProperty CustomApplicationsProperty =
            DependencyProperty.Register("CustomApplications", typeof(ActualObservableCollection<Category>), typeof(HEPPage));

        public static readonly DependencyProperty ExpandAllCategoriesProperty =
            DependencyProperty.Register("ExpandAllCategories", typeof(bool), typeof(HEPPage));

        public static readonly DependencyProperty ExpandCustomCategoriesProperty =
            DependencyProperty.Register("ExpandCustomCategories", typeof(bool), typeof(HEPPage));
    }
}
