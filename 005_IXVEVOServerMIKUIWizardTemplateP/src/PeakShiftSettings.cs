using System;
using System.Globalization;
using System.Web.Script.Serialization;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// The Peak Shift page's data rules: the "PeakPower" JSON that SDKCore's power-management plugin stores
    /// (days without peak hours are null), the times as "HH:mm" (24:00 is the end of the day).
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
    }
}
