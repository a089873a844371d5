/*
 * Abstract tree node base holding a parent link, child list and display title.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public abstract class NavigationNode
    {
        public NavigationNode Parent { set; get; }
        public List<NavigationNode> Children { set; get; }
        public String Title { set; get; }
    }
}
