/*
 * Adds one custom navigation node to the Configuration Manager admin console snap-in, modelled on
 * its existing "MembersOfCollection" navigation entry. IsEnabled, the action's enable check,
 * delegates to AddDynamicNodeNavigation, which sets up Serilog if needed, consults a static flag
 * and the snap-in's list, and appends a cloned and re-branded alias built by
 * CreateNodeNavigationAliasDescription. The result tells whether the node is present: true when
 * added or already there, false when the snap-in or template is missing or anything throws.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.AdminConsole.Schema;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Plugin.MibeTia.CollectionDashboard;
using Serilog;

namespace Plugin.MibeTia.CollectionDashboard
{
    public class CollectionReport
    {
        /// <summary>
        /// Static, so shared by every call in the process; set only after a successful add, so a
        /// failed attempt is retried on the next IsEnabled call.
        /// </summary>
        private static bool _dynamicNodeNavigationAdded = false;
        /// <summary>
        /// The action is enabled exactly when the node exists after the attempt; sender, action and
        /// resultObject are not used.
        /// </summary>
        public static bool IsEnabled(object sender, ScopeNode scopeNode, ActionDescription action, ResultObjectBase resultObject)
        {
            return AddDynamicNodeNavigation(scopeNode);
        }

        /// <summary>
        /// Works on a clone of the template's node description rather than editing it in place, and
        /// keeps the template's NodePath so the new node sits at the same navigation location while
        /// its names, IDs, icon, resources and view assembly come from this plugin.
        /// </summary>
        private static NodeNavigationAliasDescription CreateNodeNavigationAliasDescription(NodeNavigationAliasDescription nodeNavMembersOfCollection)
        {
            RootNodeDescription rootNodeDescription = (RootNodeDescription)nodeNavMembersOfCollection.NodeDescription.Clone();
            rootNodeDescription.DisplayDescription = "MELDANOR: ##SUB:Name##";
            rootNodeDescription.DisplayName = "MELDANOR: ##SUB:Name##";
            rootNodeDescription.NamespaceGuid = new Guid("{8e3ee577-5585-49ed-a275-2f6e8dbef72d}");
            rootNodeDescription.NodeId = "959ff31d-8150-4e36-8469-626ccf8e1712";
            rootNodeDescription.ImagesDescription = new NodeImagesDescription { ImageResourceName = "MibeTiaIcon", ResourceAssembly = new AssemblyDescription { AssemblyPath = "Plugin.MibeTia.dll", AssemblyType = "Plugin.MibeTia.Properties.Resources.resources" } };
            rootNodeDescription.ResourceAssembly = new AssemblyDescription { AssemblyPath = "Plugin.MibeTia.dll", AssemblyType = "Plugin.MibeTia.Properties.Resources.resources" };
            rootNodeDescription.ViewAssemblyDescription = new List<ViewAssemblyDescription>
            {
                new ViewAssemblyDescription
                {
                    AssemblyPath = "Plugin.MibeTia.dll",
                    AssemblyType = "Plugin.MibeTia.PluginDashboard.DashboardDescription"
                }
            };
            // AliasName must equal the nodeAlias checked in AddDynamicNodeNavigation, or that
            // existence check cannot find this entry.
            return new NodeNavigationAliasDescription { AliasName = "aaaa6f84-77c1-4375-8262-658bac34b5bc", NodePath = nodeNavMembersOfCollection.NodePath, NodeDescription = rootNodeDescription };
        }

        private static bool AddDynamicNodeNavigation(ScopeNode scopeNode)
        {
            string nodeAlias = "aaaa6f84-77c1-4375-8262-658bac34b5bc";
            // Logging is initialised lazily here so the Log calls below have a sink.
            if (!SerilogInitialize.IsLogExist()) { SerilogInitialize.SerilogInit("PatchAssistantLog.log"); }
            try
            {
                if (_dynamicNodeNavigationAdded != true)
                {
                    if (scopeNode.SnapIn is SmsSnapInBase smsSnapIn)
                    {
                        // Checked apart from the flag because the list belongs to the snap-in;
                        // when it already holds the alias this returns true without setting the
                        // flag.
                        if (smsSnapIn.NavigationNodeDescriptions.Find(x => x.AliasName == nodeAlias) == null)
                        {
                            // The collection-members entry is the template; without it nothing is
                            // added and false is returned.
                            NodeNavigationAliasDescription nodeNavMembersOfCollection = smsSnapIn.NavigationNodeDescriptions.Find(x => x.AliasName == "MembersOfCollection");
                            if (nodeNavMembersOfCollection != null)
                            {
                                smsSnapIn.NavigationNodeDescriptions.Add(CreateNodeNavigationAliasDescription(nodeNavMembersOfCollection));
                                _dynamicNodeNavigationAdded = true;
                                Log.Information("Successfully added the dynamic node");
                                return true;
                            }
                            else
                            {
                                Log.Error("There are no members for this collection");
                                return false;
                            }
                        }
                        else
                        {
                            Log.Information("Dynamic node with same name already exists so not adding it again.");
                            return true;
                        }
                    }
                    else
                    {
                        Log.Information("The scope of the Admin console is missing due to connection error");
                        return false;
                    }
                }
                else
                {
                    Log.Information("Dynamic node already exist so not adding it again.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }
    }
}
