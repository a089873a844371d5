/*
 * Dialog that lets the user reorder a list of strings with up and down buttons. The constructor
 * copies the given list into an observable collection, which is bound to the list box when the
 * window loads, so each move updates the display directly. On OK, the FinalizeOrderedListItems
 * hook runs first. Subscribers to OrderedListUpdated then receive a plain list copy, and the
 * window closes. Cancel closes without raising the event.
 */
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.BCU.UI
{
    public delegate void OrderListSaved(List<string> updatedOrderedList);

    /// <summary>
    /// PopupOrderedList.xaml: Dialog window to reorder the items of a list
    /// </summary>
    public partial class PopupOrderedList : Window
    {
        public event OrderListSaved OrderedListUpdated;
        /// <summary>
        /// Replacing this after Loaded does not rebind the list box, but BtnOk_Click reads whatever
        /// collection it holds after the finalize hook has run.
        /// </summary>
        protected ObservableCollection<string> OrderedList;
        private readonly ILogger _logger;

        public PopupOrderedList(List<string> orderedList):base()
        {
            InitializeComponent();
            this._logger = LogService.GetInstance();
            OrderedList = new ObservableCollection<string>(orderedList);
            // Binding waits for Loaded, so a subclass constructor, which runs after this one, can
            // still replace OrderedList first.
            Loaded += this.PopupOrderedList_Loaded;
        }

        private void PopupOrderedList_Loaded(object sender, RoutedEventArgs e)
        {
            LstBoxOrderedList.ItemsSource = OrderedList;
        }

        ///<summary>
        ///MoveUp: move the selected item up in the order.
        ///</summary>
        private void BtnMoveUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int curIndex = LstBoxOrderedList.SelectedIndex;
                // SelectedIndex is -1 with no selection and 0 for the top item, so both are
                // skipped.
                if (curIndex > 0)
                {
                    var bootDevice = OrderedList[curIndex];
                    OrderedList.RemoveAt(curIndex);
                    OrderedList.Insert(curIndex - 1, bootDevice);
                    LstBoxOrderedList.SelectedIndex = curIndex - 1;
                }
            }
            catch (Exception error)
            {
                _logger.Error("Exception caught while moving an item UP in priority inside the listbox of ordered list.", error);
            }
        }

        ///<summary>
        ///MoveDown: move the selected item down in the order.
        ///</summary>
        private void BtnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int curIndex = LstBoxOrderedList.SelectedIndex;
                // The last item is left in place because curIndex + 1 equals Count; with 3 items,
                // index 2 cannot move.
                if (curIndex + 1 < OrderedList.Count)
                {
                    var bootDevice = OrderedList[curIndex];
                    OrderedList.RemoveAt(curIndex);
                    OrderedList.Insert(curIndex + 1, bootDevice);
                    LstBoxOrderedList.SelectedIndex = curIndex + 1;
                }
            }
            catch (Exception error)
            {
                _logger.Error("Exception caught while moving an item DOWN in priority inside the listbox of ordered list.", error);
            }
        }

        ///<summary>
        ///Cancel order change.
        ///</summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        ///<summary>
        ///Save order changes.
        ///</summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The hook runs before the copy, so a subclass can rewrite the items that
                // subscribers receive.
                FinalizeOrderedListItems();
                if (OrderedListUpdated != null)
                {
                    List<String> updatedOrderedList = OrderedList.ToList();
                    OrderedListUpdated(updatedOrderedList);
                }
                this.Close();
            }
            catch (Exception error)
            {
                _logger.Error("Exception caught when user confirms the order of ordered list and OK is pressed.", error);
            }
        }

        // For child class to override when required
        protected virtual void FinalizeOrderedListItems() { }
    }
}
