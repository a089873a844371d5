/*
 * Backs the popup for adding or editing a custom watched application: display name, executable
 * path and publisher, plus optional installer persistence fields. Each required text setter stores
 * the value, sets TextChanged and recomputes the Add button state. It then raises change notices
 * for the value, for AddButtonEnabled and for its required marker. The Add command clears the
 * error and runs ValidateInput; on success it sets AddOrEdit and calls CloseAction, while Cancel
 * clears AddOrEdit and closes. The opener must set CloseAction, may supply the lists used for
 * duplicate checks, and reads AddOrEdit and the entered values after the window closes.
 */
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.ViewModels
{
    /// <summary>
    /// ViewModel for the popup window for adding new watched items
    /// </summary>
    public class CustomPopupViewModel : INotifyPropertyChanged
    {
        #region Variables

        private string _genericName;
        private string _path;
        private string _publisher;
        private string _validationError;
        /// <summary>
        /// Cached result of EnableAddButton, exposed through AddButtonEnabled. EnableAddButton
        /// writes it without raising a notice, so the setters raise AddButtonEnabled afterwards.
        /// </summary>
        private bool _enableAddButton;

        //Persistence variables
        private bool _enablePersistence;
        /// <summary>
        /// Becomes true on the first text edit and nothing in this class sets it back to false.
        /// EnableAddButton requires it, so the Add button stays disabled until some text property
        /// has been set at least once.
        /// </summary>
        internal bool TextChanged;
        private string _downloadUrl;
        private string _installerPublisher;
        private string _originalFilename;
        private string _commandLine;

        #endregion

        #region Properties

        /// <summary>
        /// Close Action
        /// </summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// Window Closing Command
        /// </summary>
        public DelegateCommand<Window> CloseCommand { get; private set; }

        /// <summary>
        /// Enable / Disable Button Command
        /// </summary>
        public DelegateCommand<Window> AddCommand { get; private set; }

        /// <summary>
        /// Enable / Disable Button Command
        /// </summary>
        public DelegateCommand<Window> EnableDisablePersistenceCommand { get; private set; }
        /// <summary>
        /// Existing watched items
        /// </summary>
        public Hashtable ExistingWatchedItems { get; set; }
        /// <summary>
        /// Host standard watched items
        /// </summary>
        public Dictionary<string,string> StandarardWatchedItems { get; set; }
        /// <summary>
        /// Existing item names
        /// </summary>
        public List<string> ExistingItemNames { get; set; }
        /// <summary>
        /// Visibility of generic name required text
        /// </summary>
        public Visibility GenericNameRequiredVisibility => (string.IsNullOrEmpty(_genericName)) ? Visibility.Visible : Visibility.Hidden;
        /// <summary>
        /// Visibility of path required text
        /// </summary>
        public Visibility PathRequiredVisibility => (string.IsNullOrEmpty(_path)) ? Visibility.Visible : Visibility.Hidden;
        /// <summary>
        /// Visibility of publisher required text
        /// </summary>
        public Visibility PublisherRequiredVisibility => (string.IsNullOrEmpty(_publisher)) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Visibility of publisher required text
        /// </summary>
        public Visibility InstallerPublisherRequiredVisibility => (EnablePersistence == true && string.IsNullOrEmpty(_installerPublisher)) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Visibility of publisher required text
        /// </summary>
        public Visibility DownloadUrlPublisherRequiredVisibility => (EnablePersistence == true && string.IsNullOrEmpty(_downloadUrl)) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Visibility of publisher required text
        /// </summary>
        public Visibility OriginalFilenamePublisherRequiredVisibility => (EnablePersistence == true && string.IsNullOrEmpty(_originalFilename)) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Visibility of the provide persistence information label
        /// </summary>
        public Visibility InstallerLabelVisibility => (EnablePersistence == true)? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Gets or sets a value indicating whether to download and enforce an installer.
        /// if enabled, following business rules must be used
        /// Product IS DETECTED, installer is NOT downloaded, INSTALLER does NOT exists on cache, persistence is created and INSTALLER IS DOWNLOADED
        /// Product IS DETECTED, installer is NOT downloaded, but installer EXISTS on the cache, persistence is not created, no action.
        /// Product IS DETECTED and installer HAS ALREADY BEEN DOWNLOADED and EXISTS on the cache, persistence is created and INSTALLER IS NOT DOWNLOADED.
        /// Product IS NOT DETECTED, installer is NOT downloaded, but INSTALLER EXISTS on the cache, persistence is NOT created and FILE IS NOT DOWNLOADED BUT annoyance for user possible
        /// Product IS NOT DETECTED, installer is NOT and never downloaded, INSTALLER IS DOWNLOADED.
        /// </summary>
        ///<value>
        /// <c>true</c> if enabled to download and enforce an installer; otherwise, <c>false</c>.
        /// </value>
        public bool EnablePersistence
        {
            get { return _enablePersistence; }
            set
            {
                _enablePersistence = value; 
                // The required visibilities below are computed from EnablePersistence. They must
                // be re-announced here so the installer markers and label appear or hide when the
                // checkbox changes.
                OnPropertyChanged("EnablePersistence");
                EnableAddButton();
                OnPropertyChanged("AddButtonEnabled");
                OnPropertyChanged("DownloadUrlPublisherRequiredVisibility");
                OnPropertyChanged("InstallerPublisherRequiredVisibility");
                OnPropertyChanged("OriginalFilenamePublisherRequiredVisibility");
                OnPropertyChanged("InstallerLabelVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the URL from where the installer would be downloaded.
        /// </summary>
        /// <value>
        /// The URL from where the installer would be downloaded.
        /// </value>
        public string DownloadUrl
        {
            get { return _downloadUrl; }
            set
            {
                _downloadUrl = value;
                // EnableAddButton writes the _enableAddButton field directly and raises nothing,
                // so the AddButtonEnabled notice two lines below is what refreshes the bound
                // button.
                TextChanged = true;
                EnableAddButton();
                OnPropertyChanged("DownloadUrl");
                OnPropertyChanged("AddButtonEnabled");
                OnPropertyChanged("DownloadUrlPublisherRequiredVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the product description Publisher from the installer.
        /// </summary>
        /// <value>
        /// The product description Publisher from the installer.
        /// </value>
        public string InstallerPublisher
        {
            get { return _installerPublisher; }
            set
            {
                _installerPublisher = value;
                TextChanged = true;
                EnableAddButton();
                OnPropertyChanged("InstallerPublisher");
                OnPropertyChanged("AddButtonEnabled");
                OnPropertyChanged("InstallerPublisherRequiredVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the installer filename with which the installer would be downloaded on the endpoint for persistence.
        /// </summary>
        /// <value>
        /// The installer filename with which the installer would be downloaded on the endpoint for persistence.
        /// </value>
        public string OriginalFilename
        {
            get { return _originalFilename; }
            set
            {
                _originalFilename = value;
                TextChanged = true;
                EnableAddButton();
                OnPropertyChanged("OriginalFilename");
                OnPropertyChanged("AddButtonEnabled");
                OnPropertyChanged("OriginalFilenamePublisherRequiredVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the command line params that should be used by CTO.exe to install the provided installer.
        /// </summary>
        /// <value>
        /// The command line params with which the provided installer would run silently.
        /// </value>
        public string CommandLine
        {
            get { return _commandLine; }
            set
            {
                _commandLine = value;
                // CommandLine is optional. It marks TextChanged but takes no part in
                // EnableAddButton or ValidateInput, so an empty value never blocks Add.
                TextChanged = true;
                OnPropertyChanged("CommandLine");
            }
        }

        /// <summary>
        /// Enable/Disable to Add/Update Button
        /// </summary>
        public bool AddButtonEnabled
        {
            get { return _enableAddButton; }
            set
            {
                // Setting this directly overrides the computed state only until the next text edit
                // runs EnableAddButton again.
                _enableAddButton = value;
                OnPropertyChanged("AddButtonEnabled");
            }
        }

        /// <summary>
        /// Generic Name of the entry
        /// </summary>
        public string GenericName
        {
            get { return _genericName; }
            set
            {
                _genericName = value;
                TextChanged = true;
                EnableAddButton();
                OnPropertyChanged("GenericName");
                OnPropertyChanged("AddButtonEnabled");
                OnPropertyChanged("GenericNameRequiredVisibility");
            }
        }

        /// <summary>
        /// Path of the entry
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                // Path is checked here only for being non-empty; its characters and extension are
                // checked by ValidateInput when Add runs.
                _path = value;
                TextChanged = true;
                EnableAddButton();
                OnPropertyChanged("Path");
                OnPropertyChanged("AddButtonEnabled");
                OnPropertyChanged("PathRequiredVisibility");
            }
        }

        /// <summary>
        /// Publisher of the entry
        /// </summary>
        public string Publisher
        {
            get { return _publisher; }
            set
            {
                _publisher = value;
                TextChanged = true;
                EnableAddButton();
                OnPropertyChanged("Publisher");
                OnPropertyChanged("AddButtonEnabled");
                OnPropertyChanged("PublisherRequiredVisibility");
            }
        }

        /// <summary>
        /// Property to check if Add or cancel button was clicked
        /// </summary>
        public bool AddOrEdit { get; set; }

        /// <summary>
        /// validation error
        /// </summary>
        public string ValidationError
        {

            get { return _validationError; }
            set
            {
                // Bound to the error text in the view; Add resets it to empty before each
                // validation.
                _validationError = value;
                OnPropertyChanged("ValidationError");
            }
        }

        /// <summary>
        /// Add/Update text property
        /// </summary>
        public string AddUpdateText { get; set; }

        /// <summary>
        /// Sets text for add/update button
        /// </summary>
        /// <param name="editMode">Edit mode or not</param>
        public void SetAddUpdateText(bool editMode)
        {
            // AddUpdateText raises no change notice, so this must run before the view binds to it.
            // A later call changes the value but not the shown label.
            AddUpdateText = (editMode == true) ? Resources.Update_Text : Resources.Add_Text;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomPopupViewModel()
        {
            //Initialize commands
            CloseCommand = new DelegateCommand<Window>(Cancel);
            // Both commands ignore their Window argument; closing goes through CloseAction
            // instead.
            AddCommand = new DelegateCommand<Window>(Add);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Executed when the Cancel button is clicked
        /// </summary>
        /// <param name="o"></param>
        private void Cancel(object o)
        {
            // AddOrEdit false tells the opener to discard the entered values. CloseAction must
            // have been set by then; if it is null the call throws.
            AddOrEdit = false;
            CloseAction();

        }

        /// <summary>
        /// Executed when the Add button is clicked
        /// </summary>
        /// <param name="o"></param>
        private void Add(object o)
        {
            // Clears any message from an earlier failed attempt. On failure ValidateInput sets the
            // new message and the popup stays open so the user can correct it.
            ValidationError = "";
            if (ValidateInput() == true)
            {
                AddOrEdit = true;
                CloseAction();
            }
        }

        /// <summary>
        /// Checks whether to eneble the Add Buttton or not
        /// </summary>
        private void EnableAddButton()
        {
            // The base rule needs name, path and publisher to be non-empty and at least one edit.
            // Example: name "Agent", path "C:\Tools\agent.exe" and publisher "P" give true.
            // Clearing the publisher gives false, and the method returns at once.
            _enableAddButton = (!String.IsNullOrEmpty(GenericName) &&
                               !String.IsNullOrEmpty(Path) &&
                               !String.IsNullOrEmpty(Publisher) && TextChanged == true);

            if (_enableAddButton == false)
            {
                return;
            }
            else if (EnablePersistence == true)
            {
                // With persistence on, the result is replaced by the installer check: DownloadUrl,
                // OriginalFilename and InstallerPublisher must all be non-empty too. In the
                // example above, an empty DownloadUrl turns the button off.
                _enableAddButton = (!String.IsNullOrEmpty(DownloadUrl) &&
                                    !String.IsNullOrEmpty(OriginalFilename) &&
                                    !String.IsNullOrEmpty(InstallerPublisher) && TextChanged == true);
            }
        }

        /// <summary>
        /// Checks whether the entered values are valid
        /// </summary>
        /// <returns></returns>
        private bool ValidateInput()
        {
            // Checks run in a fixed order, and the first failure sets the only message shown. All
            // of them assume GenericName, Path and Publisher are non-null; a null value would
            // throw here rather than produce a message.
            if (GenericName.Contains("\""))
            {
                ValidationError = Resources.DoubleQuotes_DisplayName;
                return false;
            }
            // Invalid path characters are rejected before GetExtension and GetFileName are called,
            // because on .NET Framework those methods throw ArgumentException for such characters.
            if (Path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) != -1)
            {
                ValidationError = Resources.InvalidCharacters_Path;
                return false;
            }
            // The extension must be .exe in any letter case. "C:\Tools\app.EXE" passes, while
            // "C:\Tools\app.exe.txt" (extension ".txt") and "C:\Tools\app" (empty extension) fail.
            if (string.Equals(System.IO.Path.GetExtension(Path), ".exe", StringComparison.OrdinalIgnoreCase) == false)
            {
                ValidationError = Resources.CustomWatchItem_Exe;
                return false;
            }
            if (Publisher.Contains("\""))
            {
                ValidationError = Resources.DoubleQuotest_Publisher;
                return false;
            }
            // The lookup key is the lowered file name without its folder. So "D:\Other\Agent.EXE"
            // counts as a duplicate of an entry keyed "agent.exe" wherever it lives, and keys in
            // ExistingWatchedItems must be stored in lowercase to match.
            if (ExistingWatchedItems != null && ExistingWatchedItems.ContainsKey(System.IO.Path.GetFileName(Path).ToLower()) == true)
            {
                ValidationError = Resources.CustomWatchItem_Exists;
                return false;
            }
            // Display names are compared ignoring case, so "agent" clashes with an existing
            // "Agent". A null list skips the check.
            if (ExistingItemNames != null && ExistingItemNames.Any(e => e.Equals(GenericName, StringComparison.OrdinalIgnoreCase)))
            {
                ValidationError = Resources.DisplayName_Exists;
                return false;
            }
            // Uses the same lowered file-name key as the custom item check, but against the
            // standard list and with its own message.
            if (StandarardWatchedItems != null && StandarardWatchedItems.ContainsKey(System.IO.Path.GetFileName(Path).ToLower()) == true)
            {
                ValidationError = Resources.StandardWatchItem_Exists;
                return false;
            }
            if (EnablePersistence)
            {
                if (!Uri.IsWellFormedUriString(DownloadUrl, UriKind.Absolute))
                {
                    ValidationError = Resources.Invalid_URL;
                    return false;
                }
            }
            // Reached only when every check has passed, so ValidationError stays empty from Add.
            return true;
        }
        #endregion

        #region Events

        /// <summary>
        /// Event for using property binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// Called when a property is updated to notify
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual  void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising a notice with no subscribers, such as before
            // the view binds, a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
