/*
 * The navigation tree of a settings window. GetNodeFromKey finds a node by its key (Name) at any
 * depth. As a filterable window its SearchMap maps tree nodes to the texts of their pages;
 * FilterItems shows only the branches that lead to a matching node (the full tree is kept from
 * the first filter on and comes back for an empty search).
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class NavigationTreeView : TreeView, IFilterableWindow
    {
        private List<TreeNode> allNodes;

        public Dictionary<object, List<string>> SearchMap { get; set; } = new Dictionary<object, List<string>>();

        public TreeNode GetNodeFromKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            TreeNode[] found = Nodes.Find(key, true);
            return found.Length > 0 ? found[0] : null;
        }

        public void FilterItems(string searchString)
        {
            if (allNodes == null)
            {
                allNodes = new List<TreeNode>();
                foreach (TreeNode node in Nodes)
                    allNodes.Add((TreeNode)node.Clone());
            }

            var matches = new HashSet<string>();
            foreach (var item in SearchMatch.GetMatchingItems(SearchMap, searchString))
            {
                var node = item as TreeNode;
                if (node != null)
                    matches.Add(node.Name);
            }

            BeginUpdate();
            Nodes.Clear();
            foreach (var node in allNodes)
            {
                var copy = (TreeNode)node.Clone();
                if (string.IsNullOrEmpty(searchString) || Keep(copy, matches))
                    Nodes.Add(copy);
            }
            ExpandAll();
            EndUpdate();
        }

        /// <summary>
        /// Removes the children that lead to no match; a node is kept when it matches or keeps a child.
        /// </summary>
        private static bool Keep(TreeNode node, HashSet<string> matches)
        {
            for (int i = node.Nodes.Count - 1; i >= 0; i--)
            {
                if (!Keep(node.Nodes[i], matches))
                    node.Nodes.RemoveAt(i);
            }
            return node.Nodes.Count > 0 || matches.Contains(node.Name);
        }
    }
}
