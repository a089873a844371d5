using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.ConsoleView;
using IXVEVO.Server.MIK.UI.Templates.WizardTemplate;
using Microsoft.ConfigurationManagement.AdminConsole;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace IXVEVO.ConsoleView.Tests
{
    // ConsoleController is a WPF ContentControl and cannot be loaded under Mono, so its switches (display name ->
    // launch string, display name -> description) are read from its compiled code and the results are fed to the
    // wizard's own parser and to 001's own resources.
    public class ConsoleViewTests
    {
        private static readonly Assembly ConsoleViewAssembly = typeof(MIKConsoleView).Assembly;
        private static readonly string ConsoleViewPath = new Uri(ConsoleViewAssembly.CodeBase).LocalPath;

        private static List<RootNodeDescription> RegisteredNodes()
        {
            string path = Path.Combine(Path.GetDirectoryName(ConsoleViewPath), "MIKConsoleNodes.xml");
            using (var stream = File.OpenRead(path))
            {
                return (List<RootNodeDescription>)new XmlSerializer(typeof(List<RootNodeDescription>), new XmlRootAttribute("ConsoleNodes")).Deserialize(stream);
            }
        }

        // For a method holding `switch (ScopeNode.DisplayName)`: case label -> the first string or property getter of its branch.
        private static Dictionary<string, string> SwitchMap(string methodName)
        {
            var module = ModuleDefinition.ReadModule(ConsoleViewPath);
            var method = module.GetType("IXVEVO.Server.MIK.UI.ConsoleView.ConsoleController").Methods.Single(m => m.Name == methodName);
            var map = new Dictionary<string, string>();
            foreach (var instruction in method.Body.Instructions)
            {
                var call = instruction.Next;
                var branch = call?.Next;
                if (instruction.OpCode != OpCodes.Ldstr || !(call.Operand is MethodReference equality) || equality.Name != "op_Equality"
                    || (branch.OpCode != OpCodes.Brtrue && branch.OpCode != OpCodes.Brtrue_S))
                {
                    continue;
                }
                for (var target = (Instruction)branch.Operand; target != null; target = target.Next)
                {
                    if (target.OpCode == OpCodes.Ldstr) { map[(string)instruction.Operand] = (string)target.Operand; break; }
                    if (target.Operand is MethodReference getter && getter.Name.StartsWith("get_") && getter.DeclaringType.Name == "Resources")
                    {
                        map[(string)instruction.Operand] = getter.Name.Substring(4);
                        break;
                    }
                }
            }
            return map;
        }

        [Fact]
        public void Registration_NamesTheConsoleViewOfThisAssembly_OncePerFeature()
        {
            var nodes = RegisteredNodes();

            Assert.NotEmpty(nodes);
            Assert.Equal(nodes.Count, nodes.Select(n => n.DisplayName).Distinct().Count());
            foreach (var view in nodes.SelectMany(n => n.ViewAssemblyDescription))
            {
                Assert.Equal(Path.GetFileName(ConsoleViewPath), view.AssemblyPath);
                Type type = ConsoleViewAssembly.GetType(view.AssemblyType);
                Assert.NotNull(type);
                var consoleView = Assert.IsAssignableFrom<IConsoleView2>(Activator.CreateInstance(type));
                Assert.True(consoleView.TryInitialize(new ScopeNode(), null, view));
            }
        }

        [Theory]
        [InlineData("ConsoleViewCtrl_CreatePolicyButtonClicked", "CREATE")]
        [InlineData("ConsoleViewCtrl_EditPolicyButtonClicked", "EDIT")]
        public void EachNode_LaunchesTheWizardWithAFeatureAndActionItParses(string handler, string action)
        {
            var launchNames = SwitchMap(handler);

            foreach (var node in RegisteredNodes())
            {
                Assert.True(launchNames.TryGetValue(node.DisplayName, out string pageToLoad), node.DisplayName + " has no launch name");
                Assert.Equal(action, SCCMCustomDataHelper.GetActionType(pageToLoad).ToString());
                Assert.NotEqual(FeatureType.INVALID_POLICY, SCCMCustomDataHelper.GetFeatureType(pageToLoad));
            }
        }

        [Fact]
        public void EachNode_ShowsItsDescriptionFromTheResources()
        {
            var descriptions = SwitchMap("GetDispalyNameAndDisplayDescription");

            foreach (var node in RegisteredNodes())
            {
                Assert.True(descriptions.TryGetValue(node.DisplayName, out string resourceName), node.DisplayName + " has no description");
                var text = (string)typeof(IXVEVO.Server.MIK.UI.ConsoleView.Properties.Resources).GetProperty(resourceName).GetValue(null);
                Assert.False(string.IsNullOrWhiteSpace(text), resourceName);
            }
        }
    }
}
