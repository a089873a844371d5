/*
 * A settings tab page that a search can filter: FormFilterImp highlights the controls of its
 * SearchMap whose text matches (aqua) and gives the others back their own back color. An empty
 * search clears the highlight.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class FilterableTabPage : TabPage, IFilterableWindow
    {
        private Dictionary<object, List<string>> searchMap = new Dictionary<object, List<string>>();
        private readonly FormFilterImp filter;

        public FilterableTabPage()
        {
            filter = new FormFilterImp(this);
        }

        public Dictionary<object, List<string>> SearchMap
        {
            get { return searchMap; }
            set
            {
                searchMap = value;
                filter.BuildColorList();
            }
        }

        public void FilterItems(string searchString)
        {
            filter.FilterItems(string.IsNullOrEmpty(searchString) ? new List<object>() : SearchMatch.GetMatchingItems(searchMap, searchString));
        }
    }
}
