/*
 * Shows column check boxes grouped and sorted by Category, two-way bound so that ticking a box
 * writes IsChecked straight into the caller's RecommendationColumnSelection objects. Ok stays
 * false unless the OK button is clicked, which also closes a Window that holds this control
 * directly as its content.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for SelectRecommendationColums.xaml
    /// </summary>
    public partial class SelectRecommendationColums
    {
        #region Dependency Properties
        public static readonly DependencyProperty RecommendationColumnSelectionsProperty =
            DependencyProperty.Register("RecommendationColumnSelections", typeof(List<RecommendationColumnSelection>),
            typeof(SelectRecommendationColums));
        #endregion

        #region Properties
        public List<RecommendationColumnSelection> RecommendationColumnSelections
        {
            get { return (List<RecommendationColumnSelection>)GetValue(RecommendationColumnSelectionsProperty); }
            // Grouping and sorting are added only when this CLR setter runs; a value that arrives
            // through a binding or SetValue skips this code.
            set
            {
                this.SetValue(RecommendationColumnSelectionsProperty, value);
                
                ICollectionView view = CollectionViewSource.GetDefaultView(RecommendationColumnSelections);
                view.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                view.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
            }
        }

        public bool Ok { get; private set; }
        #endregion

        #region Constructors
        public SelectRecommendationColums()
        {
            this.InitializeComponent();
            this.Ok = false;
        }
        #endregion
        #region Events Handler
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Ok = true;
            // Parent is a Window only when this control is that window's Content; in any other
            // host nothing closes, but Ok is still true.
            Window window = Parent as Window;
            if (window != null)
            {
                window.Close();
            }
        }
        #endregion

       
    }
}
