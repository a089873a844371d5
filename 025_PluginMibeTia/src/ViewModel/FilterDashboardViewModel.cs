/*
 * Backs a two-list picker: the configured collections fill one list, the commands move items
 * between it and the selection, and each list's view is filtered by a case-insensitive substring
 * of the collection name. Apply keeps a copy of the selection and hides the hosting form; Cancel
 * only hides it. InitializeListsAndDataContext must run first: it fills the list, sets the filters
 * and gives the commands the form to hide.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Plugin.MibeTia.CollectionDashboard;
using Plugin.MibeTia.Entities;
using Plugin.MibeTia.FilterDashboard;

namespace Plugin.MibeTia.ViewModel
{
    /// <summary>
    /// View model of the filter dashboard: moves configured collections to the selection and applies it.
    /// </summary>
    public class FilterDashboardViewModel
    {
        /// <summary>
        /// Null until initialization; Apply and Cancel then skip hiding.
        /// </summary>
        private FilterDashboardWpfHolder _holder;
        /// <summary>
        /// An empty filter matches every collection that has a name, since IndexOf of "" is 0.
        /// </summary>
        private string _allConfiguredCollectionFilter = string.Empty;
        private string _selectedConfiguredCollectionFilter = string.Empty;

        public ObservableCollection<DeviceCollection> AllConfiguredCollectionList { get; } = new ObservableCollection<DeviceCollection>();

        public ObservableCollection<DeviceCollection> SelectedConfiguredCollectionList { get; } = new ObservableCollection<DeviceCollection>();

        /// <summary>The selection last applied; null while none was applied.</summary>
        public List<DeviceCollection> SavedSelectedConfiguredCollectionList { get; private set; }

        /// <summary>True once a selection was applied.</summary>
        public bool ChangesMade { get; private set; }

        public string AllConfiguredCollectionFilter
        {
            get => _allConfiguredCollectionFilter;
            // Refresh re-runs the view's filter with the new text.
            set { _allConfiguredCollectionFilter = value ?? string.Empty; CollectionViewSource.GetDefaultView(AllConfiguredCollectionList).Refresh(); }
        }

        public string SelectedConfiguredCollectionFilter
        {
            get => _selectedConfiguredCollectionFilter;
            set { _selectedConfiguredCollectionFilter = value ?? string.Empty; CollectionViewSource.GetDefaultView(SelectedConfiguredCollectionList).Refresh(); }
        }

        /// <summary>
        /// Each get builds a new command. The list is copied first because Move removes from the
        /// collection it would otherwise be enumerating.
        /// </summary>
        public ICommand AddAllCommand => new RelayCommand(_ => Move(AllConfiguredCollectionList.ToList(), AllConfiguredCollectionList, SelectedConfiguredCollectionList));

        /// <summary>
        /// The parameter must be an IList of DeviceCollection; it is copied so the moves cannot
        /// change the list being looped over.
        /// </summary>
        public ICommand SelectOneOrMoreCommand => new RelayCommand(items => Move(((IList)items).Cast<DeviceCollection>().ToList(), AllConfiguredCollectionList, SelectedConfiguredCollectionList));

        public ICommand RemoveOneOrMoreCommand => new RelayCommand(items => Move(((IList)items).Cast<DeviceCollection>().ToList(), SelectedConfiguredCollectionList, AllConfiguredCollectionList));

        public ICommand RemoveAllCommand => new RelayCommand(_ => Move(SelectedConfiguredCollectionList.ToList(), SelectedConfiguredCollectionList, AllConfiguredCollectionList));

        public ICommand ApplyCommand => new RelayCommand(_ =>
        {
            // A copy, so later moves leave the applied selection as it was.
            SavedSelectedConfiguredCollectionList = SelectedConfiguredCollectionList.ToList();
            ChangesMade = true;
            _holder?.Hide();
        });

        public ICommand CancelCommand => new RelayCommand(_ => _holder?.Hide());

        public void InitializeListsAndDataContext(FilterDashboardWpfHolder filterDashboardWpfHolder)
        {
            _holder = filterDashboardWpfHolder;
            // Re-initializing empties the selection but keeps the last applied one and
            // ChangesMade.
            AllConfiguredCollectionList.Clear();
            SelectedConfiguredCollectionList.Clear();
            foreach (var collection in ConfiguredCollections.Load())
            {
                AllConfiguredCollectionList.Add(collection);
            }
            CollectionViewSource.GetDefaultView(AllConfiguredCollectionList).Filter = item => Matches(item, _allConfiguredCollectionFilter);
            CollectionViewSource.GetDefaultView(SelectedConfiguredCollectionList).Filter = item => Matches(item, _selectedConfiguredCollectionFilter);
        }

        private static bool Matches(object item, string filter)
        {
            // Filter "lab" matches "Lab Devices" and "Collab"; a null name gives null, which never
            // compares as >= 0.
            return ((DeviceCollection)item).CollectionName?.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static void Move(List<DeviceCollection> items, ObservableCollection<DeviceCollection> from, ObservableCollection<DeviceCollection> to)
        {
            foreach (var item in items)
            {
                from.Remove(item);
                to.Add(item);
            }
        }
    }
}
