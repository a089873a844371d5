/*
 * A row control built in code that shows one day's peak hours as "Day: start - stop" next to a
 * Delete button. The text follows the Day and TimeSpan dependency properties through a
 * multi-binding, and the button forwards to the Delete event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// One row of PeakHourContainer: a day's peak hours and a button that removes them.
    /// Delete is raised with the day name as sender, as PeakHourContainer.timeSpan_Delete reads it.
    /// </summary>
    public class PeakHourItem : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the default value is null until the container sets it.
        /// </summary>
        public static readonly DependencyProperty DayProperty = DependencyProperty.Register(
            "Day", typeof(string), typeof(PeakHourItem));

        public static readonly DependencyProperty TimeSpanProperty = DependencyProperty.Register(
            "TimeSpan", typeof(Datetime), typeof(PeakHourItem));

        public event EventHandler Delete;

        public string Day
        {
            get { return (string)GetValue(DayProperty); }
            set { SetValue(DayProperty, value); }
        }

        public Datetime TimeSpan
        {
            get { return (Datetime)GetValue(TimeSpanProperty); }
            set { SetValue(TimeSpanProperty, value); }
        }

        public PeakHourItem()
        {
            TextBlock text = new TextBlock { Width = 200, VerticalAlignment = VerticalAlignment.Center };
            // The three bound values are formatted into one string, e.g. Day "Monday" with
            // StartTime "08:00" and StopTime "17:00" shows "Monday: 08:00 - 17:00".
            MultiBinding binding = new MultiBinding { StringFormat = "{0}: {1} - {2}" };
            // Source = this binds to the control's own properties, not to its DataContext.
            binding.Bindings.Add(new Binding("Day") { Source = this });
            binding.Bindings.Add(new Binding("TimeSpan.StartTime") { Source = this });
            binding.Bindings.Add(new Binding("TimeSpan.StopTime") { Source = this });
            text.SetBinding(TextBlock.TextProperty, binding);

            Button delete = new Button { Content = "Delete", Margin = new Thickness(10, 2, 0, 2) };
            // The sender is the Day string, not the button or this control, so handlers must cast
            // the sender to string. With no subscribers, the null-conditional call does nothing.
            delete.Click += (sender, e) => Delete?.Invoke(Day, EventArgs.Empty);

            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(text);
            row.Children.Add(delete);
            Content = row;
        }
    }
}
