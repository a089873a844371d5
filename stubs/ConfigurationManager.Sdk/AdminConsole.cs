// Stand-in for the Configuration Manager console framework (Microsoft.ConfigurationManagement.AdminConsole and its
// .Schema, .Views, .Views.Common, .Actions, .AdminUI.WinFormsPlugins namespaces): plain bases and description types
// that the console would fill in; a host or test sets the connection and scope node.
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace Microsoft.ConfigurationManagement.AdminConsole
{
    /// <summary>A console dialog: a Windows Forms form that the console hands its connection and form data.</summary>
    public class SmsCustomDialog : System.Windows.Forms.Form
    {
        public ConnectionManagerBase ConnectionManager { get; set; }
        public string CustomFormData { get; set; }
        public string Title { get => Text; set => Text = value; }
    }

    public class ScopeNode
    {
        public string DisplayName { get; set; }
        public object SnapIn { get; set; }
    }

    /// <summary>An action on a node; EnabledCheck names the static method of AssemblyType that the console asks whether the action is enabled.</summary>
    public class ActionDescription : AssemblyDescription
    {
        public string EnabledCheck { get; set; }
    }

    public class AssemblyDescription
    {
        public string AssemblyPath { get; set; }
        public string AssemblyType { get; set; }
    }

    public class ViewAssemblyDescription : AssemblyDescription { }

    public class NodeImagesDescription
    {
        public string ImageResourceName { get; set; }
        public AssemblyDescription ResourceAssembly { get; set; }
    }

    public class NodeDescription : ICloneable
    {
        public object Clone() { return MemberwiseClone(); }
    }

    public class RootNodeDescription : NodeDescription
    {
        public string DisplayName { get; set; }
        public string DisplayDescription { get; set; }
        public Guid NamespaceGuid { get; set; }
        public string NodeId { get; set; }
        public NodeImagesDescription ImagesDescription { get; set; }
        public AssemblyDescription ResourceAssembly { get; set; }
        public List<ViewAssemblyDescription> ViewAssemblyDescription { get; set; }
        public List<ActionDescription> ActionDescription { get; set; }
    }

    public class NodeNavigationAliasDescription
    {
        public string AliasName { get; set; }
        public string NodePath { get; set; }
        public NodeDescription NodeDescription { get; set; }
    }

    public class SmsSnapInBase
    {
        public List<NodeNavigationAliasDescription> NavigationNodeDescriptions { get; } = new List<NodeNavigationAliasDescription>();
    }

    public interface IConsoleView2
    {
        Type TypeOfView { get; }
        Type TypeOfViewController { get; }
        bool TryConfigure(ref System.Xml.XmlElement persistedConfigurationData);
        bool TryInitialize(ScopeNode scopeNode, AssemblyDescription resourceAssembly, ViewAssemblyDescription viewDetail);
    }
}
namespace Microsoft.ConfigurationManagement.AdminConsole.Schema { internal class NamespaceMarker { } }
namespace Microsoft.ConfigurationManagement.AdminConsole.Actions { internal class NamespaceMarker { } }
namespace Microsoft.ConfigurationManagement.AdminConsole.AdminUI.WinFormsPlugins { internal class NamespaceMarker { } }

namespace Microsoft.ConfigurationManagement.AdminConsole.Views.Common
{
    public class OverviewBase : System.Windows.Controls.UserControl { }

    public class OverviewControllerBase : System.Windows.Controls.ContentControl
    {
        public Microsoft.ConfigurationManagement.AdminConsole.ScopeNode ScopeNode { get; set; }
        public ConnectionManagerBase ConnectionManager { get; set; }
    }
}
