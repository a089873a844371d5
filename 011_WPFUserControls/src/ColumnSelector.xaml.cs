/*
 * Column chooser: check boxes grouped and sorted by Category, two-way bound so that ticking a box
 * writes IsEnabled into the caller's ColumnSelection objects. Ok stays false unless the OK button
 * is clicked, which also closes a Window that holds this control directly as its content.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for ColumnSelector.xaml
    /// </summary>
    public partial class ColumnSelector
    {
        public static readonly DependencyProperty ColumnSelectionsProperty =
            DependencyProperty.Register("ColumnSelections", typeof(List<ColumnSelection>), typeof(ColumnSelector));

        public List<ColumnSelection> ColumnSelections
        {
            get { return (List<ColumnSelection>)GetValue(ColumnSelectionsProperty); }
            set
            {
                this.SetValue(ColumnSelectionsProperty, value);

                ICollectionView view = CollectionViewSource.GetDefaultView(ColumnSelections);
                view.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                view.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
            }
        }

        public bool Ok { get; private set; }

        public ColumnSelector()
        {
            this.InitializeComponent();
            this.Ok = false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Ok = true;
            Window window = Parent as Window;
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
