/*
 * Pairs a fixed DayOfWeek with a Selected flag that starts false and raises PropertyChanged, so
 * bound check boxes follow changes made in code.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    public class SelectedDay : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion

        DayOfWeek day;
        bool selected;

        public SelectedDay(DayOfWeek dayOfWeek)
        {
            this.day = dayOfWeek;
            this.selected = false;
        }
        public DayOfWeek Day
        {
            get { return day; }
        }

        public bool Selected
        {
            get { return selected; }
            // CallerMemberName supplies "Selected", and the event fires on every assignment, even
            // when the value is unchanged.
            set { selected = value; NotifyPropertyChanged(); }
        }
    }
}
