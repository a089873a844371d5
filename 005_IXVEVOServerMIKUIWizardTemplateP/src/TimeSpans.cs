/*
 * Models a weekly schedule: Datetime holds one day's start and stop times as strings plus a
 * Selected flag, and TimeSpans groups seven of them. PeakPower pairs a TimeSpans with a
 * ShiftToACPower string. Every setter raises PropertyChanged for bindings. The two Clone methods
 * build copies that share no Datetime objects with their source.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    public class Datetime : ICloneable, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion


        /// <summary>
        /// The times are kept as plain strings; nothing here parses or checks them, so any text,
        /// including null, is accepted.
        /// </summary>
        private string startTime;
        private string stopTime;

        public string StartTime
        {
            get { return startTime; }
            set { startTime = value; NotifyPropertyChanged(); }
        }
        public string StopTime
        {
            get { return stopTime; }
            set { stopTime = value; NotifyPropertyChanged(); }
        }

        private bool selected;

        /// <summary>
        /// ScriptIgnore leaves Selected out of JavaScriptSerializer output and input, so a day read
        /// back through that serializer keeps the constructor's true.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public bool Selected
        {
            get { return selected; }
            set { selected = value; NotifyPropertyChanged(); }
        }
        /// <summary>
        /// A new day span counts as selected until told otherwise.
        /// </summary>
        public Datetime()
        {
            Selected = true;
        }
        /// <summary>
        /// The initializer runs after the constructor's true, so the copy keeps the source's flag.
        /// Event subscribers of the source are not carried over to the copy.
        /// </summary>
        public object Clone()
        {
            Datetime DatetimeClone = new Datetime
            {
                Selected = this.Selected,
                StartTime = this.StartTime,
                StopTime = this.StopTime
            };
            return DatetimeClone;
        }
    }

    public class TimeSpans : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion

        /// <summary>
        /// Each day field starts as null. Code that reads Monday.Selected and the other days, such
        /// as IsAnyTimespanSelected and the converter, needs all seven filled in.
        /// </summary>
        private Datetime sunday;
        private Datetime monday;
        private Datetime tuesday;
        private Datetime wednesday;
        private Datetime thursday;
        private Datetime friday;
        private Datetime saturday;

        public Datetime Sunday
        {
            get { return sunday; }
            // Replacing a whole day raises PropertyChanged with that day's name. Changes inside a
            // day's Datetime are reported only by that Datetime.
            set { sunday = value; NotifyPropertyChanged(); }
        }
        public Datetime Monday
        {
            get { return monday; }
            set { monday = value; NotifyPropertyChanged(); }
        }
        public Datetime Tuesday
        {
            get { return tuesday; }
            set { tuesday = value; NotifyPropertyChanged(); }
        }
        public Datetime Wednesday
        {
            get { return wednesday; }
            set { wednesday = value; NotifyPropertyChanged(); }
        }
        public Datetime Thursday
        {
            get { return thursday; }
            set { thursday = value; NotifyPropertyChanged(); }
        }
        public Datetime Friday
        {
            get { return friday; }
            set { friday = value; NotifyPropertyChanged(); }
        }
        public Datetime Saturday
        {
            get { return saturday; }
            set { saturday = value; NotifyPropertyChanged(); }
        }
    }

    public class PeakPower : ICloneable, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion

        private TimeSpans peakShift;

        public TimeSpans PeakShiftTimeSpans
        {
            get { return peakShift; }
            set { peakShift = value; NotifyPropertyChanged(); }
        }

        private string shiftToAc;
        public string ShiftToACPower
        {
            get { return shiftToAc; }
            set { shiftToAc = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Builds a new TimeSpans and clones each day separately, keeping a null day as null, so
        /// editing the copy's days leaves the source untouched. ShiftToACPower is a string and is
        /// shared as is.
        /// </summary>
        public object Clone()
        {
            PeakPower peakPower = new PeakPower
            {
                PeakShiftTimeSpans = new TimeSpans
                {
                    Monday = this.PeakShiftTimeSpans.Monday != null ? (Datetime)this.PeakShiftTimeSpans.Monday.Clone() : null,
                    Tuesday = this.PeakShiftTimeSpans.Tuesday != null ? (Datetime)this.PeakShiftTimeSpans.Tuesday.Clone() : null,
                    Wednesday = this.PeakShiftTimeSpans.Wednesday != null ? (Datetime)this.PeakShiftTimeSpans.Wednesday.Clone() : null,
                    Thursday = this.PeakShiftTimeSpans.Thursday != null ? (Datetime)this.PeakShiftTimeSpans.Thursday.Clone() : null,
                    Friday = this.PeakShiftTimeSpans.Friday != null ? (Datetime)this.PeakShiftTimeSpans.Friday.Clone() : null,
                    Saturday = this.PeakShiftTimeSpans.Saturday != null ? (Datetime)this.PeakShiftTimeSpans.Saturday.Clone() : null,
                    Sunday = this.PeakShiftTimeSpans.Sunday != null ? (Datetime)this.PeakShiftTimeSpans.Sunday.Clone() : null
                },
                ShiftToACPower = this.ShiftToACPower
            };
            return peakPower;
        }
    }
}
