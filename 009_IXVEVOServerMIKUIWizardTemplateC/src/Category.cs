/*
 * Models one node of a selectable category tree: a group whose state comes from its children, a
 * standard or custom watched item with optional persistence settings, or an option item. Children
 * are held in an ActualObservableCollection, and selection flows both ways. Setting IsSelected
 * pushes the value down through SelectedChanged, while ChildSelectedChanged recomputes the
 * parent's tri-state value from its children with EvaluateChildren. Insert and Remove keep that
 * value, the remaining-items text and the add-button flag in step with the child count. Nested
 * ICommand classes open modal popups to add or edit custom items and to edit a standard item's
 * persistence values, or clear those values after confirmation.
 */
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using System;
using System.IO;
using System.Windows.Forms;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.ViewModel;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.ViewModels;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public sealed class Category : PropertyChangedBase
    {
        /// <summary>
        /// Passing null for the selection makes the constructor derive it from the children, so a
        /// group starts checked, unchecked or indeterminate to match them; it has an empty Id and
        /// no parent.
        /// </summary>
        public static Category CreateGroup(string name, IEnumerable<Category> children)
        {
            return new Category(Guid.Empty, name, null, false, children, null);
        }

        public static Category CreateItem(Guid id, string name, bool isSelected, bool ifInstalled,
            bool showStandardItemEditButton, Persistence persistence = null, string generationTag = null)
        {
            return new Category(id, name, isSelected, ifInstalled, null, null, null, null, null, null, showStandardItemEditButton, persistence, generationTag);
        }

        public static Category CreateItem(Guid id, string name, string path, string publisher, bool isSelected, Category parent, Persistence persistence = null)
        {
            // This overload, used for custom items, sets the parent link that DeleteCommand and
            // EditCommand depend on, and reuses the name as Description.
            return new Category(id, name, isSelected, false, null, null, parent, path, publisher, name, persistence: persistence);
        }

        public static Category CreateItem(Guid id, string name, bool isSelected, bool ifInstalled, IEnumerable<Category> children, string generationTag = null)
        {
            return new Category(id, name, isSelected, ifInstalled, children, null, generationTag: generationTag);
        }

        public static Category CreateOptionItem(string name, bool isSelected, OptionItem optionItem)
        {
            // Passing the OptionItem lets the constructor set Option from its group name.
            return new Category(Guid.Empty, name, isSelected, false, null, optionItem);
        }

        /// <summary>
        /// Every factory method ends here; parent and persistence values are copied only when
        /// supplied, otherwise Parent stays null and the persistence members keep their default
        /// values.
        /// </summary>
        private Category(Guid id, string name, bool? isSelected, bool ifInstalled, IEnumerable<Category> children,
            IItem watchedItemComponents, Category parent = null, string path = null, string publisher = null,
            string description = null, bool showStandardItemEditButton = false, Persistence persistence = null, string generationTag = null)
        {
            Id = id;
            Name = name;
            Path = path;
            Publisher = publisher;
            Description = description;
            IfInstalled = ifInstalled;
            ShowStandardItemEditButton = showStandardItemEditButton;
            _showGenerationTag = true;
            GenerationTag = generationTag;

            if (parent != null)
            {
                _parent = parent;
            }

            if (persistence != null)
            {
                PersistenceEnabled = persistence.Enabled;
                DownloadUrlForPersistence = persistence.DownloadUrl;
                InstallerFileName = persistence.InstallerFilename;
                InstallerPublisher = persistence.InstallerPublisher;
                InstallCommand = persistence.InstallerCommand;
                // The backing field is written directly, so no change notification is raised
                // during construction.
                _isPersistenceCustomized = persistence.IsCustom;
            }

            // Children is filled from this copy, so later Insert and Remove change Children but
            // leave m_Children as it was at construction.
            m_Children = children == null ? new List<Category>() : new List<Category>(children);
            Children = new ActualObservableCollection<Category>(m_Children);
            Children.CollectionChanged += Children_CollectionChanged;
            
            // This becomes the baseline that CanSave compares against; for a group whose children
            // are [true, false], EvaluateChildren returns null, so the group starts indeterminate.
            m_WasSelected = isSelected ?? EvaluateChildren(Children);
            m_IsSelected = m_WasSelected;
            // This is computed here too because filling Children at construction raises no
            // CollectionChanged, so the handler below has not run yet.
            RemainingItemsText = string.Format(Resources.Custom_Items_Remaining,
               Constants.CustomItemsLimit - Children.Count);
            // Each child's property change makes this node re-evaluate its own selection in
            // ChildSelectedChanged.
            foreach (var category in m_Children)
                category.PropertyChanged += ChildSelectedChanged;
            EnableAddCustomCategoryButton = Children.Count < Constants.CustomItemsLimit;
            if (watchedItemComponents != null)
            {
                // The exact runtime type is compared, so a subclass of OptionItem would not set
                // the option fields.
                if (watchedItemComponents.GetType() == typeof (OptionItem))
                {
                    OptionsGroupName = (watchedItemComponents as OptionItem).GroupName;
                    // A non-blank group name marks the node as an option; EvaluateChildren then
                    // treats it as selected, and SelectedChanged never overwrites it.
                    Option = !string.IsNullOrEmpty(OptionsGroupName.Trim());
                }
                WatchedItemComponents = watchedItemComponents;
            }
            _addCommand = new AddCategoryCommand(this);
            _deleteCommand = new DeleteCategoryCommand(this);
            _editCommand = new EditCategoryCommand(this);
            _editStandardItemCommand = new EditStandardCategoryCommand(this);
            _resetStandardPersistenceCommand = new ResetStandardPersistenceCommand(this);
        }

        /// <summary>
        /// When a CollectionChanged is raised, RemainingItemsText and EnableAddCustomCategoryButton are updated
        /// </summary>
        void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RemainingItemsText = string.Format(Resources.Custom_Items_Remaining,
                Constants.CustomItemsLimit - Children.Count);
            EnableAddCustomCategoryButton = Children.Count < Constants.CustomItemsLimit;
        }

        /// <summary>
        /// Walks the subtree depth first and returns true at the first node whose selection differs
        /// from its construction-time value, so a change anywhere below makes every ancestor report
        /// true.
        /// </summary>
        public bool CanSave()
        {
            if (m_WasSelected != m_IsSelected)
            {
                return true;
            }

            foreach (var category in Children)
            {
                if (category.CanSave())
                {
                    return true;
                }
            }

            return false;
        }

        public Guid Id { get; }

        public string Name { get; set; }
        public string Path { get; set; }
        public string Publisher { get; set; }

        public bool PersistenceEnabled { get; set; }
        public string DownloadUrlForPersistence { get; set; }
        public string InstallerFileName { get; set; }
        public string InstallCommand { get; set; }
        public string InstallerPublisher { get; set; }
        public string Description { get; }
        public bool IfInstalled { get; }

        public string GenerationTag { get; }

        public bool IsPersistenceCustomized
        {
            get
            {
                return _isPersistenceCustomized;
            }
            set
            {
                _isPersistenceCustomized = value;
                // ShowPersistenceReset is derived from this flag, so its change is announced as
                // well.
                NotifyPropertyChanged("IsPersistenceCustomized");
                NotifyPropertyChanged("ShowPersistenceReset");
            }
        }

        public bool ShowStandardItemEditButton
        {
            get { return _showStandardItemEditButton; }
            set
            {
                // ShowPersistenceReset also depends on this flag, so bindings to it are refreshed
                // here.
                _showStandardItemEditButton = value;
                NotifyPropertyChanged("ShowStandardItemEditButton");
                NotifyPropertyChanged("IsPersistenceCustomized");
                NotifyPropertyChanged("ShowPersistenceReset");
            }
        }

        public bool ShowWatchItemGenerationTag
        {
            get { return _showGenerationTag; }
            set
            {
                _showGenerationTag = value;
                NotifyPropertyChanged("ShowWatchItemGenerationTag");
            }
        }  

        /// <summary>
        /// True only for an item that shows the standard edit button and whose persistence values
        /// were customized.
        /// </summary>
        public bool ShowPersistenceReset
        { 
            get
            {
                return ShowStandardItemEditButton && IsPersistenceCustomized;
            }
        }

        public bool? IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                // Assigning the value already held does nothing, so nothing is pushed to the
                // children and no notification is raised.
                if (value == m_IsSelected)
                    return;

                // Null is never stored through the setter; for example, setting null while the
                // value is true stores false and unchecks every non-option child.
                m_IsSelected = value ?? false;
                SelectedChanged();
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        public string OptionsGroupName { get; }

        public bool Option { get; }

        public Category Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
        public IItem WatchedItemComponents { get; }
        public ActualObservableCollection<Category> Children { get; set; }
        public string RemainingItemsText
        {
            get
            {
                return _remainingItemsText;
            }
            set
            {
                _remainingItemsText = value;
                NotifyPropertyChanged("RemainingItemsText");
            }
        }
        public bool EnableAddCustomCategoryButton
        {
            get
            {
                return _enableAddCustomCategoryButton;
            }
            set
            {
                _enableAddCustomCategoryButton = value;
                NotifyPropertyChanged("EnableAddCustomCategoryButton");
            }
        }

        public IList<Category> GetChildren()
        {
            // Falls back to the construction-time list when Children is empty, so a node whose
            // children were all removed still returns its original children.
            return Children.Any() ? Children : (IList<Category>)m_Children;
        }

        public void Insert(Category category)
        {
            Insert(Children.Count, category);
        }

        public void Insert(int index, Category category)
        {
            // Children.Insert is the inherited collection method, not the hidden Add, so only this
            // node's handler is attached to the new child.
            category.PropertyChanged += ChildSelectedChanged;
            Children.Insert(index, category);
            // Assigning through the setter also pushes a changed result down, with null stored as
            // false; for example, when the parent is false with children [false], inserting a
            // selected child evaluates to null, stores false and unchecks the new child too.
            IsSelected = EvaluateChildren(Children);
            NotifyPropertyChanged(nameof(Children));
        }

        public void Remove(Category category)
        {
            // This uses the collection's own Remove, which detaches its forwarding handler from
            // the child before removing it.
            Children.Remove(category);
            IsSelected = EvaluateChildren(Children);
            NotifyPropertyChanged(nameof(Children));
        }

        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand;
            }
        }
        public ICommand EditCommand
        {
            get
            {
                return _editCommand;
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return _addCommand;
            }
        }

        public ICommand EditStandardCommand
        {
            get
            {
                return _editStandardItemCommand;
            }
        }

        public ICommand ResetPersistenceCommand
        {
            get
            {
                return _resetStandardPersistenceCommand;
            }
        }

        void ChildSelectedChanged(object sender, PropertyChangedEventArgs e)
        {
            // m_IsUpdating is true while SelectedChanged pushes a value down, so the children's
            // changes do not make this node recompute partway through the loop.
            if (m_IsUpdating)
                return;

            // Any property change of a child triggers this, not only IsSelected. The field is
            // written directly, so the result is not pushed back down, and the notification lets
            // this node's own parent re-evaluate in turn.
            m_IsSelected = EvaluateChildren(Children);
            NotifyPropertyChanged(nameof(IsSelected));
        }

        static bool? EvaluateChildren(IList<Category> children)
        {
            bool? result = null;

            // A node with no children counts as unselected.
            if (children.Count == 0)
                return false;
            // Any option child forces true whatever the others hold; otherwise all true gives
            // true, all false gives false, and a mix such as [true, false] or a single null child
            // leaves null.
            if (children.Any(child => child.Option))
                result = true;
            else
            if (children.All(child => child.IsSelected == true))
                result = true;
            else if (children.All(child => child.IsSelected == false))
                result = false;

            return result;
        }

        void SelectedChanged()
        {
            // Only non-option children are overwritten; each child's setter recurses into its own
            // children, so the value reaches the whole subtree below.
            m_IsUpdating = true;
            foreach (var category in Children)
                if (!category.Option)
                    category.IsSelected = IsSelected;
            m_IsUpdating = false;
        }

        private Category _parent;
        private readonly ICommand _deleteCommand;
        private readonly ICommand _editCommand;
        private readonly ICommand _addCommand;
        private readonly ICommand _editStandardItemCommand;
        private readonly ICommand _resetStandardPersistenceCommand;
        /// <summary>
        /// Selection at construction, read only by CanSave.
        /// </summary>
        private readonly bool? m_WasSelected;
        private bool? m_IsSelected;
        /// <summary>
        /// Snapshot of the children passed to the constructor, kept apart from the list inside
        /// Children.
        /// </summary>
        private readonly IList<Category> m_Children;
        private bool _showStandardItemEditButton;
        private bool _isPersistenceCustomized;
        private bool _showGenerationTag;
        private string _remainingItemsText;
        private bool _enableAddCustomCategoryButton;
        /// <summary>
        /// True only while SelectedChanged is running.
        /// </summary>
        private bool m_IsUpdating;

        class DeleteCategoryCommand : ICommand
        {
            public DeleteCategoryCommand(Category category)
            {
                _category = category;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Subscribers are discarded and CanExecute is constant, so bound controls are never
            /// told to re-query and stay enabled.
            /// </summary>
            event EventHandler ICommand.CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
                // Requires Parent to be set, which the custom-item CreateItem overload or the
                // Parent setter does; removing through the parent also re-evaluates the parent's
                // selection.
                _category.Parent.Remove(_category);
            }

            private readonly Category _category;
        }

        class AddCategoryCommand : ICommand
        {
            private readonly Category _category;

            public AddCategoryCommand(Category category)
            {
                _category = category;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
                var customCategoryPopup = new CustomCategoryPopup
                {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                var viewModel = new CustomPopupViewModel();
                // false selects the popup's add wording; the edit command passes true.
                viewModel.SetAddUpdateText(false);
                // When the popup is launched, the parent's children are added to the Item List
                // so that a new item cannot be added with a name matching an already added custom category.
                // The original select/installed state of the parent's children is preserved when the name is saved, though
                if (_category.Children.Count > 0)
                {
                    List<string> watchedItemNames;
                    viewModel.ExistingWatchedItems = Common.GetWatchedItemDetails(_category.Children, out watchedItemNames);
                    viewModel.ExistingItemNames = watchedItemNames;
                }
                viewModel.StandarardWatchedItems = Common.GetUniqueStandardExecutableWatchedItems();
                customCategoryPopup.DataContext = viewModel;
                // The popup closes itself through CloseAction, which is wired to the window only
                // when the view model has none.
                if (viewModel.CloseAction == null)
                {
                    viewModel.CloseAction = customCategoryPopup.Close;
                }
                // ShowDialog blocks until the popup closes, so the view model's values are final
                // when they are read below.
                customCategoryPopup.ShowDialog();
                // AddOrEdit serves as the confirm result; if it is false, the tree is left
                // unchanged.
                if (viewModel.AddOrEdit)
                {
                    // Custom items get their persistence settings only from the values entered in the popup,
                    // not from the standard item they may have been based on.
                    Persistence persistence = null;
                    persistence = new Persistence
                    {
                        DownloadUrl = viewModel.DownloadUrl,
                        InstallerPublisher = viewModel.InstallerPublisher,
                        InstallerFilename = viewModel.OriginalFilename,
                        InstallerCommand = viewModel.CommandLine,
                        Enabled = viewModel.EnablePersistence
                    };
                    // The new item gets a fresh Guid, starts selected, and is linked to this node
                    // as its parent so that its own Delete and Edit commands work.
                    var category = Category.CreateItem(Guid.NewGuid(), viewModel.GenericName, viewModel.Path, viewModel.Publisher, true, _category, persistence);
                    _category.Insert(category);
                    if(_category.Children.Count >= Constants.CustomItemsLimit)
                    {
                        _category.EnableAddCustomCategoryButton = false;
                    }
                    
                }
            }
        }

        class ResetStandardPersistenceCommand : ICommand
        {
            private readonly Category _category;

            public ResetStandardPersistenceCommand(Category category)
            {
                _category = category;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
                DialogResult dialogResult = MessageBox.Show(Properties.Resources.Clear_Custom_Settings_Message,
                    Properties.Resources.Clear_Custom_Settings_Title, MessageBoxButtons.YesNo);

                // Any answer other than Yes leaves every value unchanged.
                if (dialogResult == DialogResult.Yes)
                {
                    //Reset the custom  download url
                    _category.IsPersistenceCustomized = false;
                    // These four are plain properties and raise no notifications; clearing
                    // IsPersistenceCustomized first is what refreshes ShowPersistenceReset.
                    // PersistenceEnabled is left as it was.
                    _category.DownloadUrlForPersistence = "";
                    _category.InstallCommand = "";
                    _category.InstallerFileName = "";
                    _category.InstallerPublisher = "";
                }
            }
        }

        class EditStandardCategoryCommand : ICommand
        {
            private readonly Category _category;

            public EditStandardCategoryCommand(Category category)
            {
                _category = category;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                var standardCategoryPopup = new StandardCategoryPopup
                {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };

                // The popup is prefilled only when the item already has customized values.
                var viewModel = PopulateViewModel();

                standardCategoryPopup.DataContext = viewModel;
                if (viewModel.CloseAction == null)
                {
                    viewModel.CloseAction = standardCategoryPopup.Close;
                }
                standardCategoryPopup.ShowDialog();
                if(viewModel.AddOrEdit)
                {
                    _category.DownloadUrlForPersistence = viewModel.DownloadUrl;
                    _category.InstallCommand = viewModel.CommandLine;
                    _category.InstallerFileName = viewModel.OriginalFilename;
                    _category.InstallerPublisher = viewModel.InstallerPublisher;
                    // This marks the values as customized, which makes ShowPersistenceReset true
                    // whenever the edit button is shown.
                    _category.IsPersistenceCustomized = true;
                }
            }

            private StandardPopupViewModel PopulateViewModel()
            {
                var viewModel = new StandardPopupViewModel();
                
                if(_category.IsPersistenceCustomized)
                {
                    // true selects the update wording because there are existing values to change.
                    viewModel.SetAddUpdateText(true);
                    viewModel.DownloadUrl = _category.DownloadUrlForPersistence;
                    viewModel.InstallerPublisher = _category.InstallerPublisher;
                    viewModel.OriginalFilename = _category.InstallerFileName;
                    viewModel.CommandLine = _category.InstallCommand;
                }
                else
                {
                    viewModel.SetAddUpdateText(false);
                }

                return viewModel;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add { }
                remove { }
            }
        }

        class EditCategoryCommand : ICommand
        {
            private readonly Category _category;
            /// <summary>
            /// These are kept across Execute calls and refreshed only when the parent has more than
            /// one child; otherwise the lists from an earlier run, or the empty initial ones, are
            /// passed to the popup.
            /// </summary>
            private List<string> _watchedItemNames = new List<string>();
            private Hashtable _watchedItems = new Hashtable();

            public EditCategoryCommand(Category category)
            {
                _category = category;
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            event EventHandler ICommand.CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
                // When the popup is launched, the parent's children are added to the Item List
                // so that an edited item cannot be updated with a name matching an existing item
                if (_category.Parent != null && _category.Parent.Children != null && _category.Parent.Children.Count > 1)
                {
                    _watchedItems = Common.GetWatchedItemDetails(_category.Parent.Children, out _watchedItemNames);
                    // Dropping this item's own name and its file-name key lets it be saved
                    // unchanged without being matched against itself as a duplicate.
                    _watchedItemNames.Remove(_category.Name);
                    _watchedItems.Remove(System.IO.Path.GetFileName(_category.Path));
                }
                var customCategoryPopup = new CustomCategoryPopup
                {
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen
                };
                
                var viewModel = PopulateViewModel(customCategoryPopup);

                customCategoryPopup.DataContext = viewModel;
                if (viewModel.CloseAction == null)
                {
                    viewModel.CloseAction = customCategoryPopup.Close;
                }
                customCategoryPopup.ShowDialog();
                if (viewModel.AddOrEdit)
                {
                    var category = _category.Parent;
                    // The position is read before removal so the replacement lands where the
                    // original was.
                    var index = _category.Parent.Children.IndexOf(_category);
                    Persistence persistence = null;
                    persistence = new Persistence
                    {
                        DownloadUrl = viewModel.DownloadUrl,
                        InstallerPublisher = viewModel.InstallerPublisher,
                        InstallerFilename = viewModel.OriginalFilename,
                        InstallerCommand = viewModel.CommandLine,
                        Enabled = viewModel.EnablePersistence
                    };
                    // The replacement keeps the Id and the selection (null becomes false) but
                    // takes name, path, publisher and persistence from the popup. Because it is a
                    // new object, other state of the old item, such as IsPersistenceCustomized, is
                    // not carried over.
                    var replacementCategory = Category.CreateItem(_category.Id, viewModel.GenericName, viewModel.Path, viewModel.Publisher,
                        _category.IsSelected.GetValueOrDefault(), category, persistence);
                    // Removing through Children skips the parent's re-evaluation here; Insert
                    // performs it once the replacement is in place.
                    category.Children.Remove(_category);
                    category.Insert(index, replacementCategory);
                }
            }

            private CustomPopupViewModel PopulateViewModel(CustomCategoryPopup customCategoryPopup)
            {
                var viewModel = new CustomPopupViewModel();
                // Execute assigns DataContext again after this method returns.
                customCategoryPopup.DataContext = viewModel;
                viewModel.GenericName = _category.Name;
                viewModel.Path = _category.Path;
                viewModel.Publisher = _category.Publisher;
                viewModel.ExistingItemNames = _watchedItemNames;
                viewModel.ExistingWatchedItems = _watchedItems;
                viewModel.SetAddUpdateText(true);
                viewModel.AddButtonEnabled = false;
                viewModel.EnablePersistence = _category.PersistenceEnabled;
                viewModel.DownloadUrl = _category.DownloadUrlForPersistence;
                viewModel.OriginalFilename = _category.InstallerFileName;
                viewModel.InstallerPublisher = _category.InstallerPublisher;
                viewModel.CommandLine = _category.InstallCommand;
                viewModel.StandarardWatchedItems = Common.GetUniqueStandardExecutableWatchedItems();

                return viewModel;
            }
        }
    }
}
