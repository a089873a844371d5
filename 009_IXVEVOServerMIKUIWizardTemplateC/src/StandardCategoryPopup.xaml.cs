/*
 * Code-behind for a WPF window that does nothing beyond loading its XAML content in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for StandardCategoryPopup.xaml
    /// </summary>
    public partial class StandardCategoryPopup : Window
    {
        public StandardCategoryPopup()
        {
            InitializeComponent();
        }
    }
}
