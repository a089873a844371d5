using System;
using System.Globalization;
using System.Web.Script.Serialization;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// The Peak Shift page's data rules: the "PeakPower" JSON that SDKCore's power-management plugin stores
    /// (days without peak hours are null), the times as "HH:mm" (24:00 is the end of the day) and the time-span
    /// check made before the page is left or saved.
    /// </summary>
    public static class PeakShiftSettings
    {
        public const string PeakPowerKey = "PeakPower";

        public static readonly string[] Days = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

        public static Datetime GetDay(TimeSpans timeSpans, string day)
        {
            return (Datetime)typeof(TimeSpans).GetProperty(day).GetValue(timeSpans);
        }

        /// <summary>JSON of the policy; a day that is not selected is stored as null.</summary>
        public static string ToJson(PeakPower peakPower)
        {
            PeakPower saved = (PeakPower)peakPower.Clone();
            foreach (string day in Days)
            {
                Datetime span = GetDay(saved.PeakShiftTimeSpans, day);
                if (span != null && !span.Selected)
                {
                    typeof(TimeSpans).GetProperty(day).SetValue(saved.PeakShiftTimeSpans, null);
                }
            }
            return new JavaScriptSerializer().Serialize(saved);
        }

        /// <summary>Reads the stored JSON; every day gets an entry, those stored as null are not selected.</summary>
        public static PeakPower FromJson(string json)
        {
            PeakPower peakPower = string.IsNullOrEmpty(json) ? null : new JavaScriptSerializer().Deserialize<PeakPower>(json);
            peakPower = peakPower ?? new PeakPower();
            peakPower.PeakShiftTimeSpans = peakPower.PeakShiftTimeSpans ?? new TimeSpans();
            foreach (string day in Days)
            {
                if (GetDay(peakPower.PeakShiftTimeSpans, day) == null)
                {
                    typeof(TimeSpans).GetProperty(day).SetValue(peakPower.PeakShiftTimeSpans, new Datetime { Selected = false });
                }
            }
            return peakPower;
        }

        /// <summary>Time of day of a TimespanSelector value (hours counted from DateTime.MinValue).</summary>
        public static string ToTimeString(DateTime time)
        {
            int minutes = (int)Math.Round((time - DateTime.MinValue).TotalMinutes);
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", minutes / 60, minutes % 60);
        }

        /// <summary>Minutes from midnight of an "H:mm" time, 00:00 to 24:00.</summary>
        public static bool TryParseTime(string text, out int minutes)
        {
            minutes = -1;
            string[] parts = (text ?? "").Split(':');
            if (parts.Length != 2 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int hours)
                || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int mins) || mins > 59)
            {
                return false;
            }
            minutes = hours * 60 + mins;
            return minutes <= 24 * 60;
        }

        public static bool Validate(PeakPower peakPower, out string message)
        {
            foreach (string day in Days)
            {
                Datetime span = GetDay(peakPower.PeakShiftTimeSpans, day);
                if (span == null || !span.Selected)
                {
                    continue;
                }
                if (!TryParseTime(span.StartTime, out int start) || !TryParseTime(span.StopTime, out int stop) || start >= stop)
                {
                    message = string.Format("Invalid time span for {0}: the start time must be before the stop time.", day);
                    return false;
                }
            }
            message = string.Empty;
            return true;
        }
    }
}
