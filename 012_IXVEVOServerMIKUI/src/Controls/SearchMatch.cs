/*
 * The matching rule of the filterable controls: an item matches when one of its texts contains the
 * search text, ignoring case; an empty search matches every item.
 */
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UI.Controls
{
    internal static class SearchMatch
    {
        internal static List<object> GetMatchingItems(Dictionary<object, List<string>> searchMap, string searchString)
        {
            var items = new List<object>();
            if (searchMap == null)
            {
                return items;
            }
            foreach (var pair in searchMap)
            {
                if (string.IsNullOrEmpty(searchString) ||
                    pair.Value.Exists(text => text != null && text.IndexOf(searchString, System.StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    items.Add(pair.Key);
                }
            }
            return items;
        }
    }
}
