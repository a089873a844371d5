using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.AdminConsole.Schema;
using System;
using System.Xml;

namespace IXVEVO.Server.MIK.Report
{
    public class MIKReportConsoleView : IConsoleView2
    {
        /// <summary>
        /// Gets the type descriptor for the view.
        /// </summary>
        /// <value>The type descriptor for the view.</value>
        public Type TypeOfView
        {
            get
            {
                return typeof(MIKReportView);
            }
        }

        /// <summary>
        /// Gets the type descriptor for the view controller.
        /// </summary>
        /// <value>The type descriptor for the view controller.</value>
        public Type TypeOfViewController
        {
            get
            {
                return typeof(ReportController);
            }
        }

        /// <summary>
        /// Tries to configure the specified resource.
        /// </summary>
        /// <param name="persistedConfigurationData">Serialized configuration data of the resource that was previously configured. The caller ensures that this method is called on the thread that has instantiated the user interface, and COM is in an STA so that this function can call the user interface directly. Please note that the extensions to the XML element is in arbitary XML, not contorlled by Configuration Manager schema. You can store whatever you want to be persisted here.</param>
        /// <returns>If the resource was configured, the return value is true. If canceled, the return value is false.</returns>
        /// <exception cref="T:System.InvalidOperationException">Unable to display configuration dialog for the resource. The exception message details the failure.</exception>
        public bool TryConfigure(ref XmlElement persistedConfigurationData)
        {
            return false;
        }

        /// <summary>
        /// Is used by the console to let the view initialize itself before the actual view is shown to user. If this returns false, it means the extension is not fully initialized and would cause exceptions anywhere in the application if the view is allowed to be created. Hence the node will be skipped and the rest of the nodes will be loaded.
        /// </summary>
        /// <param name="scopeNode">The scope node associated with this extension.</param>
        /// <param name="resourceAssembly">The resource assembly description class as defined in console extension schema config file (ConsoleDefinition.xml)</param>
        /// <param name="viewDetail">The view detail description as defined in console extension schema config file (ConsoleDefinition.xml).</param>
        public bool TryInitialize(ScopeNode scopeNode, AssemblyDescription resourceAssembly, ViewAssemblyDescription viewDetail)
        {
            return true;
        }
    }
}
