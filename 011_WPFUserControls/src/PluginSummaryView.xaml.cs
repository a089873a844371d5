/*
 * Shows a plugin's settings as a list grouped by SettingGroupName, each row carrying an Edit link,
 * between a page header and a bar that holds a status panel with Cancel and Save. The host assigns
 * SummaryDataList, which copies the rows into a private list and rebinds the ListView. Edit raises
 * notifyPluginToEditSetting with that row's SettingID, and the buttons raise parameterless events,
 * so a host subscribes to these to react. ShowNavigationButtons shows or collapses the whole
 * bottom bar.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for PluginSummaryView.xaml
    /// </summary>
    public partial class PluginSummaryView : UserControl
    {
        /// <summary>
        /// Plain dependency properties that default to false or null; each wrapper below only reads
        /// or writes its value.
        /// </summary>
        public static readonly DependencyProperty ShowProgressProperty =
            DependencyProperty.Register("ShowProgress", typeof(bool), typeof(PluginSummaryView));

        /// <summary>
        /// Registered under the name ProgessMessage, so bindings must use that name while code uses
        /// the ProgressMessage wrapper.
        /// </summary>
        public static readonly DependencyProperty ProgessMessageProperty =
            DependencyProperty.Register("ProgessMessage", typeof(string), typeof(PluginSummaryView));

        public static readonly DependencyProperty StatuspanelVisibilityProperty =
            DependencyProperty.Register("StatuspanelVisibility", typeof(bool), typeof(PluginSummaryView));

        public static readonly DependencyProperty ShowNextPageProperty =
            DependencyProperty.Register("ShowNextPage", typeof(bool), typeof(PluginSummaryView));

        public static readonly DependencyProperty SaveButtonEnabledProperty =
            DependencyProperty.Register("SaveButtonEnabled", typeof(bool), typeof(PluginSummaryView));


        public bool ShowProgress
        {
            get
            {
                return (bool)GetValue(ShowProgressProperty);
            }
            set
            {
                SetValue(ShowProgressProperty, value);
            }
        }

        public string ProgressMessage
        {
            get
            {
                return (string)GetValue(ProgessMessageProperty);
            }
            set
            {
                SetValue(ProgessMessageProperty, value);
            }
        }

        public bool StatuspanelVisibility
        {
            get
            {
                return (bool)GetValue(StatuspanelVisibilityProperty);
            }
            set
            {
                SetValue(StatuspanelVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Exposes the named StatusPanel child from the XAML so the host can drive it directly.
        /// </summary>
        public StatusPanel StatusPanel
        {
            get
            {
                return this.progressBar;
            }
        }

        public bool ShowNextPage
        {
            get
            {
                return (bool)GetValue(ShowNextPageProperty);
            }
            set
            {
                SetValue(ShowNextPageProperty, value);
            }
        }

        public bool SaveButtonEnabled
        {
            get
            {
                return (bool)GetValue(SaveButtonEnabledProperty);
            }
            set
            {
                SetValue(SaveButtonEnabledProperty, value);
            }
        }

        /// <summary>
        /// Backs ShowNavigationButtons and starts false, but the bar's visibility changes only when
        /// the property is assigned, so the XAML default applies until then.
        /// </summary>
        private bool isNavigationEnabled = false;
        /// <summary>
        /// Set once the grouping has been attached to the default view, so later calls to
        /// ShowPluginSummary do not add it again.
        /// </summary>
        private bool isGroupingAdded=false;
        public bool ShowNavigationButtons
        {
            get
            {
                return isNavigationEnabled;
            }
            set
            {
                isNavigationEnabled = value;
                // Uses Collapsed rather than Hidden, so a hidden bar gives its row no height.
                if (isNavigationEnabled)
                    this.summaryNavigationGrid.Visibility = System.Windows.Visibility.Visible;
                else
                    this.summaryNavigationGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

       
        /// <summary>
        /// Owned by this control and bound as the ListView's ItemsSource; it stays the same
        /// instance for the control's lifetime, so its default collection view is also always the
        /// same one.
        /// </summary>
        private List<PluginSummaryData> _TheSummaryDataList = new List<PluginSummaryData>();
        private void AddSummaryData(PluginSummaryData obj)
        {
            _TheSummaryDataList.Add(obj);
        }

        public List<PluginSummaryData> SummaryDataList
        {
            set
            {
                // A null assignment is ignored and keeps the current rows; otherwise the items are
                // copied, so later changes to the caller's list are not shown.
                if (null != value)
                { 
                    _TheSummaryDataList.Clear();
                    foreach (PluginSummaryData data in value)
                    {
                        AddSummaryData(data);
                    }
                    ShowPluginSummary();
                }

            }
        }

        private void ShowPluginSummary()
        {
            this.summaryListView.ItemsSource = _TheSummaryDataList;
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(summaryListView.ItemsSource);
            // Grouping is added only once, because a second PropertyGroupDescription on the same
            // view would add another grouping level.
            if (isGroupingAdded == false)
            {
                view = (CollectionView)CollectionViewSource.GetDefaultView(summaryListView.ItemsSource);
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("SettingGroupName");
                view.GroupDescriptions.Add(groupDescription);
                isGroupingAdded = true;
            }
            // List<T> raises no change notifications, so the view must be refreshed to show rows
            // that were cleared and re-added in place.
            view.Refresh();
            
        }

        public PluginSummaryView()
        {
            InitializeComponent();
        }

        public delegate void NotifyPluginEditSetting(string settingId);
        /// <summary>
        /// Raised with the SettingID of the row whose Edit link was clicked; nothing happens when
        /// no handler is attached.
        /// </summary>
        public event NotifyPluginEditSetting notifyPluginToEditSetting;
        private void NotifyPlugin(string settingId)
        {
            if (notifyPluginToEditSetting != null)
            notifyPluginToEditSetting(settingId);
        }
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string settingId = null;
                // The clicked link's DataContext is the row it sits in.
                settingId = ((PluginSummaryData)((FrameworkContentElement)sender).DataContext).SettingID;
                NotifyPlugin(settingId);
               
            }
            catch
            {

            }
        }

        private void summaryView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Splits the list's width minus 100 units between the two text columns; a list 500
            // units wide gives each column 200.
            double width = (summaryListView.Width - 100) / 2;
            this.settingsNameColumn.Width = width;
            this.settingsValueColumn.Width = width;
        }

        public delegate void SummaryPageCancel();
        public event SummaryPageCancel PluginSummaryCancel;
        public delegate void SummaryPageSave();
        public event SummaryPageSave PluginSummarySave;
        public delegate void SummaryPageDeploy();
        public event SummaryPageDeploy PluginSummaryDeploy;

        /// <summary>
        /// Each button raises its event only when a handler is attached; the host decides what
        /// cancel and save do.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            if (PluginSummaryCancel != null)
                PluginSummaryCancel();
        }

        private void buttonSavePolicy_Click(object sender, RoutedEventArgs e)
        {
            if (PluginSummarySave != null)
                PluginSummarySave();
        }

        private void buttonDeployPolicy_Click(object sender, RoutedEventArgs e)
        {
            if (PluginSummaryDeploy != null)
                PluginSummaryDeploy();
        }

    }

    /// <summary>
    /// Row model for the summary: SettingGroupName is the grouping key, SettingName and
    /// SettingValue fill the two bound columns, and SettingID is the value the Edit link reports.
    /// </summary>
    public class PluginSummaryData
    {
        public PluginSummaryData(string settingId, string settingGroup, string settingName, string settingValue)
        {
            SettingID = settingId;
            SettingName = settingName;
            SettingValue = settingValue;
            SettingGroupName = settingGroup;
           
        }
        public PluginSummaryData()
        {

        }
        public string SettingID { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
        public string SettingGroupName { get; set; }
        

    }
}
