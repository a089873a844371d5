using System.Windows;
using System.Windows.Controls;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// The content of the reports console node: a title, a description and a link that opens the reports window
    /// (ReportWizard) on the console's connection.
    /// </summary>
    public class Launcher : UserControl
    {
        public Launcher()
        {
            var panel = new StackPanel() { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock() { Text = Properties.Resources.MIKReportsTitle, FontSize = 18, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock() { Text = Properties.Resources.MIKReportsDescription, Margin = new Thickness(0, 5, 0, 10), TextWrapping = TextWrapping.Wrap });
            var launch = new Button() { Content = Properties.Resources.LauchDashboard, HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(10, 2, 10, 2) };
            launch.Click += (sender, e) => LaunchDashboard();
            panel.Children.Add(launch);
            Content = panel;
        }

        public ConnectionManagerBase ConnectionManager { get; set; }

        private void LaunchDashboard()
        {
            using (var wizard = new ReportWizard() { ConnectionManagerParam = ConnectionManager })
            {
                wizard.ShowDialog();
            }
        }
    }
}
