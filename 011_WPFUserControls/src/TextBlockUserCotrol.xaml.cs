/*
 * Shows the label texts of a feature group (a Helper.FeatureGroupData given as DataContext):
 * the first line bold, the others as description.
 */
using System.Windows.Controls;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for TextBlockUserCotrol.xaml
    /// </summary>
    public partial class TextBlockUserCotrol : UserControl
    {
        public TextBlockUserCotrol()
        {
            InitializeComponent();
        }
    }
}
