/*
 * Reads the node registration XML that ships beside the console view assembly, creates each node's
 * registered view class, initializes it and checks the view and controller type names it reports.
 * NameOf turns the WPF load failures into the type name, so the check also works where WPF is
 * absent. The second test checks that each node's launch string maps to its own feature type and
 * to the right action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.ConsoleView;
using IXVEVO.Server.MIK.UI.Templates.WizardTemplate;
using Microsoft.ConfigurationManagement.AdminConsole;
using Xunit;

namespace IXVEVO.ConsoleView.Tests
{
    // The console reads the node registration shipped beside 001, creates each node's view description class and asks
    // it for the view and controller types. Both derive from WPF classes, which Mono lacks: there the getters cannot be
    // compiled; the first call fails on PresentationFramework, later ones raise a TypeLoadException naming the type.
    public class ConsoleViewTests
    {
        /// <summary>
        /// CodeBase is a file URI; LocalPath turns it into a filesystem path, and the registration
        /// XML and view assemblies are looked up in that folder.
        /// </summary>
        private static readonly string ConsoleViewFolder = Path.GetDirectoryName(new Uri(typeof(MIKConsoleView).Assembly.CodeBase).LocalPath);

        // ConsoleController (WPF, not loadable here) launches the wizard with "<feature>,Create|Edit"; the feature is
        // the node's display name but for these nodes.
        private static readonly Dictionary<string, string> LaunchFeatureOf = new Dictionary<string, string>
        {
            { "Microsoft Device Guard", "Device Guard" },
            { "TPM Firmware Update", "Trusted Platform Module" },
            { "BIOS Authentication", "BIOS Password" },
            { "Presence Aware", "Time Of Flight" },
        };

        /// <summary>
        /// The root name "ConsoleNodes" replaces the serializer's default root for a List,
        /// "ArrayOfRootNodeDescription".
        /// </summary>
        private static List<RootNodeDescription> RegisteredNodes()
        {
            using (var stream = File.OpenRead(Path.Combine(ConsoleViewFolder, "MIKConsoleNodes.xml")))
            {
                return (List<RootNodeDescription>)new XmlSerializer(typeof(List<RootNodeDescription>), new XmlRootAttribute("ConsoleNodes")).Deserialize(stream);
            }
        }

        /// <summary>
        /// A first FileNotFoundException is retried once, because the retry raises a
        /// TypeLoadException that carries the type name; a second FileNotFoundException propagates.
        /// </summary>
        private static string NameOf(Func<Type> typeOf)
        {
            try
            {
                return typeOf().FullName;
            }
            catch (FileNotFoundException)
            {
                try
                {
                    return typeOf().FullName;
                }
                catch (TypeLoadException noWpf)
                {
                    // TypeName is the full name of the type that failed to load, which is what the
                    // caller compares.
                    return noWpf.TypeName;
                }
            }
            catch (TypeLoadException noWpf)
            {
                return noWpf.TypeName;
            }
        }

        [Fact]
        public void Registration_GivesEachNodeTheConsoleViewWithItsViewAndController()
        {
            var nodes = RegisteredNodes();

            // Guards against the loop passing with no nodes.
            Assert.NotEmpty(nodes);
            foreach (var node in nodes)
            {
                // Single fails on zero or on several view descriptions and returns the one
                // element.
                var view = Assert.Single(node.ViewAssemblyDescription);
                // AssemblyPath is relative to the console view folder; if the type is not found,
                // GetType returns null and CreateInstance throws.
                Type type = Assembly.LoadFrom(Path.Combine(ConsoleViewFolder, view.AssemblyPath)).GetType(view.AssemblyType);
                var consoleView = Assert.IsAssignableFrom<IConsoleView2>(Activator.CreateInstance(type));

                // The scope node carries only the display name.
                Assert.True(consoleView.TryInitialize(new ScopeNode { DisplayName = node.DisplayName }, node.ResourceAssembly, view));
                Assert.Equal("IXVEVO.Server.MIK.UI.ConsoleView.MIKView", NameOf(() => consoleView.TypeOfView));
                Assert.Equal("IXVEVO.Server.MIK.UI.ConsoleView.ConsoleController", NameOf(() => consoleView.TypeOfViewController));
            }
        }

        [Fact]
        public void EachNode_LaunchesTheWizardWithItsOwnFeatureAndTheAction()
        {
            // Collects the feature types so that two nodes mapping to one feature are caught.
            var features = new HashSet<FeatureType>();

            foreach (var node in RegisteredNodes())
            {
                // For example, "BIOS Authentication" launches "BIOS Password"; unlisted nodes use
                // their display name unchanged.
                string feature = LaunchFeatureOf.TryGetValue(node.DisplayName, out string renamed) ? renamed : node.DisplayName;
                FeatureType featureType = SCCMCustomDataHelper.GetFeatureType(feature + ",Create");

                // None means the launch string was not recognized.
                Assert.NotEqual(FeatureType.None, featureType);
                // HashSet.Add returns false on a duplicate, which fails the test with the node's
                // name.
                Assert.True(features.Add(featureType), node.DisplayName + " opens the feature of another node");
                // The feature type must not depend on the action suffix.
                Assert.Equal(featureType, SCCMCustomDataHelper.GetFeatureType(feature + ",Edit"));
                Assert.Equal(PluginActionType.CREATE, SCCMCustomDataHelper.GetActionType(feature + ",Create"));
                Assert.Equal(PluginActionType.EDIT, SCCMCustomDataHelper.GetActionType(feature + ",Edit"));
            }
        }
    }
}
