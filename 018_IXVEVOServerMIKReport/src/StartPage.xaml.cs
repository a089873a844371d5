using System.Windows.Controls;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Interaction logic for StartPage.xaml
    /// </summary>
    public partial class StartPage : UserControl
    {
        public StartPage()
        {
            InitializeComponent(); 
        }
    }
}
