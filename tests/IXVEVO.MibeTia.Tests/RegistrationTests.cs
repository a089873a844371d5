/*
 * Loads the console registration file that sits beside the plug-in assembly and checks that it
 * points into that assembly. The single action's enabled check is called through a delegate built
 * from its type and method names and adds a per-collection node to the snap-in. The plug-in node's
 * view type is then created and initialised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Plugin.MibeTia;
using Xunit;

namespace IXVEVO.MibeTia.Tests
{
    /// <summary>
    /// The console's way in: the registration file beside Plugin.MibeTia.dll, read into the console's description types.
    /// </summary>
    public class RegistrationTests
    {
        [Fact]
        public void Registration_CollectionActionAddsTheCollectionNode_AndThePluginNodeShowsTheDashboard()
        {
            var assembly = typeof(ScriptAndServerCommunicator).Assembly;
            // CodeBase gives a URI, so it is turned into a local path to find the XML file in the
            // same folder.
            string dll = new Uri(assembly.CodeBase).LocalPath;
            List<RootNodeDescription> nodes;
            using (var stream = File.OpenRead(Path.Combine(Path.GetDirectoryName(dll), "MibeTiaNodes.xml")))
            {
                nodes = (List<RootNodeDescription>)new XmlSerializer(typeof(List<RootNodeDescription>), new XmlRootAttribute("ConsoleNodes")).Deserialize(stream);
            }

            // The console asks the action's enabled-check on a collection; the check adds the per-collection node.
            var action = nodes.SelectMany(n => n.ActionDescription).Single();
            Assert.Equal(Path.GetFileName(dll), action.AssemblyPath);
            // Binds by name to a static method with exactly this signature; a wrong type or method
            // name in the XML makes the test fail here.
            var isEnabled = (Func<object, ScopeNode, ActionDescription, ResultObjectBase, bool>)Delegate.CreateDelegate(
                typeof(Func<object, ScopeNode, ActionDescription, ResultObjectBase, bool>), assembly.GetType(action.AssemblyType, true), action.EnabledCheck);
            var snapIn = new SmsSnapInBase();
            // The snap-in starts with one MembersOfCollection alias; the node the check adds is
            // read as the last entry.
            snapIn.NavigationNodeDescriptions.Add(new NodeNavigationAliasDescription { AliasName = "MembersOfCollection", NodeDescription = new RootNodeDescription() });
            Assert.True(isEnabled(null, new ScopeNode { SnapIn = snapIn }, action, null));
            var collectionNode = (RootNodeDescription)snapIn.NavigationNodeDescriptions.Last().NodeDescription;
            Assert.StartsWith("MELDANOR: ", collectionNode.DisplayName);

            // The plug-in node (no collection prefix, so its controller shows the summary) names the same view.
            var pluginNode = nodes.Single(n => n.ViewAssemblyDescription.Any());
            Assert.DoesNotContain("MELDANOR: ", pluginNode.DisplayName);
            var view = pluginNode.ViewAssemblyDescription.Single();
            Assert.Equal(collectionNode.ViewAssemblyDescription.Single().AssemblyType, view.AssemblyType);
            Assert.Equal(Path.GetFileName(dll), view.AssemblyPath);
            var consoleView = Assert.IsAssignableFrom<IConsoleView2>(Activator.CreateInstance(assembly.GetType(view.AssemblyType, true)));
            // The view must accept a scope node named like the plug-in node.
            Assert.True(consoleView.TryInitialize(new ScopeNode { DisplayName = pluginNode.DisplayName }, null, view));
        }
    }
}
