/*
 * Turns a TimeSpans object into the list of days whose Selected flag is set, for use in a one-way
 * binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{ 
  class TimeSpansToSelectedDaysConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or any value that is not a TimeSpans, yields null rather than an empty
            // list.
            var timeSpans = value as TimeSpans;
            if (timeSpans == null)
                return null;

            // Days are added Monday first and Sunday last, regardless of the DayOfWeek numbering.
            // For example, Sunday and Tuesday selected gives [Tuesday, Sunday], and none selected
            // gives an empty list.
            var selectedDays = new List<DayOfWeek>();
            if (timeSpans.Monday.Selected)
                selectedDays.Add(DayOfWeek.Monday);

            if (timeSpans.Tuesday.Selected)
                selectedDays.Add(DayOfWeek.Tuesday);

            if (timeSpans.Wednesday.Selected)
                selectedDays.Add(DayOfWeek.Wednesday);

            if (timeSpans.Thursday.Selected)
                selectedDays.Add(DayOfWeek.Thursday);

            if (timeSpans.Friday.Selected)
                selectedDays.Add(DayOfWeek.Friday);

            if (timeSpans.Saturday.Selected)
                selectedDays.Add(DayOfWeek.Saturday);

            if (timeSpans.Sunday.Selected)
                selectedDays.Add(DayOfWeek.Sunday);

            return selectedDays;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only display is supported; a two-way binding that writes back through this converter
            // gets NotSupportedException.
            throw new NotSupportedException();
        }
        #endregion
    } 
}
