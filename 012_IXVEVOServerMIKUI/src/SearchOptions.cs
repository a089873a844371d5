/*
 * Runs one search string across several registered windows, and filters a TreeView down to the
 * nodes a search matched. SearchController forwards the string to each registered window in
 * registration order. TreeFilterImp keeps a hidden clone of the tree's nodes, taken at
 * construction. Each filter call rebuilds a working copy from that clone, prunes it, and replaces
 * the visible tree's nodes with clones of the result, so earlier filters never shrink later ones.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI
{
    public class SearchController
    {
        private List<IFilterableWindow> Targets;

        public SearchController()
        {
            Targets = new List<IFilterableWindow>();
        }

        public void RegisterControl(IFilterableWindow Control)
        {
            // There is no duplicate check, so a window registered twice is filtered twice, and
            // each UnregisterControl call drops only one entry.
            Targets.Add(Control);
        }

        public void UnregisterControl(IFilterableWindow Control)
        {
            Targets.Remove(Control);
        }

        public void Filter(String SearchString)
        {
            foreach (var Target in Targets)
            {
                Target.FilterItems(SearchString);
            }
        }
    }

    public class TreeFilterImp : IWindowFilterImp
    {
        private readonly TreeView Tree;
        TreeView HiddenTree = null;
        TreeView HiddenTree2 = null;

        /// <summary>
        /// These are the nodes of the hidden trees: OriginalNodes is the snapshot from
        /// construction, and FilteredNodes is the working copy pruned by each FilterItems call.
        /// </summary>
        TreeNodeCollection OriginalNodes;
        TreeNodeCollection FilteredNodes;


        #region "Methods"

        public TreeFilterImp(TreeView tree)
        {
            this.Tree = tree;
            this.HiddenTree = new TreeView();
            this.HiddenTree.Hide();
            this.HiddenTree2 = new TreeView();
            this.HiddenTree2.Hide();

            OriginalNodes = HiddenTree.Nodes;
            FilteredNodes = HiddenTree2.Nodes;

            // The snapshot is taken only here, so nodes added to the visible tree later are
            // dropped by the next filter.
            CopyTreeNodes(Tree.Nodes, ref OriginalNodes);
        }

        public void FilterItems(List<Object> ItemList)
        {
            CopyTreeNodes(OriginalNodes, ref FilteredNodes);

            // Decrementing i after a removal keeps the index on the node that slid into the
            // removed node's place.
            for (Int32 i = 0; i < FilteredNodes.Count; i++)
            {
                var Node = FilteredNodes[i];

                if (TestAndRemoveNode(Node, ItemList))
                {
                    i--;
                }
            }

            CopyFilteredCollection(Tree, FilteredNodes);
        }

        /// <summary>
        /// Copies the TreeView nodes to a local TreeNodeCollection object
        /// </summary>
        /// <param name="Source">The TreeNodeCollection whose nodes are copied.</param>
        /// <param name="Destination">A TreeNodeCollection collection that receives clones of the nodes.</param>
        private void CopyTreeNodes(TreeNodeCollection Source, ref TreeNodeCollection Destination)
        {
            Destination.Clear();

            foreach (var Node in Source)
            {
                // Clone copies the whole subtree, and a node can belong to only one tree, so
                // clones are added rather than the source nodes.
                var NodeObject = (TreeNode)((TreeNode)Node).Clone();
                Destination.Add(NodeObject);
            }
        }

        private void CopyFilteredCollection(TreeView tree, TreeNodeCollection nodes)
        {
            tree.Nodes.Clear();

            foreach (var Node in nodes)
            {
                var NodeObject = (TreeNode)((TreeNode)Node).Clone();
                tree.Nodes.Add(NodeObject);
            }
        }

        /// <summary>
        /// Prunes bottom-up and returns true if the node itself was removed. A leaf stays only if
        /// its Name matches an item. A parent stays if any child survives, or if all children were
        /// removed but its own Name matches. For example, parent A with leaves a1 and a2, and a
        /// match only on a2, keeps A and a2.
        /// </summary>
        private bool TestAndRemoveNode(TreeNode node, List<Object> ItemList)
        {
            if (node.Nodes.Count == 0)
            {
                //  This node is a leaf node

                if (!IsNodeValid(node, ItemList))
                {
                    node.Remove();
                    return true;
                }

                return false;
            }


            //  This node has childs to iterate over

            for (Int32 i = 0; i < node.Nodes.Count; i++)
            {
                var Node = node.Nodes[i];
                if (TestAndRemoveNode(Node, ItemList))
                {
                    i--;
                }
            }

            //  If we have removed all children, then decide what to do with this node
            if (node.Nodes.Count != 0)
            {
                return false;
            }

            if (IsNodeValid(node, ItemList))
            {
                return false;
            }

            node.Remove();

            return true;
        }

        private bool IsTopNode(TreeNode node)
        {
            if (node.Parent == null)
            {
                return true;
            }

            return false;
        }

        private bool IsNodeValid(TreeNode node, List<Object> ItemList)
        {
            // Items are cast to TreeNode and compared by Name only, and the first match ends the
            // search.
            foreach (TreeNode Item in ItemList)
            {
                if (Item.Name == node.Name)
                {
                    return true;
                }
            }

            return false;
        }


        #endregion
    }
}
