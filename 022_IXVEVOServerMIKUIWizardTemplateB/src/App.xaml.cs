using System.Windows;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
