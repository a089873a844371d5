/*
 * Backs the popup that sets installer persistence for a standard watched item: download URL,
 * installer publisher, installer filename and an optional command line. As in the custom popup,
 * each required setter stores the value, sets TextChanged, recomputes the Add button and raises
 * notices. Here all three installer fields are always required, with no persistence switch. Add
 * clears the error and closes with AddOrEdit true only when the download URL is an absolute,
 * well-formed URI; Cancel closes with AddOrEdit false.
 */
using System;
using System.ComponentModel;
using System.Windows;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.ViewModel
{
    /// <summary>
    /// ViewModel for Standard Popup
    /// </summary>
    public class StandardPopupViewModel : INotifyPropertyChanged
    {

        #region Variables

        private string _downloadUrl;
        private string _installerPublisher;
        private string _originalFilename;
        private string _commandLine;
        /// <summary>
        /// Written by EnableAddButton without a notice; the setters raise AddButtonEnabled right
        /// after it.
        /// </summary>
        private bool _enableAddButton;
        /// <summary>
        /// Set by the first text edit and never cleared in this class, so the Add button stays off
        /// until some field has been set.
        /// </summary>
        internal bool TextChanged;
        private string _validationError;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public StandardPopupViewModel()
        {
            //Initialize commands
            CloseCommand = new DelegateCommand<Window>(Cancel);
            AddCommand = new DelegateCommand<Window>(Add);
        }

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

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Visibility of publisher required text
        /// </summary>
        public Visibility InstallerPublisherRequiredVisibility => (string.IsNullOrEmpty(_installerPublisher)) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Visibility of publisher required text
        /// </summary>
        public Visibility DownloadUrlPublisherRequiredVisibility => (string.IsNullOrEmpty(_downloadUrl)) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Visibility of publisher required text
        /// </summary>
        public Visibility OriginalFilenamePublisherRequiredVisibility => (string.IsNullOrEmpty(_originalFilename)) ? Visibility.Visible : Visibility.Hidden;

        /// <summary>
        /// Enable/Disable to Add/Update Button
        /// </summary>
        public bool AddButtonEnabled
        {
            get { return _enableAddButton; }
            set
            {
                _enableAddButton = value;
                OnPropertyChanged("AddButtonEnabled");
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
            get => _downloadUrl;
            set
            {
                // Only emptiness matters for the button. The URL form is checked when Add runs, so
                // a non-empty malformed URL still enables the button and then fails with the
                // invalid URL message.
                _downloadUrl = value;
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
            get => _installerPublisher;
            set
            {
                // The installer publisher is required for the button but has no format check in
                // ValidateInput.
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
            get => _originalFilename;
            set
            {
                // The filename needs only to be non-empty; no path or extension check is made.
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
            get => _commandLine;
            set
            {
                // Optional: this sets TextChanged but is left out of EnableAddButton and
                // ValidateInput, so an empty command line never blocks Add.
                _commandLine = value;
                TextChanged = true;
                OnPropertyChanged("CommandLine");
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
            // AddUpdateText raises no change notice, so this must be called before the view binds
            // for the label to show.
            AddUpdateText = (editMode == true) ? Resources.Update_Text : Resources.Add_Text;
        }

        /// <summary>
        /// Property to check if Add or cancel button was clicked
        /// </summary>
        public bool AddOrEdit { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Executed when the Cancel button is clicked
        /// </summary>
        /// <param name="o"></param>
        private void Cancel(object o)
        {
            // AddOrEdit false tells the opener to drop the entered values. CloseAction must be
            // set, or this call throws.
            AddOrEdit = false;
            CloseAction();
        }

        /// <summary>
        /// Executed when the Add button is clicked
        /// </summary>
        /// <param name="o"></param>
        private void Add(object o)
        {
            // Clears an earlier message. On failure the new one is set and the popup stays open.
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
            _enableAddButton = (!String.IsNullOrEmpty(_downloadUrl) &&
                                !String.IsNullOrEmpty(_originalFilename) &&
                                !String.IsNullOrEmpty(_installerPublisher) && TextChanged == true);

        }

        /// <summary>
        /// validation error
        /// </summary>
        public string ValidationError
        {
            get => _validationError;
            set
            {
                _validationError = value;
                OnPropertyChanged("ValidationError");
            }
        }

        /// <summary>
        /// Checks whether the entered values are valid
        /// </summary>
        /// <returns></returns>
        private bool ValidateInput()
        {
            // IsWellFormedUriString also returns false for null or empty text, so this one check
            // covers a missing URL too. A relative value such as "host/setup.exe" fails.
            if (!Uri.IsWellFormedUriString(DownloadUrl, UriKind.Absolute))
            {
                ValidationError = Resources.Invalid_URL;
                return false;
            }

            // The other fields are not checked here; their presence is enforced only through the
            // Add button state.
            return true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Called when a property is updated to notify
        /// </summary>
        /// <param name="propertyName"></param>
        /// <inheritdoc/>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising a notice before any view subscribes a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
