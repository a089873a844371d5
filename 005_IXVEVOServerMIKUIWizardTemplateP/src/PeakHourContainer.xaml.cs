/*
 * Shows a week's peak-hour time spans and a txtEmpty notice that is visible only while no day's
 * time span is selected. Visibility is recomputed when a new TimeSpans object is assigned, through
 * both the property callback and the setter. It is also recomputed after timeSpan_Delete turns one
 * day off, because changing a Selected flag inside the same object is not a property change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.UI.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Interaction logic for PeakHourContainer.xaml
    /// </summary>
    public partial class PeakHourContainer : UserControl
    {

        public static readonly DependencyProperty TimeSpansProperty = DependencyProperty.Register(
           "TimeSpans", typeof(TimeSpans), typeof(PeakHourContainer),
           new PropertyMetadata(null, OnTimeSpansChanged));

        /// <summary>
        /// Runs for every change of the dependency property, including changes made by bindings. A
        /// null value counts as nothing selected and shows the notice.
        /// </summary>
        private static void OnTimeSpansChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PeakHourContainer container = (PeakHourContainer)d;
            bool anySelected = e.NewValue != null && container.IsAnyTimespanSelected((TimeSpans)e.NewValue);
            container.txtEmpty.Visibility = anySelected ? Visibility.Collapsed : Visibility.Visible;
        }

        public TimeSpans TimeSpans
        {
            get { return (TimeSpans)GetValue(TimeSpansProperty); }
            set
            {
                SetValue(TimeSpansProperty, value);
                if (IsAnyTimespanSelected(this.TimeSpans))
                {
                    txtEmpty.Visibility = Visibility.Collapsed;
                }
                else
                {
                    txtEmpty.Visibility = Visibility.Visible;
                }
            }
        }
        private TimeSpans timeSpans = new TimeSpans();


        public PeakHourContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is expected to be a day name string such as "Tuesday", which clears that
        /// day's Selected flag. Any other string changes nothing but still refreshes the notice.
        /// </summary>
        private void timeSpan_Delete(object sender, EventArgs e)
        {
            switch ((string)sender)
            {
                case "Monday": this.TimeSpans.Monday.Selected = false; break;
                case "Tuesday": this.TimeSpans.Tuesday.Selected = false; break;
                case "Wednesday": this.TimeSpans.Wednesday.Selected = false; break;
                case "Thursday": this.TimeSpans.Thursday.Selected = false; break;
                case "Friday": this.TimeSpans.Friday.Selected = false; break;
                case "Saturday": this.TimeSpans.Saturday.Selected = false; break;
                case "Sunday": this.TimeSpans.Sunday.Selected = false; break;
            }
            if (IsAnyTimespanSelected(this.TimeSpans))
            {
                txtEmpty.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtEmpty.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Returns true as soon as one of the seven days has Selected set; for example, only Friday
        /// selected gives true. All seven false gives false.
        /// </summary>
        private bool IsAnyTimespanSelected(TimeSpans timeSpans)
        {
            if ((timeSpans.Monday.Selected == true) ||
             (timeSpans.Tuesday.Selected == true) ||
             (timeSpans.Wednesday.Selected == true) ||
             (timeSpans.Thursday.Selected == true) ||
             (timeSpans.Friday.Selected == true) ||
             (timeSpans.Saturday.Selected == true) ||
             (timeSpans.Sunday.Selected == true))
                
            {
                return true;
            }

            return false;
        }
    }
}
