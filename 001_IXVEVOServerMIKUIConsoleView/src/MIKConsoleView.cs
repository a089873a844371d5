using System;
using System.Xml;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.AdminConsole.Views;
using Microsoft.ConfigurationManagement.AdminConsole.Views.Common;
using Microsoft.ConfigurationManagement.AdminConsole.Schema;
using System.Windows;


namespace IXVEVO.Server.MIK.UI.ConsoleView
{

    /// <summary>
    /// Console View defined to load the view base class,controller class & view assemblies.
    /// This class implements the console view interface.
    /// </summary>
    public class MIKConsoleView : IConsoleView2
    {
        /// <summary>
        /// Gets the type of the view.
        /// </summary>
        public System.Type TypeOfView
        {
            get { return typeof(MIKView); }
        }

        /// <summary>
        ///Gets the type of the view controller.
        /// </summary>
        public System.Type TypeOfViewController
        {
            get { return typeof(ConsoleController); }
        }

        /// <summary>
        /// Called if ConfigureViewAction is null 
        /// </summary>
        /// <param name="persistedConfigurationData">
        /// Configuration Data to persist the action.
        /// </param>
        /// <returns>
        /// True if configured successfully else false.
        /// </returns>
        public bool TryConfigure(ref XmlElement persistedConfigurationData)
        {
            //No configuration required for the Overview Console view
            return false;
        }

        /// <summary>
        /// Called by sdk to initialize the view.
        /// </summary>
        /// <param name="scopeNode">
        /// Current Scopenode.
        /// </param>
        /// <param name="resourceAssembly">
        /// Resource assembly description
        /// </param>
        /// <param name="viewDetail">
        /// View assembly description.
        /// </param>
        /// <returns>
        /// Always true.
        /// </returns>
        public bool TryInitialize(ScopeNode scopeNode, AssemblyDescription resourceAssembly, ViewAssemblyDescription viewDetail)
        {
            return true;
        }
    }
}
