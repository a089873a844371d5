/*
 * Wraps an editable WPF ComboBox so that typing narrows its drop-down list to items containing the
 * typed text, ignoring case. The XAML binds the inner ComboBox's ItemsSource, DisplayMemberPath
 * and SelectedItem to this control, and pushes its SelectedIndex out one way. Focus opens the
 * list, and opening the list drops any filter. Each key release other than a navigation key
 * rebuilds the filter on the default collection view of ItemsSource, and losing focus clears text
 * that matches no item. Every handler catches its own exceptions and logs them through LogService
 * rather than letting them escape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXVEVO.Server.MIK.Logger;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for SearchableComboBox.xaml
    /// </summary>
    public partial class SearchableComboBox
    {
        public SearchableComboBox()
        {
            InitializeComponent();
        }
        public static readonly DependencyProperty ItemsProperty =
  DependencyProperty.Register("items", typeof(List<object>), typeof(SearchableComboBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedValueProperty =
         DependencyProperty.Register("SelectedValue", typeof(string), typeof(SearchableComboBox), new UIPropertyMetadata(null));

        /// <summary>
        /// Receives the inner ComboBox's SelectedIndex through the OneWayToSource binding in the
        /// XAML; with no public setter, that binding is the writer.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(SearchableComboBox), new UIPropertyMetadata(-1));

        /// <summary>
        /// The handlers filter the default view of this collection, so anything else showing the
        /// same collection through its default view is filtered too.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
  DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(SearchableComboBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DisplayMemberPathProperty =
        DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(SearchableComboBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty =
   DependencyProperty.Register("SelectedItem", typeof(object), typeof(SearchableComboBox), new UIPropertyMetadata(null));

        public delegate void SelectionChanged(object sender, SelectionChangedEventArgs e);
        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
        }

        public string SelectedValue
        {
            get { return (string)GetValue(SelectedValueProperty); }
        }
        public List<object> Items
        {
            get { return (List<object>)GetValue(ItemsProperty); }
        }
        /// <summary>
        /// Setting IsDropDownOpen raises DropDownOpened, which clears any old filter, so focusing
        /// the box shows every item before typing starts.
        /// </summary>
        private void cboItems_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                ComboBox cmbBox = sender as ComboBox;
                if (!cmbBox.IsDropDownOpen)
                {
                    cmbBox.IsDropDownOpen = true;
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
        }
        /// <summary>
        /// Clear search text when no proper field is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboItems_LostFocus(object sender, RoutedEventArgs e)
        {
            // Matching is exact and case-sensitive against each item's ToString(), not
            // DisplayMemberPath, so typing "server" does not match an item "Server" and the text
            // is wiped.
            try
            {
                ComboBox cmbBox = sender as ComboBox;
                string input = cmbBox.Text;
                int found = 0;
                for (int i = 0; i < cmbBox.Items.Count; i++)
                {
                    if (cmbBox.Items[i].ToString().Equals(input))
                    {
                        found++;
                    }
                }
                // No item equals the typed text, so the selection and text are reset and the list
                // closes, and a partial search term never stays in the box.
                if (found == 0)
                {
                    cmbBox.SelectedIndex = -1;
                    cmbBox.SelectedItem = null;
                    cmbBox.Text = string.Empty;
                    cmbBox.IsDropDownOpen = false;
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Info(ex);
            }
        }
        /// <summary>
        /// When drop down is opened, no filter needs to be applied
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboItems_DropDownOpened(object sender, EventArgs e)
        {
            // Replaces any substring filter with one that accepts every item; the next ordinary
            // key release narrows the list again.
            try
            {
                ComboBox cmbBox = sender as ComboBox;
                if (!cmbBox.IsDropDownOpen)
                {
                    cmbBox.IsDropDownOpen = true;
                }
                string input = cmbBox.Text;
                CollectionViewSource.GetDefaultView(cmbBox.ItemsSource).Filter = o =>
                {
                    return true;
                };
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
        }

        /// <summary>
        /// Runs on key release, when Text already holds the new input. Up and Down open the list
        /// for navigation, Return closes it to confirm, and every other key re-filters.
        /// </summary>
        private void cboItems_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                ComboBox cmbBox = sender as ComboBox;
                if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
                {
                    if (!cmbBox.IsDropDownOpen)
                    {
                        cmbBox.IsDropDownOpen = true;
                    }
                }
                else if (e.Key == System.Windows.Input.Key.Return)
                {
                    if (cmbBox.IsDropDownOpen)
                    {
                        cmbBox.IsDropDownOpen = false;
                    }

                }
                else
                {
                    string input = cmbBox.Text;
                    ICollectionView view = CollectionViewSource.GetDefaultView(cmbBox.ItemsSource);
                    // When the box is emptied, index 0 is selected, then selection and text are
                    // cleared and focus is kept. The filter below then receives an empty input,
                    // and IndexOf("") is 0 for every item, so all items show.
                    if (string.IsNullOrEmpty(input))
                    {
                        cmbBox.SelectedIndex = 0;
                        cmbBox.SelectedItem = null;
                        cmbBox.Text = string.Empty;
                        cmbBox.Focus();
                    }
                    var collection = cmbBox.ItemsSource.Cast<string>();
                    if (!cmbBox.IsDropDownOpen)
                    {
                        cmbBox.IsDropDownOpen = true;
                    }
                    // Substring test in lower case: with input "ser", "WebServer" becomes
                    // "webserver" and IndexOf gives 3, so it stays; "Database" gives -1 and is
                    // hidden.
                    view.Filter = o =>
                    {
                        return o.ToString().ToLower().IndexOf(input.ToLower()) != -1 ? true : false;
                    };
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Info(ex);
            }
        }

        private void cboItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

    }
}
