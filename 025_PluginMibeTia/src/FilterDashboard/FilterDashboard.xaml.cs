/*
 * Shows the filter dashboard. Construction builds a FilterDashboardViewModel from the supplied
 * holder, loads the XAML and binds the view to that model. Callers then use the two getters, which
 * forward the view model's ChangesMade flag and its SavedSelectedConfiguredCollectionList.
 */
using Plugin.MibeTia.Entities;
using Plugin.MibeTia.ViewModel;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Plugin.MibeTia.FilterDashboard
{
    public partial class FilterDashboard : UserControl
    {

        public FilterDashboardViewModel FilterDashboardViewModel;

        public FilterDashboard(FilterDashboardWpfHolder filterDashboardWpfHolder)
        {
            SetDataContext(filterDashboardWpfHolder);
        }

        public void SetDataContext(FilterDashboardWpfHolder filterDashboardWpfHolder)
        {
            Serilog.Log.Information("Initializing filter dashboard data context.");
            FilterDashboardViewModel = new FilterDashboardViewModel();
            // The view model's lists are filled before InitializeComponent, and the model becomes
            // DataContext afterwards, so the created controls bind to populated data.
            FilterDashboardViewModel.InitializeListsAndDataContext(filterDashboardWpfHolder);
            InitializeComponent();
            this.DataContext = FilterDashboardViewModel;
            Serilog.Log.Information("Successfully initialized filter dashboard data context.");
        }

        public bool GetChangesMade()
        {
            return FilterDashboardViewModel.ChangesMade;
        }

        public List<DeviceCollection> GetSelectedDeviceCollections()
        {
            Serilog.Log.Information("Getting selected device collections from filter dashboard View Model.");
            return FilterDashboardViewModel.SavedSelectedConfiguredCollectionList;
        }
    }
}
