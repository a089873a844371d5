/*
 * Holds one programmable key's URL, validation message and internal GUID. Setting URL raises its
 * change notification, then stores Common.ValidateURL's result in URLValidation, which raises its
 * own.
 */
using Newtonsoft.Json;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ViewModel
{
    public class ProgrammableKeyViewModel : ObservableViewModelBase
    {
        #region Public properties
        public string URL
        {
            get => _url;
            set
            {
                _url = value;
                OnPropertyChanged(nameof(URL));
                // Runs after the value is stored; a new instance has an empty URL but a null
                // URLValidation until the setter runs.
                URLValidation = Common.ValidateURL(value);
            }
        }
        internal string GUID { get; set; }

        private string _urlValidation;
        public string URLValidation
        {
            get => _urlValidation;
            set
            {
                _urlValidation = value;
                OnPropertyChanged(nameof(URLValidation));
            }
        }

        #endregion

        #region Private properties
        private string _url = string.Empty;
        #endregion
    }
}
