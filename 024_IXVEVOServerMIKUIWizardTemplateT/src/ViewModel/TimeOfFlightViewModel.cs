/*
 * Bindable state for the time-of-flight settings. Each setter stores its value and raises a change
 * notification with the property's name through ObservableViewModelBase, so bound controls
 * refresh. PresenceAware acts as a master switch: turning it off clears the four lock and wake
 * flags and restores both interval strings to their default of "5".
 */
using IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.ViewModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.TimeOfFlight.ViewModel
{
    public class TimeOfFlightViewModel : ObservableViewModelBase
    {
        private bool _presenceAware;
        public bool PresenceAware
        {
            get => _presenceAware;
            // There is no equality check, so a notification fires on every assignment, even when
            // the value is unchanged.
            set
            {
                _presenceAware = value;

                // off, reset all flags
                if (!value)
                {
                    // Each reset goes through its property setter, so every cleared field raises
                    // its own notification before PresenceAware's.
                    Lock = false;
                    Wake = false;
                    EnableLockWhenMonitorAttached = false;
                    EnableWakeWhenMonitorAttached = false;
                    PreDimInterval = "5";
                    LockAfterDimInterval = "5";
                }
                // This fires after the resets, so PresenceAware's notification comes last; setting
                // it true leaves the other fields as they were.
                OnPropertyChanged("PresenceAware");
            }
        }

        private bool _lock;
        public bool Lock
        {
            get => _lock;
            set
            {
                _lock = value;
                OnPropertyChanged("Lock");
            }
        }

        private bool _wake;
        public bool Wake
        {
            get => _wake;
            set
            {
                _wake = value;
                OnPropertyChanged("Wake");
            }
        }

        private bool _enableWakeWhenMonitorAttached;
        public bool EnableWakeWhenMonitorAttached
        {
            get => _enableWakeWhenMonitorAttached;
            set
            {
                _enableWakeWhenMonitorAttached = value;
                OnPropertyChanged("EnableWakeWhenMonitorAttached");
            }
        }

        private bool _enableLockWhenMonitorAttached;
        public bool EnableLockWhenMonitorAttached
        {
            get => _enableLockWhenMonitorAttached;
            set
            {
                _enableLockWhenMonitorAttached = value;
                OnPropertyChanged("EnableLockWhenMonitorAttached");
            }
        }

        /// <summary>
        /// Intervals are kept as the raw strings the view supplies, with no parsing or range check
        /// here; "5" matches the value PresenceAware restores when switched off.
        /// </summary>
        private string _preDimInterval = "5";
        public string PreDimInterval
        {
            get => _preDimInterval;
            set
            {
                _preDimInterval = value;
                OnPropertyChanged("PreDimInterval");
            }
        }

        private string _lockAfterDimInterval = "5";
        public string LockAfterDimInterval
        {
            get => _lockAfterDimInterval;
            set
            {
                _lockAfterDimInterval = value;
                OnPropertyChanged("LockAfterDimInterval");
            }
        }
    }
}
