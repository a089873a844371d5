using System;
using IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement;
using Xunit;

namespace IXVEVO.PowerManagement.Tests
{
    public class PeakPowerTests
    {
        // The "PeakPower" value of SDKCore's power-management sample (019 Program.cs)
        private const string SdkSample = "{\"PeakShiftTimeSpans\":{\"Sunday\":{\"StartTime\":\"13:01\",\"StopTime\":\"14:05\"},\"Monday\":null,\"Tuesday\":null,\"Wednesday\":null,\"Thursday\":null,\"Friday\":null,\"Saturday\":null},\"ShiftToACPower\":\"14\"}";

        [Fact]
        public void PageBuiltPeakPowerSavesAsTheJsonSdkCoreReads()
        {
            // as PeakShiftPage does: a new policy, "set peak hours" for Monday 13-24, shift value typed in
            PeakPower peakPower = PeakShiftSettings.FromJson(null);
            Datetime monday = PeakShiftSettings.GetDay(peakPower.PeakShiftTimeSpans, "Monday");
            monday.StartTime = PeakShiftSettings.ToTimeString(DateTime.MinValue.AddHours(13));
            monday.StopTime = PeakShiftSettings.ToTimeString(DateTime.MinValue.AddHours(24));
            monday.Selected = true;
            peakPower.ShiftToACPower = "14";

            Assert.Equal("{\"PeakShiftTimeSpans\":{\"Sunday\":null,\"Monday\":{\"StartTime\":\"13:00\",\"StopTime\":\"24:00\"},\"Tuesday\":null,\"Wednesday\":null,\"Thursday\":null,\"Friday\":null,\"Saturday\":null},\"ShiftToACPower\":\"14\"}",
                PeakShiftSettings.ToJson(peakPower));

            // a day deleted in PeakHourContainer (Selected = false) is saved as null again
            monday.Selected = false;
            Assert.Contains("\"Monday\":null", PeakShiftSettings.ToJson(peakPower));
        }

        [Fact]
        public void StoredJsonLoadsForEditAndSavesBackUnchanged()
        {
            PeakPower loaded = PeakShiftSettings.FromJson(SdkSample);

            Datetime sunday = PeakShiftSettings.GetDay(loaded.PeakShiftTimeSpans, "Sunday");
            Assert.True(sunday.Selected);
            Assert.Equal("13:01", sunday.StartTime);
            Assert.Equal("14:05", sunday.StopTime);
            Assert.Equal("14", loaded.ShiftToACPower);
            foreach (string day in new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" })
            {
                // null days get an unselected entry, so the page's controls never meet a null day
                Assert.False(PeakShiftSettings.GetDay(loaded.PeakShiftTimeSpans, day).Selected);
            }

            Assert.Equal(SdkSample, PeakShiftSettings.ToJson(loaded));
        }
    }
}
