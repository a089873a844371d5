/*
 * Tells the console which view and controller types to build for the node; it reports no
 * configuration step and accepts any node without using the arguments.
 */
using System;
using System.Xml;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.AdminConsole.Schema;

namespace Plugin.MibeTia.PluginDashboard
{
    /// <summary>
    /// Console view of the per-collection MibeTia node (named by CollectionReport).
    /// </summary>
    public class DashboardDescription : IConsoleView2
    {
        public Type TypeOfView => typeof(DashboardView);

        public Type TypeOfViewController => typeof(DashboardController);

        public bool TryConfigure(ref XmlElement persistedConfigurationData)
        {
            return false;
        }

        public bool TryInitialize(ScopeNode scopeNode, AssemblyDescription resourceAssembly, ViewAssemblyDescription viewDetail)
        {
            return true;
        }
    }
}
