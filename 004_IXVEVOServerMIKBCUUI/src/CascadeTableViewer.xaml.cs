/*
 * Window that hosts a cascade table and passes a setting definition through to it.
 */
using System.Windows;
using System.Windows.Input;
using AliasApi = IXVEVO.Manageability.BiosAlias;

namespace IXVEVO.Server.MIK.BCU.UI
{
    // Interaction logic for CascadeTableViewer.xaml
    public partial class CascadeTableViewer : Window
    {
        public AliasApi.SettingDefinition CascadeSetting
        {
            set
            {
                // The value is not stored here; the embedded table builds its rows from it as soon
                // as it is assigned.
                this.cascadeTable.CascadeSource = value;
            }
        }

        public CascadeTableViewer()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
