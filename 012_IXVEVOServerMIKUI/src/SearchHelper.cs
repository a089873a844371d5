/*
 * Builds search maps from the visible text of settings tab pages and registers them with a
 * SearchController. Only FilterableTabPage tabs take part: every leaf control with non-empty Text
 * becomes a key, and its list holds that one text. InitializeSearch also links each page to the
 * navigation tree node whose key matches the page's Text or, failing that, its Name, and maps that
 * node to all of the page's leaf texts, so a search can reach tree nodes as well as controls. Each
 * map is assigned before its owner is registered.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using IXVEVO.Server.MIK.UI.Controls;

namespace IXVEVO.Server.MIK.UI
{
    public class SearchHelper
    {
        /// <summary>
        /// Goes through each tab page looking for FilterableTabPages and builds its search map
        /// </summary>
        public static void InitializeTabControlSearch(TabControl tabControl, SearchController searchController)
        {
            // Tabs of any other type are skipped and get no map.
            foreach (TabPage tabPage in tabControl.TabPages)
            {
                var filterableTabPage = tabPage as FilterableTabPage;
                if (filterableTabPage != null)
                {
                    BuildSearchMapForTabPage(filterableTabPage);
                    searchController.RegisterControl(filterableTabPage);
                }
            }
        }

        public static void InitializeSearch(TabControl tabControl, NavigationTreeView navTreeView, SearchController searchController)
        {
            // Keyed by tree node; at the end it replaces the tree view's whole SearchMap, so tabs
            // with no matching node add nothing to it.
            var fullMap = new Dictionary<object, List<string>>();
            foreach (TabPage tabPage in tabControl.TabPages)
            {
                var filterableTabPage = tabPage as FilterableTabPage;
                if (filterableTabPage != null)
                {
                    var children = new List<Control>();
                    // Leaves collected here are the source of the tree node's text list below.
                    EnumerateChildControls(tabPage, children);
                    BuildSearchMapForTabPage(filterableTabPage, children);
                    searchController.RegisterControl(filterableTabPage);

                    //see if the corresponding tree view node is available
                    TreeNode node = navTreeView.GetNodeFromKey(tabPage.Text);
                    // Text is tried first, and Name only when no node matches the Text.
                    if (node == null)
                        node = navTreeView.GetNodeFromKey(tabPage.Name);
                    if (node != null)
                    {
                        List<string> childLinks = new List<string>();
                        foreach (var control in children)
                        {
                            childLinks.Add(control.Text);
                        }
                        // Add throws ArgumentException if two tabs resolve to the same node.
                        fullMap.Add(node, childLinks);
                    }
                }
            }
            navTreeView.SearchMap = fullMap;
            searchController.RegisterControl(navTreeView);
        }

        /// <summary>
        /// Depth-first walk in Controls order that collects only leaves with non-empty Text;
        /// containers are descended into but their own Text is never taken, so a GroupBox titled
        /// Options holding a CheckBox labelled Enable yields only the CheckBox.
        /// </summary>
        public static void EnumerateChildControls(Control control,  List<Control> Children)
        {
            foreach (Control childControl in control.Controls)
            {
                if (childControl.Controls.Count == 0)
                {
                    if (childControl.Text != "")
                    {
                        Children.Add(childControl);
                    }
                }
                else
                {
                    EnumerateChildControls(childControl, Children);
                }
            }
        }

        private static void BuildSearchMapForTabPage(FilterableTabPage tabPage)
        {
            var searchMap = new Dictionary<object, List<string>>();
            ExtractAndFillChildControlTextLabels(tabPage, searchMap);
            tabPage.SearchMap = searchMap;
        }

        private static void BuildSearchMapForTabPage(FilterableTabPage tabPage, List<Control> children)
        {
            Dictionary<object, List<string>> searchMap = ExtractAndFillChildControlTextLabels(tabPage);
            tabPage.SearchMap = searchMap;
        }

        /// <summary>
        /// Recursive form of the same leaf rule as EnumerateChildControls, writing straight into
        /// the caller's map; each control is a distinct key, so Add never meets a duplicate.
        /// </summary>
        private static void ExtractAndFillChildControlTextLabels(Control control, Dictionary<object, List<string>> SearchMap)
        {
            foreach (Control childControl in control.Controls)
            {
                if (childControl.Controls.Count == 0)
                {   
                    if(childControl.Text != "")
                    {
                        var list = new List<string>();
                        list.Add(childControl.Text);
                        SearchMap.Add(childControl, list);
                    }
                }
                else
                {
                    ExtractAndFillChildControlTextLabels(childControl, SearchMap);
                }
            }
        }

        /// <summary>
        /// Returns a new map with one single-text entry for each leaf found by
        /// EnumerateChildControls.
        /// </summary>
        private static Dictionary<object, List<string>> ExtractAndFillChildControlTextLabels(Control control)
        {
            Dictionary<object, List<string>> SearchMap = new Dictionary<object, List<string>>();
            var children = new List<Control>();

            EnumerateChildControls(control, children);
            foreach (Control childControl in children)
            {
                var list = new List<string>();
                list.Add(childControl.Text);
                SearchMap.Add(childControl, list);
            }

            return SearchMap;
        }
    }
}
