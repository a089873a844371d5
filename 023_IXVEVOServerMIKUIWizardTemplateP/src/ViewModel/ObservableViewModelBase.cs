/*
 * Lets derived view models raise PropertyChanged so that WPF bindings refresh the values they
 * display.
 */
using System.ComponentModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ViewModel
{
    public class ObservableViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passing null, the default, signals that all properties changed; with no subscribers,
        /// nothing is raised.
        /// </summary>
        public void OnPropertyChanged(string propName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
