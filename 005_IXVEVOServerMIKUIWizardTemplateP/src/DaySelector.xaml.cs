/*
 * Holds one SelectedDay object per weekday in dependency properties and drives them from a
 * select-all check box. The constructor first builds the XAML-defined controls. It then gives each
 * day its own SelectedDay and tags each day check box with its DayOfWeek. Clicking the select-all
 * box copies its new state into all seven Selected flags, whose change notifications reach
 * anything bound to them. Unchecking a day box clears the select-all box.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Interaction logic for DaySelector.xaml
    /// </summary>
    public partial class DaySelector : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each day property starts as null until the constructor
        /// assigns a SelectedDay. The same holds for the six registrations below.
        /// </summary>
        public static DependencyProperty SundayProperty = DependencyProperty.Register(
            "Sunday", typeof(SelectedDay), typeof(DaySelector));

        public static DependencyProperty MondayProperty = DependencyProperty.Register(
            "Monday", typeof(SelectedDay), typeof(DaySelector));

        public static DependencyProperty TuesdayProperty = DependencyProperty.Register(
            "Tuesday", typeof(SelectedDay), typeof(DaySelector));

        public static DependencyProperty WednesdayProperty = DependencyProperty.Register(
            "Wednesday", typeof(SelectedDay), typeof(DaySelector));

        public static DependencyProperty ThursdayProperty = DependencyProperty.Register(
            "Thursday", typeof(SelectedDay), typeof(DaySelector));

        public static DependencyProperty FridayProperty = DependencyProperty.Register(
            "Friday", typeof(SelectedDay), typeof(DaySelector));

        public static DependencyProperty SaturdayProperty = DependencyProperty.Register(
            "Saturday", typeof(SelectedDay), typeof(DaySelector));
        

        /// <summary>
        /// A binding that sets this property calls SetValue directly and skips this setter, so no
        /// logic should be added here.
        /// </summary>
        public SelectedDay Sunday
        {
            get { return (SelectedDay)GetValue(SundayProperty); }
            set
            {
                SetValue(SundayProperty, value);
            }
        }

        public SelectedDay Monday
        {
            get { return (SelectedDay)GetValue(MondayProperty); }
            set
            {
                SetValue(MondayProperty, value);
            }
        }
        
        public SelectedDay Tuesday
        {
            get { return (SelectedDay)GetValue(TuesdayProperty); }
            set
            {
                SetValue(TuesdayProperty, value);
            }
        }

        public SelectedDay Wednesday
        {
            get { return (SelectedDay)GetValue(WednesdayProperty); }
            set
            {
                SetValue(WednesdayProperty, value);
            }
        }

        public SelectedDay Thursday
        {
            get { return (SelectedDay)GetValue(ThursdayProperty); }
            set
            {
                SetValue(ThursdayProperty, value);
            }
        }


        public SelectedDay Friday
        {
            get { return (SelectedDay)GetValue(FridayProperty); }
            set
            {
                SetValue(FridayProperty, value);
            }
        }

        public SelectedDay Saturday
        {
            get { return (SelectedDay)GetValue(SaturdayProperty); }
            set
            {
                SetValue(SaturdayProperty, value);
            }
        }

        public DaySelector()
        {
            // Must run before the assignments below because it creates chkMonday and the other
            // named controls. Setting their Tag earlier would hit a null field.
            InitializeComponent();

            // Each instance gets new SelectedDay objects, so two DaySelector controls never share
            // day state, and every day starts unselected.
            this.Sunday = new SelectedDay(System.DayOfWeek.Sunday);
            this.Monday = new SelectedDay(System.DayOfWeek.Monday);
            this.Tuesday = new SelectedDay(System.DayOfWeek.Tuesday);
            this.Wednesday = new SelectedDay(System.DayOfWeek.Wednesday);
            this.Thursday = new SelectedDay(System.DayOfWeek.Thursday);
            this.Friday = new SelectedDay(System.DayOfWeek.Friday);
            this.Saturday = new SelectedDay(System.DayOfWeek.Saturday);

            // The Tag carries each box's DayOfWeek, so a handler that receives the box as sender
            // can read which day it stands for.
            this.chkMonday.Tag = System.DayOfWeek.Monday;
            this.chkTuesday.Tag = System.DayOfWeek.Tuesday;
            this.chkWednesday.Tag = System.DayOfWeek.Wednesday;
            this.chkThursday.Tag = System.DayOfWeek.Thursday;
            this.chkFriday.Tag = System.DayOfWeek.Friday;
            this.chkSaturday.Tag = System.DayOfWeek.Saturday;
            this.chkSunday.Tag = System.DayOfWeek.Sunday;
        }
        /// <summary>
        /// Any day being unchecked clears the select-all box so it no longer claims every day is
        /// on. Nothing in this class sets it back to true when all days are checked one by one.
        /// </summary>
        private void chkDay_Unchecked(object sender, RoutedEventArgs e)
        {
            this.chkSelectAll.IsChecked = false;
        }
        private void chkSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // By the time Click fires, the check box has already toggled, so IsChecked holds the
            // new state. For example, an unchecked box that is clicked gives true, and all seven
            // days become selected.
            bool? isChecked = this.chkSelectAll.IsChecked;
            this.Sunday.Selected = (bool)isChecked;
            this.Monday.Selected = (bool)isChecked;
            this.Tuesday.Selected = (bool)isChecked;
            this.Wednesday.Selected = (bool)isChecked;
            this.Thursday.Selected = (bool)isChecked;
            this.Friday.Selected = (bool)isChecked;
            this.Saturday.Selected = (bool)isChecked;
        }
    }
}
