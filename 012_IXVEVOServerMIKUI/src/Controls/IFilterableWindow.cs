/*
 * A window that a search can filter: SearchMap maps each searchable item (a control or a tree
 * node) to its texts, and FilterItems narrows the window to the items that match a search text.
 * SearchController filters the windows registered with it through this interface.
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
