/*
 * A window that a search can filter: SearchMap maps each searchable item (a control or a tree
 * node) to its texts, and FilterItems narrows the window to the items that match a search text.
 * It is declared in namespace IXVEVO.Server.MIK.UI (where SearchController uses it) but lives in
 * this assembly, because FilterableTabPage and NavigationTreeView implement it and the UI
 * assembly already references this one.
 */
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UI
{
    public interface IFilterableWindow
    {
        Dictionary<object, List<string>> SearchMap { get; set; }

        void FilterItems(string searchString);
    }
}
