/*
 * A settings tab page that a search can filter: the controls of its SearchMap whose text matches
 * are highlighted (aqua), the others get back their own back color. An empty search clears the
 * highlight.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class FilterableTabPage : TabPage, IFilterableWindow
    {
        private Dictionary<object, List<string>> searchMap = new Dictionary<object, List<string>>();
        private readonly Dictionary<Control, Color> originalColors = new Dictionary<Control, Color>();

        public Dictionary<object, List<string>> SearchMap
        {
            get { return searchMap; }
            set
            {
                searchMap = value ?? new Dictionary<object, List<string>>();
                originalColors.Clear();
                foreach (var key in searchMap.Keys)
                {
                    var control = key as Control;
                    if (control != null)
                        originalColors[control] = control.BackColor;
                }
            }
        }

        public void FilterItems(string searchString)
        {
            foreach (var pair in originalColors)
                pair.Key.BackColor = pair.Value;
            if (string.IsNullOrEmpty(searchString))
                return;
            foreach (var item in SearchMatch.GetMatchingItems(searchMap, searchString))
            {
                var control = item as Control;
                if (control != null)
                    control.BackColor = Color.Aqua;
            }
        }
    }
}
