/*
 * How one kind of window applies a search result: FilterItems gets the items (tree nodes or
 * controls) that matched and narrows or highlights the window to them.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.UI
{
    public interface IWindowFilterImp
    {
        void FilterItems(List<Object> ItemList);
    }
}
