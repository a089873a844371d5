/*
 * Hosts a multi-page policy wizard: a tree of NavigationNode2 pages, the selected page's control
 * in tabPages, and Create, Next, Previous, Save and Close buttons whose visibility follows a
 * PolicyState. Every page change goes through NavigationController.SelectedNode. A watcher
 * installed by the NavigationController setter then calls ShowSelectedNode and syncs the tree, so
 * buttons, tree clicks, arrow keys and summary edit links only set that property. When PolicyUI
 * implements ITabPageNavigationNotifier, button and mouse navigation first asks it to PostValidate
 * the page being left and PreInitialise the target, and stops if either refuses. The search box
 * highlights matching TextBlocks and sets Exclude on pages without a match, and the Previous,
 * Next, Create and arrow-key paths step over excluded pages.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.UI.Controls;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UI.Templates.WizardTemplate.Properties;
using Microsoft.VisualBasic;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFUserControls;
using WPFUserControls.Helper;
using MessageBox = System.Windows.MessageBox;

namespace IXVEVO.Server.MIK.UI.Templates.WizardTemplate
{
    /// <summary>
    /// Interaction logic for WizardTemplateControl.xaml
    /// </summary>
    public partial class WizardTemplateControl : UserControl
    {
        /// <summary>
        /// None of these registrations has a property-changed callback, so SetValue or a binding
        /// only stores the value; the extra work in the NavigationController wrapper runs only when
        /// its CLR setter is called.
        /// </summary>
        public static readonly DependencyProperty PolicyUIProperty = DependencyProperty.Register("PolicyUI", typeof(IPluginWizardUI), typeof(WizardTemplateControl));
        public static readonly DependencyProperty NavigationControllerProperty = DependencyProperty.Register("NavigationController", typeof(NavigationController2), typeof(WizardTemplateControl));
        public static readonly DependencyProperty PolicyNameProperty = DependencyProperty.Register("PolicyName", typeof(string), typeof(WizardTemplateControl));
        public static readonly DependencyProperty PolicyIconProperty = DependencyProperty.Register("PolicyIcon", typeof(System.Drawing.Image), typeof(WizardTemplateControl));
        public static readonly DependencyProperty RevokeSupportedProperty = DependencyProperty.Register("RevokeSupported", typeof(bool), typeof(WizardTemplateControl));
        /// <summary>
        /// ShowSearchBox, ShowNavigationPanel and ShowBottomPanel default to true; the other
        /// properties fall back to null or false until set.
        /// </summary>
        public static readonly DependencyProperty ShowSearchBoxProperty = DependencyProperty.Register("ShowSearchBox", typeof(bool), typeof(WizardTemplateControl), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowNavigationPanelProperty = DependencyProperty.Register("ShowNavigationPanel", typeof(bool), typeof(WizardTemplateControl), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowBottomPanelProperty = DependencyProperty.Register("ShowBottomPanel", typeof(bool), typeof(WizardTemplateControl), new PropertyMetadata(true));
        public static readonly DependencyProperty SelectedNodeProperty = DependencyProperty.Register("SelectedNode", typeof(string), typeof(WizardTemplateControl));
        /// <summary>
        /// Picks the creation branch of the wizard. ShowSelectedNode maps true to Creating/Saving
        /// and false to Editing/Updating. The Saving layout offers enforce/revoke only when it is
        /// false, and entering Deploying resets it to false.
        /// </summary>
        public bool CreatePolicy { get; set; }

        #region Properties

        /// <summary>
        /// The optional interfaces this object implements, ITabPageNavigationNotifier and
        /// ISummaryViewEditHandler, turn on page validation and summary edit links. The Save button
        /// and the summary states dereference it, so it must be set before the summary page is
        /// reached.
        /// </summary>
        public IPluginWizardUI PolicyUI
        {
            get { return (IPluginWizardUI)GetValue(PolicyUIProperty); }
            set { SetValue(PolicyUIProperty, value); }
        }

        public NavigationController2 NavigationController
        {
            get { return (NavigationController2)GetValue(NavigationControllerProperty); }
            set
            {
                // value must not be null, because GetNodeFromTitle is called on it before anything
                // is stored. The summary page is found by its localized title. Without such a
                // node, summaryView keeps its previous value and no edit handler is hooked.
                NavigationNode2 summaryPage = value.GetNodeFromTitle(Properties.Resources.SummaryTitle);

                if (summaryPage != null)
                {
                    // The summary node's PageControl is cast directly, so it must be a
                    // PluginSummaryView or an InvalidCastException is thrown here.
                    summaryView = (WPFUserControls.PluginSummaryView)summaryPage.PageControl;
                    summaryView.notifyPluginToEditSetting += new WPFUserControls.PluginSummaryView.NotifyPluginEditSetting(this.SummaryView_NotifyEditSetting);
                }

                // Neither storing the controller nor adding the watcher calls ShowSelectedNode. A
                // node already selected in the controller gets its button layout only on the next
                // SelectedNode change.
                SetValue(NavigationControllerProperty, value);

                // Next, Previous, Start and the summary's Edit link change the page by setting SelectedNode
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(NavigationController2.SelectedNodeProperty, typeof(NavigationController2))
                    .AddValueChanged(value, NavigationController_SelectedNodeChanged);
            }
        }

        /// <summary>
        /// The one place where a page change takes effect. The sender is the controller whose
        /// SelectedNode changed. A null node is ignored; otherwise the page and buttons are updated
        /// and the matching tree item is selected.
        /// </summary>
        private void NavigationController_SelectedNodeChanged(object sender, EventArgs e)
        {
            NavigationNode2 selectedNode = ((NavigationController2)sender).SelectedNode;
            if (selectedNode == null)
            {
                return;
            }

            ShowSelectedNode(selectedNode);

            TreeViewItem treeItem = FindTreeItem(treeNavigation, selectedNode);
            // The IsSelected check avoids a loop. Selecting the item raises
            // treeNavigation_SelectedItemChanged, which writes the same node back to SelectedNode,
            // and an unchanged value raises no new notification.
            if (treeItem != null && !treeItem.IsSelected)
            {
                treeItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Depth-first search over generated containers: it checks parent's own containers first,
        /// then recurses into each child container. Items whose containers have not been generated
        /// return null from ContainerFromItem, so their subtree is not searched and null can come
        /// back for a node that exists.
        /// </summary>
        private static TreeViewItem FindTreeItem(ItemsControl parent, NavigationNode2 node)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(node) is TreeViewItem item)
            {
                return item;
            }
            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem childItem
                    && FindTreeItem(childItem, node) is TreeViewItem found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Called by the summary page's edit link with a setting ID, which PolicyUI translates into
        /// the title of the page holding that setting. If PolicyUI is not an
        /// ISummaryViewEditHandler, the link has no effect.
        /// </summary>
        private void SummaryView_NotifyEditSetting(string settingId)
        {
            ISummaryViewEditHandler editServicesHandler = this.PolicyUI as ISummaryViewEditHandler;

            if (editServicesHandler != null)
            {
                string tab = editServicesHandler.GetTabPageTitleFromSettingID(settingId);
                NavigationController.SelectedNodeLabel = tab;
            }
        }

        public string PolicyName
        {
            get { return (string)GetValue(PolicyNameProperty); }
            set { SetValue(PolicyNameProperty, value); }
        }

        public System.Drawing.Image PolicyIcon
        {
            get { return (System.Drawing.Image)GetValue(PolicyIconProperty); }
            set { SetValue(PolicyIconProperty, value); }
        }

        /// <summary>
        /// Plain CLR flag, not a dependency property. When true, ResizeWindow stretches the control
        /// to MaxWidth and MaxHeight on load and on every size change.
        /// </summary>
        public bool PreferredMaxSize
        {
            get { return preferredMaxSize; }
            set { preferredMaxSize = value; }
        }

        public bool RevokeSupported
        {
            get { return (bool)GetValue(RevokeSupportedProperty); }
            set { SetValue(RevokeSupportedProperty, value); }
        }

        public bool ShowSearchBox
        {
            get { return (bool)GetValue(ShowSearchBoxProperty); }
            set { SetValue(ShowSearchBoxProperty, value); }
        }

        public bool ShowNavigationPanel
        {
            get { return (bool)GetValue(ShowNavigationPanelProperty); }
            set { SetValue(ShowNavigationPanelProperty, value); }
        }

        public bool ShowBottomPanel
        {
            get { return (bool)GetValue(ShowBottomPanelProperty); }
            set { SetValue(ShowBottomPanelProperty, value); }
        }

        /// <summary>
        /// Exposes the XAML status panel so the hosting code can write to it.
        /// </summary>
        public WPFUserControls.StatusPanel StatusPanel { get { return statusPanel; } }

        internal PolicyState PolicyState
        {
            get { return currentPolicyState; }
            set
            {
                // UpdatePolicyState runs only on an actual change, and before the field is
                // updated. For example, moving between two ordinary pages while editing assigns
                // Editing twice, so only ShowSelectedNode's own button logic runs. Summary data is
                // likewise reloaded only when Saving or Updating is entered from another state.
                if (currentPolicyState != value)
                {
                    UpdatePolicyState(value);
                }

                currentPolicyState = value;
            }
        }

        #endregion
        #region Events

        internal delegate void SavePolicyHandler();
        /// <summary>
        /// Raised by the Save button after PolicyUI.IsRevoked has been set; with no subscriber
        /// nothing is saved.
        /// </summary>
        internal event SavePolicyHandler SavePolicy;

        internal delegate void ClosePolicyWindowHandler();
        /// <summary>
        /// Raised by the Close button, which is shown in the Deploying state; the control itself
        /// closes nothing.
        /// </summary>
        internal event ClosePolicyWindowHandler ClosePolicy;

        #endregion
        /// <summary>
        /// Read only by ResizeWindow; false keeps the size that layout gives.
        /// </summary>
        private bool preferredMaxSize = false;


        /// <summary>
        /// Starts as Editing, so a first assignment of Editing runs no UpdatePolicyState. The
        /// buttons keep their XAML visibility until ShowSelectedNode adjusts them.
        /// </summary>
        private PolicyState currentPolicyState = PolicyState.Editing;

        /// <summary>
        /// Set by the NavigationController setter when a summary node exists. While it is null,
        /// Saving and Updating skip the summary refresh.
        /// </summary>
        WPFUserControls.PluginSummaryView summaryView = null;
        public string SelectedNode
        {
            get { return (string)GetValue(SelectedNodeProperty); }
            set { SetValue(SelectedNodeProperty, value); }
        }

        public WizardTemplateControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the bottom-bar layout for a state. Hidden keeps a button's space in the layout
        /// while Collapsed removes it, so Creating and Editing keep room for Next, Save and Close
        /// but drop the enforce/revoke options. ShowSelectedNode may change Create, Next and
        /// Previous afterwards.
        /// </summary>
        private void UpdatePolicyState(PolicyState newState)
        {
            switch (newState)
            {
                case PolicyState.Creating:
                    {
                        btnCreatePolicy.Visibility = Visibility.Visible;
                        btnNext.Visibility = Visibility.Hidden;
                        btnSavePolicy.Visibility = Visibility.Hidden;
                        btnClose.Visibility = Visibility.Hidden;
                        optEnforce.Visibility = Visibility.Collapsed;
                        optRevoke.Visibility = Visibility.Collapsed;
                        break;
                    }
                case PolicyState.Editing:
                    {
                        btnCreatePolicy.Visibility = Visibility.Visible;
                        btnNext.Visibility = Visibility.Hidden;
                        btnSavePolicy.Visibility = Visibility.Hidden;
                        btnClose.Visibility = Visibility.Hidden;
                        optEnforce.Visibility = Visibility.Collapsed;
                        optRevoke.Visibility = Visibility.Collapsed;
                        break;
                    }
                case PolicyState.Saving:
                    {
                        btnCreatePolicy.Visibility = Visibility.Hidden;
                        btnNext.Visibility = Visibility.Hidden;
                        btnSavePolicy.Visibility = Visibility.Visible;
                        btnClose.Visibility = Visibility.Hidden;
                    
                        // Enforce and revoke are offered only when saving an existing policy; a
                        // new policy hides them.
                        if (CreatePolicy.Equals(false))
                        {
                            optEnforce.Visibility = Visibility.Visible;
                            optRevoke.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            optEnforce.Visibility = Visibility.Collapsed;
                            optRevoke.Visibility = Visibility.Collapsed;
                        }

                        // Reloads the summary list from the plugin when this state is entered, so
                        // edits made on earlier pages show up there.
                        if (summaryView != null)
                        {
                            summaryView.SummaryDataList = PolicyUI.SummaryPageData;
                        }

                        break;
                    }
                // Unlike Saving, this state shows enforce/revoke and refreshes the summary
                // whatever CreatePolicy is.
                case PolicyState.Updating:
                    {
                        btnNext.Visibility = Visibility.Hidden;
                        btnCreatePolicy.Visibility = Visibility.Hidden;
                        btnSavePolicy.Visibility = Visibility.Visible;
                        btnClose.Visibility = Visibility.Hidden;
                        optEnforce.Visibility = Visibility.Visible;
                        optRevoke.Visibility = Visibility.Visible;
                        if (summaryView != null)
                        {
                            summaryView.SummaryDataList = PolicyUI.SummaryPageData;
                        }
                        break;
                        
                    }
                case PolicyState.Deploying:
                     // Deploying shows only Close and leaves the enforce/revoke options as they
                     // were. Clearing CreatePolicy makes a later summary visit use Updating
                     // instead of Saving.
                     CreatePolicy = false;
                     btnCreatePolicy.Visibility = Visibility.Hidden;
                     btnNext.Visibility = Visibility.Hidden;
                     btnSavePolicy.Visibility = Visibility.Hidden;
                     btnClose.Visibility = Visibility.Visible;
                    break;

            }
        }

        private void tabPages_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public bool Unmange
        {
            // Write-only: true checks Revoke and false checks Enforce. btnSavePolicy_Click later
            // copies optRevoke into PolicyUI.IsRevoked.
            set
            {
                optRevoke.IsChecked = value;
                optEnforce.IsChecked = !value;
            }
        }

        private void wizardTemplateControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies the preferred size once the control has loaded, then logs the resulting
            // size.
            ResizeWindow();
            LogService.GetInstance().Info(string.Format("Window width = {0}, Height = {1}", this.Width, this.Height));
          
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Moves back one visible page. Unlike Next, the page being left is validated before
            // the target is looked up. Any exception in this path is swallowed by the empty catch.
            try
            {
                var tvitem = (TreeViewItem)(treeNavigation.ItemContainerGenerator.ContainerFromIndex(treeNavigation.Items.CurrentPosition));

                ITabPageNavigationNotifier notifier = this.PolicyUI as ITabPageNavigationNotifier;

                if (notifier != null)
                {
                    string message;

                    // A false result keeps the user on the current page. A non-empty message is
                    // shown with PolicyName as the caption; an empty one cancels without a
                    // message.
                    if (!notifier.PostValidate(NavigationController.SelectedNode.Title, out message))
                    {
                        if (!string.IsNullOrEmpty(message))
                        {
                            System.Windows.MessageBox.Show(message, this.PolicyName);
                        }

                        return;
                    }
                }

                var previousNode = NavigationController.GetPreviousNode();
                //If this node already excluded, for example if user has search for a 
                //specific tab, then below code will help user to go to previous tab to which
                //user has searched for
                while (previousNode != null)
                {
                    if (previousNode.Exclude)
                    {
                        previousNode = NavigationController.GetPreviousNode(previousNode);                        
                    }
                    else
                    {
                        break;
                    }
                }

                if (previousNode != null)
                {
                    if (notifier != null)
                    {
                        // PreInitialise lets the plugin prepare or refuse the target page; a
                        // refusal cancels without a message.
                        if (!notifier.PreInitialise(previousNode.Title))
                        {
                            return;
                        }
                    }

                    NavigationController.SelectedNode = previousNode;
                }
            }
            catch { }
        }
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            var tvitem = (TreeViewItem)(treeNavigation.ItemContainerGenerator.ContainerFromIndex(treeNavigation.Items.CurrentPosition));

            // The target is found first, so with no visible next page the click returns without
            // validating. Example: with pages A, B, C, B excluded by search and A selected,
            // GetNextNode gives B. B is excluded, so GetNextNode(B) gives C. A is post-validated,
            // C is pre-initialised, then C is selected.
            var nextNode = NavigationController.GetNextNode();
            //If this node already excluded, for example if user has search for a 
            //specific tab, then below code will help user to go to next tab to which
            //user has searched for
            while (nextNode != null)
            {
                if (nextNode.Exclude)
                {
                    nextNode = NavigationController.GetNextNode(nextNode);
                }
                else
                {
                    break;
                }
            }

            if (nextNode == null)
            {
                return;
            }

            ITabPageNavigationNotifier notifier = this.PolicyUI as ITabPageNavigationNotifier;

            if (notifier != null)
            {
                string message;
                if (!notifier.PostValidate(NavigationController.SelectedNode.Title, out message))
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        System.Windows.MessageBox.Show(message, this.PolicyName);
                    }

                    return;
                }

                if (!notifier.PreInitialise(nextNode.Title))
                {
                    return;
                }
            }

            NavigationController.SelectedNode = nextNode;
        }


        private void treeNavigation_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs before the TreeView handles the click. It walks up the visual tree from the
            // clicked element to its TreeViewItem, and clicks outside any item are left alone.
            DependencyObject originalSource = e.OriginalSource as DependencyObject;

            while (originalSource != null
                && !(originalSource is TreeViewItem))
            {
                originalSource = System.Windows.Media.VisualTreeHelper.GetParent(originalSource);
            }

            TreeViewItem tvitem = originalSource as TreeViewItem;

            if (tvitem == null)
            {
                return;
            }

            ITabPageNavigationNotifier notifier = this.PolicyUI as ITabPageNavigationNotifier;

            if (notifier != null)
            {
                string message;
                // Setting Handled on this preview event stops the TreeView from selecting the
                // clicked item, so a failed validation or a refused PreInitialise keeps the
                // current page. Clicking the item that is already selected is validated too.
                if (!notifier.PostValidate(NavigationController.SelectedNode.Title, out message))
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        System.Windows.MessageBox.Show(message, this.PolicyName);
                    }

                    e.Handled = true;
                    return;
                }

                // The item's DataContext is its NavigationNode2; if it is not one, only the
                // validation above applies.
                NavigationNode2 navigationNode = tvitem.DataContext as NavigationNode2;

                if (navigationNode != null
                    && !notifier.PreInitialise(navigationNode.Title))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void treeNavigation_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Replaces the TreeView's own arrow-key handling. Down on the summary page and Up on a
            // page with no previous node are swallowed; otherwise the next or previous
            // non-excluded node is selected. This path calls neither PostValidate nor
            // PreInitialise.
            if (e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Up)
            {
                if ((NavigationController.SelectedNode.PageControl == summaryView && e.Key == System.Windows.Input.Key.Down) ||
                    (NavigationController.GetPreviousNode(NavigationController.SelectedNode) == null && e.Key == System.Windows.Input.Key.Up))
                {
                    e.Handled = true;
                    return;
                }

                NavigationNode2 nodeToSelect = e.Key == System.Windows.Input.Key.Down ? GetVisibleNode(true) : GetVisibleNode(false);
                NavigationController.SelectedNode = nodeToSelect;
                e.Handled = true;
            }
        }
        //pick visible node that need to selected on key up or down
        private NavigationNode2 GetVisibleNode(bool nextNodeFlag)
        {
            // Starts from the no-argument GetNextNode or GetPreviousNode. While the candidate is
            // excluded, it asks for that candidate's neighbour in the same direction. The result
            // is the first non-excluded node, or null.
            var nodeToSelect = nextNodeFlag ? NavigationController.GetNextNode() : NavigationController.GetPreviousNode();

            while (nodeToSelect != null)
            {
                if (nodeToSelect.Exclude)
                {
                    nodeToSelect = nextNodeFlag ? NavigationController.GetNextNode(nodeToSelect) : NavigationController.GetPreviousNode(nodeToSelect);
                }
                else
                {
                    break;
                }
            }
            return nodeToSelect;
        }

        //Function take case when last visited node is not next of the target node
        //so call post validation function to take validation action while clicking any previous tab    
        private void PostValidationOfSelectedPage()
        {
            // Shows the plugin's message when the current page fails PostValidate. Nothing is
            // returned, so this can inform the user but cannot block navigation.
            ITabPageNavigationNotifier notifier = this.PolicyUI as ITabPageNavigationNotifier;

            if (notifier != null)
            {
                string message;
                if (!notifier.PostValidate(NavigationController.SelectedNode.Title, out message))
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        System.Windows.MessageBox.Show(message, this.PolicyName);
                    }

                    return;
                }
            }
        }

        private void treeNavigation_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                                                                                                          
        }

        private void btnSavePolicy_Click(object sender, RoutedEventArgs e)
        {
            // Copies the revoke choice into PolicyUI before raising SavePolicy, so save handlers
            // read the current choice.
            PolicyUI.IsRevoked = optRevoke.IsChecked.Value;

            SavePolicy?.Invoke();
        }

        private void treeNavigation_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A click in the tree selects the node; the SelectedNode watcher shows its page
            if (e.NewValue is NavigationNode2 selectedNode)
            {
                // A NewValue that is not a NavigationNode2, such as null when the selection is
                // cleared, is ignored.
                NavigationController.SelectedNode = selectedNode;
            }
        }

        private void ShowSelectedNode(NavigationNode2 selectedNode)
        {
            // Shows a page and arranges the buttons for it. The state is assigned first because
            // UpdatePolicyState resets the buttons, and the per-page rules below must win.
            // Example: when editing and moving from the first page to the second, the state stays
            // Editing and prevNode is the first page, so Create is hidden and Next and Previous
            // are shown. Errors are logged, not rethrown.
            try
            {
                // The summary page is recognised by its localized title, the same resource the
                // NavigationController setter uses.
                if (selectedNode.Title == Properties.Resources.SummaryTitle)
                {
                    PolicyState = CreatePolicy ? PolicyState.Saving : PolicyState.Updating;
                    btnNext.Visibility = Visibility.Hidden;
                }
                else
                {
                    PolicyState = CreatePolicy ? PolicyState.Creating : PolicyState.Editing;
                }

                var prevNode = NavigationController.GetPreviousNode(selectedNode);
                if (prevNode == null)
                {
                    // On the first page the Create button serves as the start button, labelled for
                    // editing or creating. In Saving or Updating its label is left unchanged.
                    if (PolicyState == PolicyState.Editing)
                        btnCreatePolicy.Content = Properties.Resources.EditPolicyStr;
                    else if (PolicyState == PolicyState.Creating)
                        btnCreatePolicy.Content = Properties.Resources.CreatePolicy;

                    btnCreatePolicy.Visibility = Visibility.Visible;
                }
                else
                {
                    // On a summary page that has earlier pages, the Save layout from
                    // UpdatePolicyState is kept.
                    if (selectedNode.Title != Properties.Resources.SummaryTitle)
                    {
                        btnCreatePolicy.Visibility = Visibility.Hidden;
                        btnNext.Visibility = Visibility.Visible;
                    }
                }

                if (prevNode == null)
                {
                    btnPrevious.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btnPrevious.Visibility = Visibility.Visible;

                }

                // The page switch is made by selecting the node's PageControl in tabPages.
                tabPages.SelectedItem = selectedNode.PageControl;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ClosePolicy?.Invoke();
        }

        private void searchBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Rebuilds search highlighting and the Exclude flags that the navigation methods use
            // to skip pages. Matching uses Strings.InStr with CompareMethod.Text, which ignores
            // case and returns the 1-based position of the match, or 0 when absent; for example
            // InStr("Port number", "port") returns 1.
            var searchText = searchBox.Text;
          
            // Empty or whitespace-only text clears the search. Highlighting is removed from every
            // page and from every top-level node's children. Those children and all top-level
            // nodes are included again, except that a top-level node titled Deploy keeps its
            // Exclude value.
            if(string.IsNullOrEmpty(searchBox.Text) || string.IsNullOrWhiteSpace(searchBox.Text))
            {
                foreach (NavigationNode2 parentControl in NavigationController.Nodes)
                {
                    foreach (TextBlock fetchTextBlock in SearchHelper2.FindVisualChildren<TextBlock>(parentControl.PageControl as UserControl))
                    {
                        SearchHelper2.GetOriginalBackground(fetchTextBlock);
                    }
                    
                    if (parentControl.Children != null)
                    {
                        foreach (NavigationNode2 childNodeItem in parentControl.Children)
                        {
                            childNodeItem.Exclude = false;
                            foreach (TextBlock fetchTextBlock in SearchHelper2.FindVisualChildren<TextBlock>(childNodeItem.PageControl))
                            {
                                SearchHelper2.GetOriginalBackground(fetchTextBlock);
                            }
                        }
                    }

                    if (parentControl.Title != "Deploy")
                    {
                        parentControl.Exclude = false;
                    }
                }
            }
            else
            {
                foreach (NavigationNode2 parentControl in NavigationController.Nodes)
                {
                    // i ends as the match position of the last matching TextBlock on the parent's
                    // own page, or 0 when that page has no match. It only decides whether the
                    // parent stays visible.
                    int i = 0;
                    foreach (UIElement fetchTextBlock in SearchHelper2.FindVisualChildren<UIElement>(parentControl.PageControl as UserControl))
                    {
                        if (fetchTextBlock is TextBlock)
                        {
                            int found = Strings.InStr((fetchTextBlock as TextBlock).Text, searchBox.Text, Microsoft.VisualBasic.CompareMethod.Text);
                            if (found != 0)
                            {
                                SearchHelper2.HighLightControlText(fetchTextBlock, searchBox.Text);
                            }
                            else
                            {
                                SearchHelper2.GetOriginalBackground(fetchTextBlock);
                            }
                            if (found != 0)
                                i = found;
                        }
                    }
                    if (parentControl.Children != null)
                    {
                        int cntExcludeNodeCnt = 0;
                        foreach (NavigationNode2 childNodeItem in parentControl.Children)
                        {
                            var childNodeItemPageControl = childNodeItem.PageControl as UserControl;
                            // A child page with no matching TextBlock is counted and hidden. The
                            // page currently shown cannot be hidden, so its highlighting is
                            // stripped instead.
                            if (IsSearchStringAbsent(childNodeItemPageControl, searchText))
                            {
                                {
                                    cntExcludeNodeCnt += 1;

                                    if (NavigationController.SelectedNode.Title != childNodeItem.Title)
                                    {
                                        childNodeItem.Exclude = true;
                                    }
                                    else
                                    {
                                        GetOriginalBackgroundOfSelectedNode(childNodeItem);
                                    }

                                }
                            }
                            else
                            {
                                // A matching child is included again, and each of its matching
                                // TextBlocks is highlighted.
                                foreach (UIElement fetchTextBlock in SearchHelper2.FindVisualChildren<UIElement>(childNodeItem.PageControl))
                                {
                                    if (fetchTextBlock is TextBlock)
                                    {

                                        if (Strings.InStr((fetchTextBlock as TextBlock).Text, searchBox.Text, Microsoft.VisualBasic.CompareMethod.Text) != 0)
                                        {
                                            if (childNodeItem.Exclude)
                                            {
                                                childNodeItem.Exclude = false;
                                            }

                                            SearchHelper2.HighLightControlText(fetchTextBlock, searchBox.Text);
                                        }
                                        else
                                        {
                                            SearchHelper2.GetOriginalBackground(fetchTextBlock);
                                        }
                                    }
                                }
                            }
                        }
                        // A parent is hidden only when every child lacked a match and its own page
                        // had none, and never while it is the selected page. Example: with 3
                        // children all absent and i = 0, the parent is hidden; one matching child
                        // keeps it visible.
                        if (cntExcludeNodeCnt == parentControl.Children.Count && i == 0)
                        {
                            if (NavigationController.SelectedNode.Title != parentControl.Title)
                            {
                                parentControl.Exclude = true;
                            }
                        }
                        else
                        {
                            parentControl.Exclude = false;
                        }
                    }
                    else if (parentControl.Title != "Deploy")
                    {
                       


                        // Childless top-level nodes other than Deploy are shown only when their
                        // own page contains the text.
                        if (!IsSearchStringAbsent(parentControl.PageControl as UserControl, searchText))
                        {
                            foreach (UIElement fetchTextBlock in SearchHelper2.FindVisualChildren<UIElement>(parentControl.PageControl))
                            {
                                if (fetchTextBlock is TextBlock)
                                {
                                    if (Strings.InStr((fetchTextBlock as TextBlock).Text, searchBox.Text, Microsoft.VisualBasic.CompareMethod.Text) != 0)
                                    {
                                        SearchHelper2.HighLightControlText(fetchTextBlock, searchBox.Text);
                                    }
                                    else
                                    {
                                        SearchHelper2.GetOriginalBackground(fetchTextBlock);
                                    }
                                }
                            }

                            parentControl.Exclude = false;
                        }
                        else
                        {
                            parentControl.Exclude = true;
                        }
                    }                    
                }
            }
        }

        public static void GetOriginalBackgroundOfSelectedNode(NavigationNode2 parentControl)
        {
            // Removes highlighting by replacing a TextBlock's inlines with one plain run of its
            // text. TextBlocks that carry a Tag, or whose templated parent carries one, are
            // skipped and keep their inlines. Any exception stops the walk and is ignored.
            try
            {
                foreach (UIElement fetchTextBlock in SearchHelper2.FindVisualChildren<UIElement>(parentControl.PageControl))
                {
                    if (fetchTextBlock is TextBlock)
                    {
                        TextBlock textblock = fetchTextBlock as TextBlock;
                        if (textblock.Tag != null)
                            continue;
                        if (textblock.TemplatedParent != null)
                        {
                        if (((FrameworkElement)(textblock.TemplatedParent)).Tag != null)
                            continue;
                        }
                        string s = textblock.Text;
                        textblock.Inlines.Clear();
                        textblock.Inlines.Add(s);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        public bool IsSearchStringAbsent(UserControl pageControl, string searchText)
        {
            // Returns true only when the page has at least one TextBlock and none contains the
            // text, stopping at the first match. A page with no TextBlocks returns false and so
            // counts as matching. Example: searching "port" over "Name" then "Port", "Name" sets
            // true, "Port" matches, and the result is false.
            bool status = false;
            foreach (UIElement fetchTextBlock in SearchHelper2.FindVisualChildren<UIElement>(pageControl))
            {
                if (fetchTextBlock is TextBlock)
                {
                    if (Strings.InStr((fetchTextBlock as TextBlock).Text, searchText, Microsoft.VisualBasic.CompareMethod.Text) != 0)
                    {
                        status = false;
                        break;
                    }
                    else
                    {
                            status = true;
                    }
                }
            }

            return status;
        }

        private void btnCreatePolicy_Click(object sender, RoutedEventArgs e)
        {
            // The start button on the first page. It follows the same steps as btnNext_Click: find
            // the next non-excluded node, return if there is none, post-validate the current page,
            // pre-initialise the target, then select it.
            var tvitem = (TreeViewItem)(treeNavigation.ItemContainerGenerator.ContainerFromIndex(treeNavigation.Items.CurrentPosition));

            var nextNode = NavigationController.GetNextNode();
            //If this node already excluded, for example if user has search for a 
            //specific tab, then below code will help user to go to next tab to which
            //user has searched for
            while (nextNode != null)
            {
                if (nextNode.Exclude)
                {
                    nextNode = NavigationController.GetNextNode(nextNode);
                }
                else
                {
                    break;
                }
            }

            if (nextNode == null)
            {
                return;
            }

            ITabPageNavigationNotifier notifier = this.PolicyUI as ITabPageNavigationNotifier;

            if (notifier != null)
            {
                string message;
                if (!notifier.PostValidate(NavigationController.SelectedNode.Title, out message))
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        System.Windows.MessageBox.Show(message, this.PolicyName);
                    }

                    return;
                }

                if (!notifier.PreInitialise(nextNode.Title))
                {
                    return;
                }
            }

            NavigationController.SelectedNode = nextNode;
        }

        private void optEnforce_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ResizeWindow()
        {
            // Acts only when preferredMaxSize is set. Both Loaded and SizeChanged call it, so the
            // maximum size is applied again after every resize.
            if (preferredMaxSize)
            {
                this.Height = MaxHeight;
                this.Width = MaxWidth;
            }
        }

        private void wizardTemplateControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Applies the preferred size again, then logs the current and maximum size.
            ResizeWindow();
            LogService.GetInstance().Info(string.Format("Window width = {0}, Height = {1}", this.Width, this.Height));
            LogService.GetInstance().Info(string.Format("Window max width = {0}, max Height = {1}", this.MaxWidth, this.MaxHeight));
        }
    }

    /// <summary>
    /// ShowSelectedNode chooses among the first four values, based on CreatePolicy and whether the
    /// summary page is shown. It never chooses Deploying, which must be assigned through
    /// PolicyState.
    /// </summary>
    internal enum PolicyState
    {
        Creating,
        Editing,
        Saving,
        Updating,
        Deploying,
    }
}
