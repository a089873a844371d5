/*
 * Backs the popup that sets a custom image location with an optional username and password.
 * Setters write straight into a private CustomImage, then recompute the invalid-URL flag, the
 * credentials star and whether Save is enabled, and set ChangesMade. Save sets
 * IsSaveCommandExecuted and clears ChangesMade before closing, while Cancel only closes. The
 * opener reads those flags to decide whether to take CustomImage, and must set CloseAction before
 * either command runs.
 */
using IXVEVO.Server.MIK.SDKCore;
using System;
using System.ComponentModel;
using System.Windows;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.ViewModel
{
    /// <summary>
    /// ViewModel class for CustomImagePopUp
    /// </summary>
    public class CustomImagePopUpViewModel : INotifyPropertyChanged
    {
        private bool _enableSave = false;
        private bool _invalidURLErrorVisibility = false;
        private bool _credentialsRequiredStarVisibility = false;
        private CustomImage _customImage;

        ///<inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        ///<inheritdoc/>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets or sets the CustomImage Url
        /// </summary>
        public string CustomLocationURL
        {
            get { return _customImage.CustomLocationURL; }
            set
            {
                _customImage.CustomLocationURL = value;
                // Empty text clears the error instead of flagging it, leaving the missing URL to
                // disable Save. This must run before ValidateInput, which reads the flag. A null
                // value would throw on Length.
                InvalidURLErrorVisibility = value.Length > 0 && !Uri.IsWellFormedUriString(value, UriKind.Absolute);
                EnableSave = ValidateInput();
                ChangesMade = true;
                OnPropertyChanged("CustomLocationURL");
            }
        }

        /// <summary>
        /// Gets or sets the username of the CustomImage.
        /// </summary>
        public string Username
        {
            get { return _customImage.Username; }
            set
            {
                _customImage.Username = value;
                // Username and password go together. Once either is typed, the star marks both as
                // required, and ValidateInput refuses Save until both are filled or both are
                // empty.
                CredentialsRequiredStarVisibility = ShowCredentialsRequiredStar();
                EnableSave = ValidateInput();
                ChangesMade = true;
                OnPropertyChanged("Username");
            }
        }

        /// <summary>
        /// Gets or sets the password of the CustomImage.
        /// </summary>
        public string Password
        {
            get { return _customImage.Password; }
            set
            {
                _customImage.Password = value;
                CredentialsRequiredStarVisibility = ShowCredentialsRequiredStar();
                EnableSave = ValidateInput();
                ChangesMade = true;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the CredentialsRequiredStar is visible or not
        /// </summary>
        public bool CredentialsRequiredStarVisibility
        {
            get { return _credentialsRequiredStarVisibility; }
            set
            {
                _credentialsRequiredStarVisibility = value;
                OnPropertyChanged("CredentialsRequiredStarVisibility");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the save button is clickable or not.
        /// </summary>
        public bool EnableSave
        {
            get { return _enableSave; }
            set
            {
                _enableSave = value;
                OnPropertyChanged("EnableSave");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the InvalidURLError is visible or not.
        /// </summary>
        public bool InvalidURLErrorVisibility
        {
            get { return _invalidURLErrorVisibility; }
            set
            {
                _invalidURLErrorVisibility = value;
                OnPropertyChanged("InvalidURLErrorVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the value to indicate if save command executed or not.
        /// </summary>
        public bool IsSaveCommandExecuted { get; set; }

        /// <summary>
        /// Gets or sets the variable to indicate if changes made or not.
        /// </summary>
        public bool ChangesMade { get; set; }

        /// <summary>
        /// Gets the customimage
        /// </summary>
        public CustomImage CustomImage => _customImage;

        /// <summary>
        /// Gets or sets the close action
        /// </summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// Gets or sets the Cancel Command
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the Save Command
        /// </summary>
        public DelegateCommand<Window> SaveCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomImagePopUpViewModel"/> class.
        /// </summary>
        public CustomImagePopUpViewModel()
        {
            _customImage = new CustomImage();
            OnLoad();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomImagePopUpViewModel"/> class.
        /// </summary>
        /// <param name="customImage">customImage</param>
        public CustomImagePopUpViewModel(CustomImage customImage)
        {
            // Copies the three values into a new instance. Edits change only this copy, and the
            // caller's object stays as it was until the caller reads CustomImage.
            _customImage = new CustomImage() { CustomLocationURL = customImage.CustomLocationURL, Username = customImage.Username, Password = customImage.Password};
            OnLoad();
        }

        private void OnLoad()
        {
            // Derives the initial Save and star state from the loaded values, so settings that are
            // already complete can be saved without retyping.
            EnableSave = ValidateInput();
            CredentialsRequiredStarVisibility = ShowCredentialsRequiredStar();
            CancelCommand = new DelegateCommand<Window>(Cancel);
            SaveCommand = new DelegateCommand<Window>(Save);
            // Only the setters raise ChangesMade and only Save sets IsSaveCommandExecuted, so both
            // start false after loading.
            ChangesMade = false;
            IsSaveCommandExecuted = false;
        }

        private void Cancel(object o)
        {
            // Cancel leaves IsSaveCommandExecuted false and ChangesMade as it was, which lets the
            // opener tell an abandoned edit from a save.
            CloseAction();
        }

        private void Save(object o)
        {
            IsSaveCommandExecuted = true;
            // Clearing ChangesMade marks the saved values as having no pending changes.
            ChangesMade = false;
            CloseAction();
        }

        private bool ValidateInput()
        {
            if (string.IsNullOrEmpty(CustomLocationURL) || InvalidURLErrorVisibility == true)
            {
                return false;
            }
            if ((!String.IsNullOrEmpty(Username) && String.IsNullOrEmpty(Password)) || (!String.IsNullOrEmpty(Password) && String.IsNullOrEmpty(Username)))
            {
                return false;
            }
            return true;
        }

        private bool ShowCredentialsRequiredStar()
        {
            // True when either field has text, so the star shows as soon as one credential is
            // started.
            return !string.IsNullOrEmpty(Username) || !string.IsNullOrEmpty(Password); 
        }
    }
}
