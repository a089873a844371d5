using Microsoft.ConfigurationManagement.AdminConsole.Views.Common;

namespace Plugin.MibeTia.PluginDashboard
{
    /// <summary>
    /// View of the MibeTia node; its controller fills it with the dashboard page.
    /// </summary>
    public class DashboardView : OverviewBase
    {
    }
}
