/*
 * Keeps a plugin wizard's page navigation tree: top-level NavigationNode2 items in an observable
 * collection, each with optional children, plus a flat list of page controls gathered as nodes are
 * added. The current selection lives in a WPF dependency property so bindings can follow it, and
 * it can also be read or set by title through SelectedNodeLabel. Next and previous moves walk
 * top-level nodes and their direct children in depth-first order, relying on each child's Parent
 * link, which nothing here assigns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public class NavigationController2 : NavigationController
    {
        /// <summary>
        /// Hides the base list, so nodes added to the base Nodes are neither traversed nor searched
        /// here.
        /// </summary>
        public new ObservableCollection<NavigationNode2> Nodes { set; get; }
        /// <summary>
        /// Page controls in insertion order; the tabbed plugin base reads its count as PagesCount
        /// and walks it to move data between pages and dictionaries.
        /// </summary>
        public List<Control> PageControls { get; }
        
        /// <summary>
        /// Registered without metadata, so the selection defaults to null until set.
        /// </summary>
        public static readonly DependencyProperty SelectedNodeProperty =
            DependencyProperty.Register("SelectedNode", typeof(NavigationNode2), typeof(NavigationController2));

        public NavigationNode2 SelectedNode
        {
            get
            {
                return (NavigationNode2)GetValue(SelectedNodeProperty);
            }
            set
            {
                SetValue(SelectedNodeProperty, value);
            }
        }
        /// <summary>
        /// Empty string when nothing is selected; assigning a title that matches no node clears the
        /// selection to null.
        /// </summary>
        public String SelectedNodeLabel
        {
            get
            {
                if(SelectedNode == null) return "";
                return SelectedNode.Title;
            }
            set
            {
                NavigationNode2 selectedNode = GetNodeFromTitle(value);
                SelectedNode = selectedNode;
            }
        }
        public NavigationController2()
        {
            Nodes =  new ObservableCollection<NavigationNode2>();
            // Only this initial collection is subscribed; a collection assigned later through the
            // Nodes setter does not feed PageControls.
            Nodes.CollectionChanged +=Nodes_CollectionChanged;
            PageControls = new List<Control>();
        }
        
        private void Nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add is handled, and only the first new item with the children it already has;
            // removals, resets and children added afterward leave PageControls unchanged.
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                NavigationNode2 newNavigationNode = e.NewItems[0] as NavigationNode2;
                PageControls.Add(newNavigationNode.PageControl);
                if(newNavigationNode.Children!=null)
                {
                    foreach(NavigationNode2 child in newNavigationNode.Children)
                        if(child.PageControl != null)PageControls.Add(child.PageControl);
                }
            }
        }
        
        public NavigationNode2 GetNextNode()
        {
            NavigationNode2 currentNode = SelectedNode;
            return GetNextNode(currentNode);
        }
        /// <summary>
        /// To fetch the next node for the navigationNode passed
        /// </summary>
        /// <param name="givenNode">Node to be searched with</param>
        /// <returns>Return the next NavigationNode2 corresponding to the one passed, or null if there are no further Navigation Nodes</returns>
        public NavigationNode2 GetNextNode(NavigationNode2 givenNode)
        {
            NavigationNode2 node = givenNode;
            if(node == null)
                return null;

            // Depth-first order: with top-level nodes A (children a1, a2) and B, A gives a1, a1
            // gives a2, a2 falls through to the top level and gives B, and B gives null.
            if(node.Children != null && node.Children.Count > 0)
            {
                return node.Children[0];
            }
            else if(node.Parent != null)
            {
                int nodeIndex = node.Parent.Children.IndexOf(node);
                nodeIndex++;
                if(nodeIndex < node.Parent.Children.Count)
                    return node.Parent.Children[nodeIndex];
                else
                {
                    // Last child reached, so continue with the top-level node after the parent.
                    nodeIndex = Nodes.IndexOf(node.Parent);
                    nodeIndex++;
                    if(nodeIndex < Nodes.Count)
                        return Nodes[nodeIndex];
                    else
                        return null;
                }
            }
            else
            {
                int nodeIndex = Nodes.IndexOf(node);
                nodeIndex++;
                if(nodeIndex < Nodes.Count)
                    return Nodes[nodeIndex];
                else
                    return null;
            }
            
        }
        public NavigationNode2 GetPreviousNode()
        {
            NavigationNode2 currentNode = SelectedNode;
            return GetPreviousNode(currentNode);
        }
        /// <summary>
        /// To fetch the previous node for the navigationNode passed
        /// </summary>
        /// <param name="givenNode">NavigationNode2 to be searched with</param>
        /// <returns>Returns the previous NavigationNode2 corresponding to the one passed, or null if there are no prior nodes</returns>
        public NavigationNode2 GetPreviousNode(NavigationNode2 givenNode)
        {
            NavigationNode2 node = givenNode;
            if(node == null)
                return null;

            if(node.Parent != null)
            {
                // Mirror of the forward walk: a2 gives a1, and a1 gives its parent A.
                int nodeIndex = node.Parent.Children.IndexOf(node);
                nodeIndex--;
                if(nodeIndex >= 0)
                    return node.Parent.Children[nodeIndex];
                else
                {
                    return node.Parent;
                }
            }
            else
            {
                int nodeIndex = Nodes.IndexOf(node);
                nodeIndex--;
                if(nodeIndex >= 0)
                {
                    NavigationNode2 previousNode = Nodes[nodeIndex];
                    // Stepping back onto a top-level node lands on its last child, so B gives a2
                    // in the example above; a childless node is returned itself.
                    if(previousNode.Children != null && previousNode.Children.Count > 0) return previousNode.Children[previousNode.Children.Count - 1];
                    else return previousNode;
                }
                else
                    return null;
            }
        
        }

        /// <summary>
        /// Searches an object of NavigationNode2 from the title provided
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public new NavigationNode2 GetNodeFromTitle(string title)
        {
            NavigationNode2 foundNode = null;
            // Searches each top-level subtree in turn, depth-first, so with duplicate titles the
            // first one met wins; as this hides the base method, calls through a
            // NavigationController reference run the base version instead.
            foreach (NavigationNode2 node in Nodes)
            {
                foundNode = SearchNode(node, title);
                if(foundNode != null) break;
            }

            return foundNode;
        }

        private NavigationNode2 SearchNode(NavigationNode2 root, string title)
        {
            NavigationNode2 foundNode = null;
            // Checks the node before its children and returns the first match found below it; null
            // when the subtree has no match.
            if(root.Title == title)
                return root;
            else
            {
                if(root.Children != null)
                {
                    foreach(NavigationNode2 node in root.Children)
                    {
                        foundNode = SearchNode(node, title);
                        if(foundNode != null) return foundNode;
                    }
                }
                return null;
            }
        }
    }
}
