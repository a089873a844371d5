/*
 * Base for view models that notify bindings of property changes; derived classes call
 * NotifyPropertyChanged from a property setter, and its name is filled in automatically.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        ///  Raise PropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise PropertyChanged Notification.
        /// </summary>
        /// <param name="propertyName">(optional) Property name</param>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the call does nothing, and the event field is read once before
            // invoking.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Events
    }
}
