using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public abstract class NavigationController : DependencyObject
    {
        public List<NavigationNode> Nodes { set; get; }

        public NavigationController()
        {
            Nodes = new List<NavigationNode>();
        }

        /// <summary>
        /// Finds the TabPage object correspoding to the node label in the TabControl
        /// </summary>
        /// <param name="tabControl">The TabControl to be searched in</param>
        /// <param name="label">The NavigationNode Label equivalent to the TabPage name</param>
        /// <returns>The TabPage object associated to the label</returns>
        public TabPage GetTabPageFromNodeLabel(System.Windows.Forms.TabControl tabControl, string label)
        {
            if (tabControl == null || label == null || (label.Length == 0)) return null;

            TabPage tabPage = null;

            try
            {
                tabPage = tabControl.TabPages[label];
            }
            catch
            {
            }

            return tabPage;
        }

        /// <summary>
        /// Searches an object of NavigationNode from the title provided
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public NavigationNode GetNodeFromTitle(string title)
        {
            NavigationNode foundNode = null;          

            return foundNode;
        }
    }
}
