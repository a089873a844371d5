/*
 * Holds the PeakPower being edited and shows its per-day spans in a PeakHourContainer. On Add, the
 * selector's start and stop times are copied into every checked day. The ShiftToACPower text stays
 * in a text box and reaches the object only when the PeakPower getter is read.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Interaction logic for PeakShiftPage.xaml: the days and peak hours of the Power Management policy.
    /// </summary>
    public partial class PeakShiftPage : UserControl
    {
        private PeakPower peakPower;

        public PeakShiftPage()
        {
            InitializeComponent();
            // The slider counts hours from DateTime.MinValue, so 24 hours past it is the end of
            // the day; ToTimeString turns it into "24:00".
            timespanSelector.StopTime = DateTime.MinValue.AddHours(24);
            // FromJson(null) gives an empty policy with an unselected entry for each day, so
            // GetDay in btnAdd_Click finds a span for every day.
            PeakPower = PeakShiftSettings.FromJson(null);
        }

        /// <summary>The policy as shown; every day has an entry (see PeakShiftSettings.FromJson).</summary>
        public PeakPower PeakPower
        {
            get
            {
                peakPower.ShiftToACPower = txtShiftToACPower.Text;
                return peakPower;
            }
            set
            {
                peakPower = value;
                peakHourContainer.TimeSpans = peakPower.PeakShiftTimeSpans;
                txtShiftToACPower.Text = peakPower.ShiftToACPower;
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            string start = PeakShiftSettings.ToTimeString(timespanSelector.StartTime);
            string stop = PeakShiftSettings.ToTimeString(timespanSelector.StopTime);
            foreach (SelectedDay day in new[] { daySelector.Sunday, daySelector.Monday, daySelector.Tuesday, daySelector.Wednesday,
                daySelector.Thursday, daySelector.Friday, daySelector.Saturday })
            {
                if (!day.Selected)
                {
                    continue;
                }
                // Days are matched by the enum name of day.Day, which must equal a TimeSpans
                // property name such as "Monday". The span is changed in place, so the policy
                // object itself is updated.
                Datetime span = PeakShiftSettings.GetDay(peakPower.PeakShiftTimeSpans, day.Day.ToString());
                span.StartTime = start;
                span.StopTime = stop;
                span.Selected = true;
            }
            // Handing the edited spans to the container again lets it show the new rows.
            peakHourContainer.TimeSpans = peakPower.PeakShiftTimeSpans;
        }
    }
}
