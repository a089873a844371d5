/*
 * The navigation tree of a settings window. GetNodeFromKey finds a node by its key (Name) at any
 * depth. As a filterable window its SearchMap maps tree nodes to the texts of their pages;
 * FilterItems hands the matching nodes to TreeFilterImp, which shows only the branches that lead
 * to them (the full tree is kept from the first filter on and comes back for an empty search).
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class NavigationTreeView : TreeView, IFilterableWindow
    {
        private TreeFilterImp filter;

        public Dictionary<object, List<string>> SearchMap { get; set; } = new Dictionary<object, List<string>>();

        public TreeNode GetNodeFromKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            TreeNode[] found = Nodes.Find(key, true);
            return found.Length > 0 ? found[0] : null;
        }

        public void FilterItems(string searchString)
        {
            if (filter == null)
            {
                filter = new TreeFilterImp(this);
            }
            filter.FilterItems(SearchMatch.GetMatchingItems(SearchMap, searchString));
        }
    }
}
