/*
 * Backs a WPF page that edits the OSRecovery feature settings: platform recovery on or off, a
 * weekly recovery schedule, a weekly image download schedule, the recovery image and agent
 * sources, custom failover image locations, retry settings and driver and security options. Most
 * settings are private string properties that map a checkbox, combo box or text box to
 * "Enable"/"Disable", a day bitmask, a comma-separated day list or an "HH:mm" time.
 * PopulateUIFromPluginDictionary pushes dictionary values through those properties into the
 * controls, and PopulatePluginDictionaryFromUI reads them back under the same keys. Checked,
 * Unchecked and selection handlers keep dependent controls enabled, checked or visible together.
 * The failover image list is an ObservableCollection shown in a data grid whose add button is
 * disabled once two entries exist.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for PlatformRecovery.xaml
    /// </summary>
    public partial class PlatformRecovery : UserControl, ITabbedPluginPage
    {
        /// <summary>
        /// Values written to the dictionary for every on/off setting. The setters treat only an
        /// exact, case-sensitive "Enable" as on, so any other string, such as "enable" or an empty
        /// string, unchecks the box.
        /// </summary>
        private const string ENABLED = "Enable";
        private const string DISABLED = "Disable";
        /// <summary>
        /// Fallbacks that the schedule getters return when their combo box is null, and the initial
        /// selections. "09" and "00" are entries in the lists built by SetHourList and
        /// SetMinutesList, so selecting them by value succeeds.
        /// </summary>
        private const string DefaultScheduleHour = "09";
        private const string DefaultScheduleMinute = "00";
        /// <summary>
        /// Step for the minute list, giving the twelve entries 0, 5, 10 … 55.
        /// </summary>
        private const int DefaultScheduleMinuteIncrement = 5;
        /// <summary>
        /// Applied to whole numbers, this zero-pads to two digits: 3 becomes "03" and 12 stays
        /// "12". The optional decimal places never show for integers.
        /// </summary>
        private const string DefaultScheduleHourAndMinuteFormat = "00.##";
        /// <summary>
        /// Items of both meridian combo boxes. Convert12HourTo24Hour also compares against Am
        /// exactly, so any other text counts as afternoon.
        /// </summary>
        private const string Am = "AM";
        private const string Pm = "PM";
        /// <summary>
        /// Cap on failover images. IsFailOverImageAddButtonEnabled only disables the add button at
        /// this count. The collection itself accepts more, for example from deserialized dictionary
        /// data.
        /// </summary>
        private const int MAX_FALL_OVER_IMAGES_ALLOWED = 2;

        public PlatformRecovery()
        {
            // Controls must exist before the time lists are filled. The time lists must be filled
            // before any schedule property reads SelectedItem.
            InitializeComponent();
            SetTimeList();
            // Selects index 1 of SelectHPImage as the default image type. A selection change here
            // can run SelectHPImage_SelectionChanged, which adjusts driversCB.
            HPPlatformImage = 1;
            // Must run before IsFailOverImageAddButtonEnabled is read, because that property
            // dereferences the collection without a null check.
            InitializeFallOverCustomImageDataGrid();
        }

        /// <summary>
        /// The failover data grid is bound to this exact instance. Replacing it, as
        /// PopulateUIFromPluginDictionary does when it deserializes a list, requires reassigning
        /// the grid's ItemsSource and recomputing the add button state.
        /// </summary>
        public ObservableCollection<CustomImage> failOverCustomImages { get; set; }

        /// <summary>
        /// Master switch for the page. Only IsChecked == true yields "Enable"; both false and null
        /// (indeterminate) yield "Disable". Setting it can raise plateformRecCB_Checked or
        /// plateformRecCB_Unchecked, which enable or reset most other controls.
        /// </summary>
        public string PlatformRecoveryVal
        {
            get
            {
                if (plateformRecCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                // With ENABLED.Equals(value), a null value simply means disabled rather than
                // throwing.
                if (ENABLED.Equals(value))
                {
                    plateformRecCB.IsChecked = true;
                }
                else
                {
                    plateformRecCB.IsChecked = false;
                }
            }

        }


        /// <summary>
        /// Wraps the scheduled recovery checkbox. Its Checked and Unchecked handlers toggle
        /// grpScheduleRecoveryFrequency.
        /// </summary>
        private string SchPlatformRecoveryVal
        {
            get
            {
                if (schedPlatRecCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (ENABLED.Equals(value))
                {
                    schedPlatRecCB.IsChecked = true;
                }
                else
                {
                    schedPlatRecCB.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Wraps secureEraseCB. plateformRecCB_Checked checks this box and plateformRecCB_Unchecked
        /// clears it, so its value depends on the order in which properties are set.
        /// </summary>
        private string SecureEraseVal
        {
            get
            {
                if (secureEraseCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (ENABLED.Equals(value))
                {
                    secureEraseCB.IsChecked = true;
                }
                else
                {
                    secureEraseCB.IsChecked = false;
                }
            }
        }


        /// <summary>
        /// Wraps chkImageDownload, the switch for the weekly image download schedule.
        /// </summary>
        public string ImageDownloadVal
        {
            get
            {
                return chkImageDownload.IsChecked == true ? ENABLED : DISABLED;
            }
            set
            {
                if (ENABLED.Equals(value))
                {
                    chkImageDownload.IsChecked = true;
                }
                else
                {
                    chkImageDownload.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The seven Sch*DayVal properties wrap sunCB to satCB of the recovery schedule. Their
        /// setters call value.Equals, so a null value throws NullReferenceException, unlike the
        /// ENABLED.Equals(value) form used above.
        /// </summary>
        private string SchSunDayVal
        {
            get
            {
                if (sunCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    sunCB.IsChecked = true;
                }
                else
                {
                    sunCB.IsChecked = false;
                }
            }
        }

        private string SchMonDayVal
        {
            get
            {
                if (monCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    monCB.IsChecked = true;
                }
                else
                {
                    monCB.IsChecked = false;
                }
            }
        }

        private string SchTueDayVal
        {
            get
            {
                if (tueCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    tueCB.IsChecked = true;
                }
                else
                {
                    tueCB.IsChecked = false;
                }
            }
        }

        private string SchWedDayVal
        {
            get
            {
                if (wedCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    wedCB.IsChecked = true;
                }
                else
                {
                    wedCB.IsChecked = false;
                }
            }
        }

        private string SchThuDayVal
        {
            get
            {
                if (thuCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    thuCB.IsChecked = true;
                }
                else
                {
                    thuCB.IsChecked = false;
                }
            }
        }

        private string SchFriDayVal
        {
            get
            {
                if (friCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    friCB.IsChecked = true;
                }
                else
                {
                    friCB.IsChecked = false;
                }
            }
        }

        private string SchSatDayVal
        {
            get
            {
                if (satCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    satCB.IsChecked = true;
                }
                else
                {
                    satCB.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The seven ImageDownload*DayVal properties wrap cbSun to cbSat of the image download
        /// schedule, with the same null behavior as the recovery day properties.
        /// </summary>
        private string ImageDownloadSunDayVal
        {
            get
            {
                if (cbSun.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbSun.IsChecked = true;
                }
                else
                {
                    cbSun.IsChecked = false;
                }
            }
        }

        private string ImageDownloadMonDayVal
        {
            get
            {
                if (cbMon.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbMon.IsChecked = true;
                }
                else
                {
                    cbMon.IsChecked = false;
                }
            }
        }

        private string ImageDownloadTueDayVal
        {
            get
            {
                if (cbTue.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbTue.IsChecked = true;
                }
                else
                {
                    cbTue.IsChecked = false;
                }
            }
        }

        private string ImageDownloadWedDayVal
        {
            get
            {
                if (cbWed.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbWed.IsChecked = true;
                }
                else
                {
                    cbWed.IsChecked = false;
                }
            }
        }

        private string ImageDownloadThuDayVal
        {
            get
            {
                if (cbThu.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbThu.IsChecked = true;
                }
                else
                {
                    cbThu.IsChecked = false;
                }
            }
        }

        private string ImageDownloadFriDayVal
        {
            get
            {
                if (cbFri.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbFri.IsChecked = true;
                }
                else
                {
                    cbFri.IsChecked = false;
                }
            }
        }

        private string ImageDownloadSatDayVal
        {
            get
            {
                if (cbSat.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbSat.IsChecked = true;
                }
                else
                {
                    cbSat.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Wraps selectAlldaysCB. The SelectedDays setter turns it on only when all seven day bits
        /// are present.
        /// </summary>
        private string SchAllDayVal
        {
            get
            {
                if (selectAlldaysCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    selectAlldaysCB.IsChecked = true;
                }
                else
                {
                    selectAlldaysCB.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Wraps cbSelectAllDays. The ImageDownloadSelectedDays setter turns it on only when seven
        /// matching day tokens were counted.
        /// </summary>
        private string OSImageDownloadSchAllDay
        {
            get
            {
                if (cbSelectAllDays.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (value.Equals(ENABLED))
                {
                    cbSelectAllDays.IsChecked = true;
                }
                else
                {
                    cbSelectAllDays.IsChecked = false;
                }
            }
        }


        /// <summary>
        /// Hour of the recovery schedule in 24-hour form, built from the 12-hour hour combo and the
        /// meridian combo.
        /// </summary>
        private string SchHourVal
        {
            get
            {
                // For example, "03" with "PM" gives "15", and "12" with "AM" gives "00". Both
                // combos need a selection, since ToString on a null SelectedItem throws. The null
                // check covers only schdHourTime.
                return schdHourTime != null ? Convert12HourTo24Hour(schdHourTime.SelectedItem.ToString(),schdTimeMeridian.SelectedItem.ToString()) : DefaultScheduleHour;
            }
            set
            {
                if (schdHourTime != null)
                {
                    string amorpm;
                    // For example, "15" selects "03" with PM, and "00" selects "12" with AM. Hours
                    // 1–11 pass through unchanged, so they only match a list entry such as "09" if
                    // the input already has two digits.
                    schdHourTime.SelectedItem = Convert24To12Hour(value,out amorpm);
                    schdTimeMeridian.SelectedItem = amorpm;
                }
            }
        }

        /// <summary>
        /// Minute of the recovery schedule as the combo's text. A value has to equal one of "00",
        /// "05" … "55" to correspond to a list item.
        /// </summary>
        private string SchMinVal
        {
            get
            {
                return schdMinutesTime != null ? schdMinutesTime.SelectedItem.ToString() : DefaultScheduleMinute;
            }
            set
            {
                if (schdMinutesTime != null)
                {
                    schdMinutesTime.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Image download time as "HH:mm" in 24-hour form. For example, hour "07", meridian "PM"
        /// and minute "30" give "19:30".
        /// </summary>
        private string ImageDownloadTimeVal
        {
            get
            {
                string hour = schduleHourTime != null ? Convert12HourTo24Hour(schduleHourTime.SelectedItem.ToString(), schduleTimeMeridian.SelectedItem.ToString()) : DefaultScheduleHour;
                string min = schduleMinutesTime != null ? schduleMinutesTime.SelectedItem.ToString() : DefaultScheduleMinute;
              
                return hour  + ":" + min;
            }
            set
            {
                // A value with no colon is ignored. A value with more than one colon is also
                // ignored, because it splits into more than two parts. In both cases the combos
                // stay as they were. A null value throws.
                if (!value.Contains(":")) return;

                var hourAndMinuteVals = value.Split( ':');
                if (hourAndMinuteVals.Length!=2) return;

                string amorpm;
                // Convert24To12Hour yields the meridian through its out parameter, so the hour and
                // the meridian are always set as a pair.
                schduleHourTime.SelectedItem = Convert24To12Hour(hourAndMinuteVals[0],out amorpm);
                schduleMinutesTime.SelectedItem = hourAndMinuteVals[1];
                schduleTimeMeridian.SelectedItem = amorpm;
            }
        }

        /// <summary>
        /// Recovery schedule days as a decimal bitmask string: Sunday 1, Monday 2, Tuesday 4,
        /// Wednesday 8, Thursday 16, Friday 32, Saturday 64.
        /// </summary>
        private string SelectedDays
        {
            get
            {
                try
                {
                    // For example, Monday, Wednesday and Friday give 2|8|32 = 42, so "42". All
                    // seven days give 127, and no day gives "0".
                    ushort days = 0;
                    if (SchMonDayVal.Equals(ENABLED))
                    {
                        days |= 2;

                    }
                    if (SchTueDayVal.Equals(ENABLED))
                    {
                        days |= 4;
                    }
                    if (SchWedDayVal.Equals(ENABLED))
                    {
                        days |= 8;
                    }
                    if (SchThuDayVal.Equals(ENABLED))
                    {
                        days |= 16;
                    }
                    if (SchFriDayVal.Equals(ENABLED))
                    {
                        days |= 32;
                    }
                    if (SchSatDayVal.Equals(ENABLED))
                    {
                        days |= 64;
                    }
                    if (SchSunDayVal.Equals(ENABLED))
                    {
                        days |= 1;
                    }
                    return days.ToString();
                }
                catch
                {
                    // Any exception from the day getters produces an empty string instead of a
                    // number.
                    return "";
                }
            }
            set
            {
                try
                {
                    // Non-numeric or out-of-range text, such as "abc", "-1" or "70000", makes
                    // Convert.ToUInt16 throw before any checkbox changes, and the empty catch
                    // swallows it. Bits above 64 are ignored.
                    ushort days = Convert.ToUInt16(value);
                    int numDaysSelected = 0;
                    if ((ushort)(days & 2) != 0)
                    {
                        SchMonDayVal = ENABLED;
                        numDaysSelected++;
                    }
                    else
                    {
                        SchMonDayVal = DISABLED;
                    }

                    if ((ushort)(days & 4) != 0)
                    {
                        SchTueDayVal = ENABLED;
                        numDaysSelected++;
                    }
                    else
                    {
                        SchTueDayVal = DISABLED;
                    }

                    if ((ushort)(days & 8) != 0)
                    {
                        SchWedDayVal = ENABLED;
                        numDaysSelected++;
                    }
                    else
                    {
                        SchWedDayVal = DISABLED;
                    }

                    if ((ushort)(days & 16) != 0)
                    {
                        SchThuDayVal = ENABLED;
                        numDaysSelected++;
                    }
                    else
                    {
                        SchThuDayVal = DISABLED;
                    }

                    if ((ushort)(days & 32) != 0)
                    {
                        SchFriDayVal = ENABLED;
                        numDaysSelected++;
                    }
                    else
                    {
                        SchFriDayVal = DISABLED;
                    }

                    if ((ushort)(days & 64) != 0)
                    {
                        SchSatDayVal = ENABLED;
                        numDaysSelected++;
                    }
                    else
                    {
                        SchSatDayVal = DISABLED;
                    }

                    if ((ushort)(days & 1) != 0)
                    {
                        SchSunDayVal = ENABLED;
                        numDaysSelected++;
                    }
                    else
                    {
                        SchSunDayVal = DISABLED;
                    }

                    // The count reaches 7 only for the pattern 127, the only case in which
                    // select-all is ticked.
                    if (numDaysSelected == 7)
                    {
                        SchAllDayVal = ENABLED;
                    }
                    else
                    {
                        SchAllDayVal = DISABLED;
                    }
                    // Refreshes the summary text of selectDaysComboBox after the day boxes change.
                    UpdateScheduledSureRecover();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Image download days as the Content text of each checked cbMon to cbSun, joined by commas
        /// in Monday-to-Sunday order.
        /// </summary>
        private string ImageDownloadSelectedDays
        {
            get
            {
                string selectedDays = string.Empty;
                List<string> selectedDaysList = new List<string>();

                if (ImageDownloadMonDayVal.Equals(ENABLED))
                {
                    // Monday is the only day added without a leading comma. Every later day
                    // prepends one, and the leading comma is trimmed afterwards.
                    selectedDays += cbMon.Content.ToString();
                }
                if (ImageDownloadTueDayVal.Equals(ENABLED))
                {
                    selectedDays += ",";
                    selectedDays += cbTue.Content.ToString();
                }
                if (ImageDownloadWedDayVal.Equals(ENABLED))
                {
                    selectedDays += ",";
                    selectedDays += cbWed.Content.ToString();
                }
                if (ImageDownloadThuDayVal.Equals(ENABLED))
                {
                    selectedDays += ",";
                    selectedDays += cbThu.Content.ToString();
                }
                if (ImageDownloadFriDayVal.Equals(ENABLED))
                {
                    selectedDays += ",";
                    selectedDays += cbFri.Content.ToString();
                }
                if (ImageDownloadSatDayVal.Equals(ENABLED))
                {
                    selectedDays += ",";
                    selectedDays += cbSat.Content.ToString();
                }
                if (ImageDownloadSunDayVal.Equals(ENABLED))
                {
                    selectedDays += ",";
                    selectedDays += cbSun.Content.ToString();
                }

                // For example, if only Tuesday and Sunday are checked, the string ",<Tue
                // content>,<Sun content>" loses its first comma. With no day checked the result is
                // an empty string.
                return selectedDays.TrimStart(',');
            }
            set
            {
                var numberOfSelectDays = 0;
                // Splits on the literal comma. An empty string yields one empty token, so every
                // day ends up disabled. A null value makes Regex.Split throw
                // ArgumentNullException.
                string[] daylist = Regex.Split(value, ",");
                // For each token, every day is tested. A day is enabled when the token equals its
                // Content exactly, including case. It is disabled only when its Content appears
                // nowhere in the list, so a later non-matching token cannot undo an earlier match.
                foreach (var selectedDay in daylist)
                {
                    if (Equals(selectedDay, cbMon.Content))
                    {
                        ImageDownloadMonDayVal = ENABLED;
                        numberOfSelectDays++;
                    }
                    else if (Array.IndexOf(daylist, cbMon.Content) < 0)
                        ImageDownloadMonDayVal = DISABLED;

                    if (Equals(selectedDay, cbTue.Content))
                    {
                        ImageDownloadTueDayVal = ENABLED;
                        numberOfSelectDays++;
                    }
                    else if (Array.IndexOf(daylist, cbTue.Content) < 0)
                        ImageDownloadTueDayVal = DISABLED;

                    if (Equals(selectedDay, cbWed.Content))
                    {
                        ImageDownloadWedDayVal = ENABLED;
                        numberOfSelectDays++;
                    }
                    else if (Array.IndexOf(daylist, cbWed.Content) < 0)
                        ImageDownloadWedDayVal = DISABLED;

                    if (Equals(selectedDay, cbThu.Content))
                    {
                        ImageDownloadThuDayVal = ENABLED;
                        numberOfSelectDays++;
                    }
                    else if (Array.IndexOf(daylist, cbThu.Content) < 0)
                        ImageDownloadThuDayVal = DISABLED;

                    if (Equals(selectedDay, cbFri.Content))
                    {
                        ImageDownloadFriDayVal = ENABLED;
                        numberOfSelectDays++;
                    }
                    else if (Array.IndexOf(daylist, cbFri.Content) < 0)
                        ImageDownloadFriDayVal = DISABLED;

                    if (Equals(selectedDay, cbSat.Content))
                    {
                        ImageDownloadSatDayVal = ENABLED;
                        numberOfSelectDays++;
                    }
                    else if (Array.IndexOf(daylist, cbSat.Content) < 0)
                        ImageDownloadSatDayVal = DISABLED;

                    if (Equals(selectedDay, cbSun.Content))
                    {
                        ImageDownloadSunDayVal = ENABLED;
                        numberOfSelectDays++;
                    }
                    else if (Array.IndexOf(daylist, cbSun.Content) < 0)
                        ImageDownloadSunDayVal = DISABLED;

                }

                // The count is of matching tokens, not of distinct days, so a repeated day token
                // counts twice toward the seven.
                if (numberOfSelectDays == 7)
                {
                    OSImageDownloadSchAllDay = ENABLED;
                }
                else
                {
                    OSImageDownloadSchAllDay = DISABLED;
                }
                // Refreshes the summary text of cbSelectDays to match the boxes just set.
                UpdateImageDownloadSelectDaysCombo();
            }
        }

        /// <summary>
        /// PRRecoveryImageLocation.HP when ImageFromHPRB is checked, otherwise Custom. The getter
        /// reads IsChecked.Value, which throws if IsChecked is null. The setter only checks one
        /// radio button.
        /// </summary>
        public PRRecoveryImageLocation RecoveryImageURLOption
        {
            get
            {
                if (ImageFromHPRB.IsChecked.Value)
                {
                    return PRRecoveryImageLocation.HP;
                }
                else
                {
                    return PRRecoveryImageLocation.Custom;
                }
            }
            set
            {
                if (value == PRRecoveryImageLocation.HP)
                {
                    ImageFromHPRB.IsChecked = true;
                }
                else
                {
                    CustomSelRB.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Same pattern for the recovery agent source: RecoveryAgentFromHPRB maps to DSAHPAddresss,
        /// and anything else maps to CustomUrl.
        /// </summary>
        public PRAgentRecoveryImageLocation AgentRecoveryImageURLOption
        {
            get
            {
                if (RecoveryAgentFromHPRB.IsChecked.Value)
                {
                    return PRAgentRecoveryImageLocation.DSAHPAddresss;
                }
                else
                {
                    return PRAgentRecoveryImageLocation.CustomUrl;
                }
            }
            set
            {
                if (value == PRAgentRecoveryImageLocation.DSAHPAddresss)
                {
                    RecoveryAgentFromHPRB.IsChecked = true;
                }
                else
                {
                    RecoveryAgentCustomSelRB.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Wraps driversCB. Its enabled and checked state is also forced by
        /// HPDeviceDriverSelection, SelectHPImage_SelectionChanged and the wolfSecurityCB handlers.
        /// </summary>
        private string PlatformDriver
        {
            get
            {
                if (driversCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (ENABLED.Equals(value))
                {
                    driversCB.IsChecked = true;
                }
                else
                {
                    driversCB.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Wraps wolfSecurityCB. Both plateformRecCB handlers clear this box.
        /// </summary>
        private string WolfSecurity
        {
            get
            {
                if (wolfSecurityCB.IsChecked == true)
                {
                    return ENABLED;
                }
                else
                {
                    return DISABLED;
                }
            }
            set
            {
                if (ENABLED.Equals(value))
                {
                    wolfSecurityCB.IsChecked = true;
                }
                else
                {
                    wolfSecurityCB.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Text of customKeyTB. browseButton_Click fills it with a chosen file path, and
        /// IsCustomRecoveryVerificationKey passes it on to RsaKeyHelper.keyFactory.
        /// </summary>
        private string CustomKey
        {
            get
            {
                return customKeyTB.Text;
            }
            set
            {
                customKeyTB.Text = value;
            }
        }

        /// <summary>
        /// Custom agent location and key text, checked together by
        /// IsCustomAgentRevoveryImageLocationValid.
        /// </summary>
        private string AgentCustomURL
        {
            get
            {
                return customAgentURLLoc.Text;
            }
            set
            {
                customAgentURLLoc.Text = value;
            }
        }

        private string AgentCustomKey
        {
            get
            {
                return customAgentKeyTB.Text;
            }
            set
            {
                customAgentKeyTB.Text = value;
            }
        }

        /// <summary>
        /// Agent credentials go into the dictionary exactly as typed. The password comes from the
        /// PasswordBox as a plain string.
        /// </summary>
        private string AgentUserName
        {
            get
            {
                return tbAgentUserName.Text;
            }
            set
            {
                tbAgentUserName.Text = value;
            }
        }


        /// <summary>
        /// Reads the selected value of ComboRetryAttempts. The getter needs a selection, because
        /// ToString on a null SelectedValue throws.
        /// </summary>
        private string NumberOfRetries
        {
            get
            {
                return ComboRetryAttempts.SelectedValue.ToString();
            }
            set
            {
                ComboRetryAttempts.SelectedValue = value;
            }
        }

        /// <summary>
        /// Reads the selected value of ComboWaitBetweenRetries, with the same need for a selection
        /// as NumberOfRetries.
        /// </summary>
        private string DelayBetweenRetries
        {
            get
            {
                return ComboWaitBetweenRetries.SelectedValue.ToString();
            }

            set
            {
                ComboWaitBetweenRetries.SelectedValue = value;
            }
        }

        private string AgentPassword
        {
            get
            {
                return tbAgentPasswordBox.Password;
            }
            set
            {
                tbAgentPasswordBox.Password = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether custom recovery image source is valid.
        /// </summary>
        public bool IsCustomRecoveryImageSourceValid => failOverCustomImages?.Count > 0;

        /// <summary>
        /// Returns false for an empty key. Otherwise it hands CustomKey to RsaKeyHelper.keyFactory
        /// and returns true exactly when the returned key has a non-null modulus.
        /// </summary>
        public bool IsCustomRecoveryVerificationKey
        {
            get
            {
                if (string.IsNullOrEmpty(CustomKey)) return false;
                IRsaKey key = RsaKeyHelper.keyFactory(CustomKey);
                Byte[] modulus = key.modulus();
                if (modulus == null) return false; else return true;
            }
        }

        /// <summary>
        /// Both text boxes must be non-empty. Text made only of whitespace still counts as filled.
        /// </summary>
        public bool IsCustomAgentRevoveryImageLocationValid
        {
            get
            {
                if (this.customAgentURLLoc.Text == "" || this.customAgentKeyTB.Text == "")
                {
                    return false;
                }
                else return true;
            }
        }

        /// <summary>
        /// Unlike IsCustomRecoveryVerificationKey, this property has no empty check, so
        /// AgentCustomKey reaches RsaKeyHelper.keyFactory even when it is empty.
        /// </summary>
        public bool IsCustomAgentRecoveryVerificationKey
        {

            get
            {
                IRsaKey key = RsaKeyHelper.keyFactory(AgentCustomKey);
                Byte[] modulus = key.modulus();
                if (modulus == null) return false; else return true;
            }

        }

        /// <summary>
        /// Selected index of SelectHPImage, which is -1 when nothing is selected. Handlers cast
        /// this index to HPImageType, so the combo's item order lines up with that enum's values.
        /// </summary>
        public int HPPlatformImage
        {
            get
            {
                return this.SelectHPImage.SelectedIndex;
            }
            set
            {
                this.SelectHPImage.SelectedIndex = value;
            }
        }
        #region Methods

        /// <summary>
        /// Turns a 24-hour hour string into a 12-hour display value and returns the meridian
        /// through amorpm. Non-numeric input throws FormatException from Convert.ToInt32.
        /// </summary>
        private String Convert24To12Hour(String hour,out String amorpm)
        {
            Int32 hourInInteger = Convert.ToInt32(hour);
            if (hourInInteger >= 0 && hourInInteger < 12)
            {
                amorpm = Am;
                // Midnight "00" becomes "12" AM. Hours 1–11 are returned as the original string,
                // so "9" stays "9" and "09" stays "09".
                return hourInInteger == 0 ? "12" : hour;
            }
          
            amorpm = Pm;
            // "12" stays "12" PM. Hours from 13 are reduced by 12 and padded, so "15" becomes
            // "03". Values above 23 also land here, so "25" gives "13".
            return (hourInInteger == 12) ? hour : (hourInInteger - 12).ToString(DefaultScheduleHourAndMinuteFormat);
            
        }

        /// <summary>
        /// Inverse of Convert24To12Hour, used when reading the hour combos. Non-numeric hours throw
        /// FormatException.
        /// </summary>
        private String Convert12HourTo24Hour(String hour,String timeMeridian)
        {
            Int32 hourInInteger = Convert.ToInt32(hour);
            if (timeMeridian.Equals(Am))
            {
                // 12 AM becomes "00", the value of DefaultScheduleMinute. Other AM hours come back
                // unchanged, so "09" stays "09".
                return (hourInInteger == 12) ? DefaultScheduleMinute : hour;
            }
 
            // Any meridian other than exactly "AM" is treated as PM: "03" becomes "15" and "12"
            // stays "12".
            return (hourInInteger == 12) ? hour : (hourInInteger + 12).ToString();            
        }
        /// <summary>
        /// Initializes the fall over custom image data grid.
        /// </summary>
        private void InitializeFallOverCustomImageDataGrid()
        {
            // Creates the empty list, binds the grid to it, and enables the add button, since 0 is
            // below the cap of 2.
            failOverCustomImages = new ObservableCollection<CustomImage>();
            failOverCustomImagesDataGrid.ItemsSource = failOverCustomImages;
            FailOverImageAddButton.IsEnabled = IsFailOverImageAddButtonEnabled;
        }

        /// <summary>
        /// Fills both hour, minute and meridian combo sets, for the recovery schedule and the image
        /// download schedule.
        /// </summary>
        private void SetTimeList()
        {
            SetHourList();
            SetMinutesList();
            SetTimeMeridian();
        }

        private void SetTimeMeridian()
        {
            // One list instance serves both combos. Selection is stored per control, so choosing a
            // value in one combo does not change the other.
            var meridian = new List<string> { Am, Pm };
            schduleTimeMeridian.ItemsSource = meridian;
            schduleTimeMeridian.SelectedItem = Am;

            schdTimeMeridian.ItemsSource = meridian;
            schdTimeMeridian.SelectedItem = Am;
        }

        private void SetHourList()
        {
            var hourList = new List<string>();
            // Produces twelve entries, "01" to "12", which include DefaultScheduleHour "09".
            for (int i = 1; i < 13; i = i + 1)
            {
                hourList.Add(i.ToString(DefaultScheduleHourAndMinuteFormat));
            }
            schdHourTime.ItemsSource = hourList;
            schdHourTime.SelectedItem = DefaultScheduleHour;

            schduleHourTime.ItemsSource = hourList;
            schduleHourTime.SelectedItem = DefaultScheduleHour;
        }

        private void SetMinutesList()
        {
            var minuteList = new List<string>();
            // Produces "00", "05" … "55". Minutes outside this five-minute grid cannot be
            // selected.
            for (int i = 0; i < 60; i = i + DefaultScheduleMinuteIncrement)
            {
                minuteList.Add(i.ToString(DefaultScheduleHourAndMinuteFormat));
            }
            schdMinutesTime.ItemsSource = minuteList;
            schdMinutesTime.SelectedItem = DefaultScheduleMinute;

            schduleMinutesTime.ItemsSource = minuteList;
            schduleMinutesTime.SelectedItem = DefaultScheduleMinute;
        }

        /// <summary>
        /// Hides the custom details grid, shows the recoverImageHP area, re-enables the image type
        /// combo and applies the driver rule. Any exception is swallowed, for example a control
        /// still being null if this runs while the page is being built.
        /// </summary>
        private void ImageFromHPRB_Checked(object sender, RoutedEventArgs e)
        {
            try
            {                recoveryDetailsGrid.Visibility = Visibility.Collapsed;
                recoverImageHP.Visibility = Visibility.Visible;
                SelectHPImage.IsEnabled = true;

                HPDeviceDriverSelection();

            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Shows the custom details grid with the failover list and key, and locks the image type
        /// combo.
        /// </summary>
        private void CustomSelRB_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                recoveryDetailsGrid.Visibility = Visibility.Visible;
                recoverImageHP.Visibility = Visibility.Collapsed;
                SelectHPImage.IsEnabled = false;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Switches the label to the enabled text and unlocks the recovery frequency controls.
        /// </summary>
        private void schedPlatRecCB_Checked(object sender, RoutedEventArgs e)
        {
            schedPlatRecCB.Content = Properties.Resources.chkBox_Enabled;
            grpScheduleRecoveryFrequency.IsEnabled = true;
        }

        /// <summary>
        /// For the Drivers image type, driversCB is unlocked and its check state is left as it was.
        /// Every other type forces driversCB checked and locked. Unlike
        /// SelectHPImage_SelectionChanged, this method ignores wolfSecurityCB.
        /// </summary>
        private void HPDeviceDriverSelection()
        {
            switch ((HPImageType)SelectHPImage.SelectedIndex)
            {
                case HPImageType.Drivers:
                    {
                        driversCB.IsEnabled = true;
                        break;
                    }
                default:
                    {
                        driversCB.IsChecked = true;
                        driversCB.IsEnabled = false;
                        break;
                    }
            }
        }


        /// <summary>
        /// Enables every recovery-related control when the master switch turns on.
        /// </summary>
        private void plateformRecCB_Checked(object sender, RoutedEventArgs e)
        {
            plateformRecCB.Content = Properties.Resources.chkBox_Enabled;
            // The check on schedPlatRecCB skips the enabling block if this handler runs before
            // that control exists. This can happen during InitializeComponent, when a
            // later-declared field is still null.
            if (schedPlatRecCB != null)
            {
                schedPlatRecCB.IsEnabled = true;
                CustomSelRB.IsEnabled = true;
                ImageFromHPRB.IsEnabled = true;
                label2_Copy21.IsEnabled = true;
                chkImageDownload.IsEnabled = true;
                labelImageDownload.IsEnabled = true;
                RecoveryAgentFromHPRB.IsEnabled = true;
                RecoveryAgentCustomSelRB.IsEnabled = true;
                labelRecoveryAgent.IsEnabled = true;
                label2_Copy.IsEnabled = true;
                // The agent source is reset to RecoveryAgentFromHPRB and wolfSecurityCB is cleared
                // each time. PopulateUIFromPluginDictionary sets PlatformRecoveryVal first, so its
                // later assignments overwrite these defaults with the stored values.
                RecoveryAgentFromHPRB.IsChecked = true;
                labelRetry.IsEnabled = true;
                RetryAttempts.IsEnabled = true;
                ComboRetryAttempts.IsEnabled = true;
                RetryAfter.IsEnabled = true;
                ComboWaitBetweenRetries.IsEnabled = true;
                RetryMinutes.IsEnabled = true;
                HPImage.IsEnabled = true;
                SelectHPImage.IsEnabled = true;
                HPDeviceDriverSelection();
                wolfSecurityCB.IsChecked = false;
            }

            if (secureEraseCB != null)
            {
                // Secure erase defaults to on whenever recovery is switched on.
                secureEraseCB.IsEnabled = true;
                secureEraseCB.IsChecked = true;
            }

        }

        /// <summary>
        /// Resets the page to its off state when the master switch is cleared.
        /// </summary>
        private void plateformRecCB_Unchecked(object sender, RoutedEventArgs e)
        {
            plateformRecCB.Content = Properties.Resources.chkBox_Disabled;
            // Scheduling is forced off first, so both boxes are false when the following condition
            // is tested.
            schedPlatRecCB.IsChecked = false;
            if (plateformRecCB.IsChecked.Equals(false) && schedPlatRecCB.IsChecked.Equals(false))
            {
                schedPlatRecCB.IsEnabled = false;
                CustomSelRB.IsEnabled = false;
                ImageFromHPRB.IsEnabled = false;
                label2_Copy21.IsEnabled = false;
                // ImageFromHPRB and RecoveryAgentFromHPRB are reselected, the custom key is
                // cleared and image download is unchecked. Re-enabling recovery does not restore
                // these values. The failover image list is not touched.
                ImageFromHPRB.IsChecked = true;
                driversCB.IsEnabled = false;
                customKeyTB.Text = "";
                labelImageDownload.IsEnabled = false;
                chkImageDownload.IsChecked = false;
                chkImageDownload.IsEnabled = false;
                RecoveryAgentCustomSelRB.IsEnabled = false;
                RecoveryAgentFromHPRB.IsEnabled = false;
                labelRecoveryAgent.IsEnabled = false;
                label2_Copy.IsEnabled = false;
                RecoveryAgentFromHPRB.IsChecked = true;
                labelRetry.IsEnabled = false;
                RetryAttempts.IsEnabled = false;
                ComboRetryAttempts.IsEnabled = false;
                RetryAfter.IsEnabled = false;
                ComboWaitBetweenRetries.IsEnabled = false;
                RetryMinutes.IsEnabled = false;
                HPImage.IsEnabled = false;
                SelectHPImage.IsEnabled = false;
                wolfSecurityCB.IsChecked = false;
            }
            if (secureEraseCB != null)
            {
                // Secure erase is cleared and locked along with the rest.
                secureEraseCB.IsChecked = false;
                secureEraseCB.IsEnabled = false;
            }

        }

        private void schedPlatRecCB_Unchecked(object sender, RoutedEventArgs e)
        {
            // Switches the label to the disabled text and locks the frequency controls. The chosen
            // days and time remain unchanged.
            schedPlatRecCB.Content = Properties.Resources.chkBox_Disabled;
            grpScheduleRecoveryFrequency.IsEnabled = false;
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            // The box is cleared before the dialog opens, so cancelling leaves it empty rather
            // than keeping the previous path.
            customKeyTB.Text = "";

            System.Windows.Forms.OpenFileDialog op = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "Certificate Files(*.pfx, *.pem, *.crt, *.cer) | *.pfx;*.pem;*.crt;*.cer"
            };

            // Uses the Windows Forms OpenFileDialog. Only the chosen file's path is stored, and
            // the file is not read here.
            System.Windows.Forms.DialogResult result = op.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                customKeyTB.Text = op.FileName;
                
            }

        }

        /// <summary>
        /// Checks all seven recovery days and locks them so they cannot be unticked one at a time.
        /// </summary>
        private void selectAlldaysCB_Checked(object sender, RoutedEventArgs e)
        {
            monCB.IsChecked = true;
            tueCB.IsChecked = true;
            wedCB.IsChecked = true;
            thuCB.IsChecked = true;
            friCB.IsChecked = true;
            satCB.IsChecked = true;
            sunCB.IsChecked = true;
            monCB.IsEnabled = false;
            tueCB.IsEnabled = false;
            wedCB.IsEnabled = false;
            thuCB.IsEnabled = false;
            friCB.IsEnabled = false;
            satCB.IsEnabled = false;
            sunCB.IsEnabled = false;
        }

        /// <summary>
        /// Clears all seven recovery days and unlocks them, which discards the individual choices
        /// as well.
        /// </summary>
        private void selectAlldaysCB_Unchecked(object sender, RoutedEventArgs e)
        {
            monCB.IsChecked = false;
            tueCB.IsChecked = false;
            wedCB.IsChecked = false;
            thuCB.IsChecked = false;
            friCB.IsChecked = false;
            satCB.IsChecked = false;
            sunCB.IsChecked = false;
            monCB.IsEnabled = true;
            tueCB.IsEnabled = true;
            wedCB.IsEnabled = true;
            thuCB.IsEnabled = true;
            friCB.IsEnabled = true;
            satCB.IsEnabled = true;
            sunCB.IsEnabled = true;
        }

        private void selectDaysComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateScheduledSureRecover();
        }

        /// <summary>
        /// Sets the combo's summary text to DaysSelected if at least one recovery day is checked,
        /// otherwise to SelectDays_Label.
        /// </summary>
        private void UpdateScheduledSureRecover()
        {
            if (monCB.IsChecked == true || tueCB.IsChecked == true || wedCB.IsChecked == true || thuCB.IsChecked == true
                    || friCB.IsChecked == true || satCB.IsChecked == true || sunCB.IsChecked == true)
            {
                selectDaysComboBox.Text = Properties.Resources.DaysSelected;
            }
            else
            {
                selectDaysComboBox.Text = Properties.Resources.SelectDays_Label;
            }
        }

        private void selectDaysComboBox_DropDownClosed(object sender, EventArgs e)
        {

            UpdateScheduledSureRecover();
        }

        /// <summary>
        /// When the control loads, sets the visibility of both detail grids from the current radio
        /// button state.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                if (ImageFromHPRB.IsChecked == true)
                {
                    recoveryDetailsGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    recoveryDetailsGrid.Visibility = Visibility.Visible;
                }
                if (RecoveryAgentFromHPRB.IsChecked == true)
                {
                    recoveryAgentDetailsGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    recoveryAgentDetailsGrid.Visibility = Visibility.Visible;
                }

            }
            catch
            {
                // ignored
            }
        }


        /// <summary>
        /// Loads the stored OSRecovery settings into the controls. Order matters:
        /// PlatformRecoveryVal goes first because its Checked handler resets several controls that
        /// later lines then set to the stored values.
        /// </summary>
        void ITabbedPluginPage.PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager)
        {
            // Values are dynamic, so each one converts at runtime to the target property type.
            // Keys read without ContainsKey, such as "Hour" or "PlatformDriver", throw
            // KeyNotFoundException when missing.
            Dictionary<string, dynamic> dictionary = pluginInfoManager[FeatureType.OSRecovery];
            //Populating the UI components with the pluginInfoManager object

            PlatformRecoveryVal = dictionary["PlatformRecovery"];
            SchPlatformRecoveryVal = dictionary["SchedulePlatformRecovery"];
            // ToString accepts the bitmask whether it was stored as a number or as text. For
            // example, 42 becomes "42".
            SelectedDays = dictionary["DayOfTheWeek"].ToString();
            // Hour is in 24-hour form and is converted to the 12-hour combos. Minute must be one
            // of the five-minute entries.
            SchHourVal = dictionary["Hour"];
            SchMinVal = dictionary["Minute"];
            SecureEraseVal = dictionary["SecureErase"];
            ImageDownloadVal = dictionary["ScheduleImageDownload"];
            if (dictionary.ContainsKey("ImageDownloadDays"))
            {
                // This key is optional. When it is absent, the image download day boxes keep their
                // current state.
                ImageDownloadSelectedDays = dictionary["ImageDownloadDays"];
            }
            ImageDownloadTimeVal = dictionary["ImageDownloadTime"];
            //For backward compatability
            if(dictionary["RecoveryImageLocation"] is string)
                 RecoveryImageURLOption = (PRRecoveryImageLocation)Enum.Parse(typeof(PRRecoveryImageLocation), dictionary["RecoveryImageLocation"]);
            else
                RecoveryImageURLOption = dictionary["RecoveryImageLocation"];
            // An absent key leaves CustomKey empty. Both custom image paths below run only when a
            // key is present.
            CustomKey = dictionary.ContainsKey("CustomKeyForRecoveryPath") ? dictionary["CustomKeyForRecoveryPath"] : string.Empty;
            // Older settings held one custom location with flat Username and Password keys. When
            // no list key exists, that location is converted into a single CustomImage entry.
            if (!string.IsNullOrEmpty(CustomKey) && dictionary.ContainsKey("CustomRecoveryLocation") && !dictionary.ContainsKey("CustomPlatformImageSourceList"))
            {
                failOverCustomImages.Add(new CustomImage
                {
                    CustomLocationURL = dictionary["CustomRecoveryLocation"],
                    Username = dictionary.ContainsKey("Username") ? dictionary["Username"] : string.Empty,
                    Password = dictionary.ContainsKey("Password") ? dictionary["Password"] : string.Empty
                });
            }
            else if (!string.IsNullOrEmpty(CustomKey) && dictionary.ContainsKey("CustomPlatformImageSourceList"))
            {
                // The JSON list replaces the collection instance instead of filling the existing
                // one.
                failOverCustomImages =   JsonConvert.DeserializeObject<ObservableCollection<CustomImage>>(dictionary["CustomPlatformImageSourceList"]);
            }
            // Rebinds the grid and recomputes the add button, because the collection may be a new
            // instance or may have changed size.
            failOverCustomImagesDataGrid.ItemsSource = failOverCustomImages;
            FailOverImageAddButton.IsEnabled = IsFailOverImageAddButtonEnabled;
            //Backward compatible
            if(dictionary["RecoveryAgentImageLocation"] is string)
                AgentRecoveryImageURLOption = (PRAgentRecoveryImageLocation)Enum.Parse(typeof(PRAgentRecoveryImageLocation), dictionary["RecoveryAgentImageLocation"]);
            else
                AgentRecoveryImageURLOption = dictionary["RecoveryAgentImageLocation"];
            // Optional agent fields default to empty strings when absent.
            AgentCustomURL = dictionary.ContainsKey("CustomAgentRecoveryLocation") ? dictionary["CustomAgentRecoveryLocation"] : "";
            AgentCustomKey = dictionary.ContainsKey("CustomAgentKeyForRecoveryPath") ? dictionary["CustomAgentKeyForRecoveryPath"] : "";
            AgentUserName = dictionary.ContainsKey("AgentUsername") ? dictionary["AgentUsername"] : "";
            AgentPassword = dictionary.ContainsKey("AgentPassword") ? dictionary["AgentPassword"] : "";
            // Retry values are required keys and are selected by value in their combos.
            NumberOfRetries = dictionary["NumberOfRetryAttempts"];
            DelayBetweenRetries = dictionary["DelayBetweenRetries"];
            // Convert.ToInt32 accepts the index whether it arrives as an int, a long or numeric
            // text.
            HPPlatformImage = Convert.ToInt32(dictionary["HPImageType"]);
            PlatformDriver = dictionary["PlatformDriver"];
            WolfSecurity = dictionary["WolfSecurity"];
        }

        /// <summary>
        /// Writes every setting back under the keys read by PopulateUIFromPluginDictionary.
        /// </summary>
        void ITabbedPluginPage.PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInfoManager)
        {
            // The indexer is the same one used when populating the UI. Values are stored as plain
            // objects.
            Dictionary<string, Object> dictionary = pluginInfoManager[FeatureType.OSRecovery];

            //Populating the pluginInfoManager object
            dictionary["PlatformRecovery"] = PlatformRecoveryVal;
            dictionary["SchedulePlatformRecovery"] = SchPlatformRecoveryVal;
            dictionary["DayOfTheWeek"] = SelectedDays;
            dictionary["Hour"] = SchHourVal;
            dictionary["Minute"] = SchMinVal;
            // The enum value is written as is. The reader also accepts a string name through
            // Enum.Parse.
            dictionary["RecoveryImageLocation"] = RecoveryImageURLOption;
            dictionary["CustomKeyForRecoveryPath"] = CustomKey;
            // The failover list is stored as indented JSON. The flat keys CustomRecoveryLocation,
            // Username and Password are not written, so the list key takes precedence on the next
            // load.
            dictionary["CustomPlatformImageSourceList"] = JsonConvert.SerializeObject(failOverCustomImages, Formatting.Indented);
            dictionary["PlatformDriver"] = PlatformDriver;
            dictionary["WolfSecurity"] = WolfSecurity;
            dictionary["RecoveryAgentImageLocation"] = AgentRecoveryImageURLOption;
            dictionary["CustomAgentRecoveryLocation"] = AgentCustomURL;
            dictionary["CustomAgentKeyForRecoveryPath"] = AgentCustomKey;
            dictionary["AgentUsername"] = AgentUserName;
            dictionary["AgentPassword"] = AgentPassword;
            dictionary["ScheduleImageDownload"] = ImageDownloadVal;
            // Always written, so the ContainsKey guard on the reading side only matters for
            // dictionaries that lack it.
            dictionary["ImageDownloadDays"] = ImageDownloadSelectedDays;
            dictionary["ImageDownloadTime"] = ImageDownloadTimeVal;
            dictionary["SecureErase"] = SecureEraseVal;
            dictionary["NumberOfRetryAttempts"] = NumberOfRetries;
            dictionary["DelayBetweenRetries"] = DelayBetweenRetries;
            // Stored as the raw combo index.
            dictionary["HPImageType"] = HPPlatformImage;
        }

        /// <summary>
        /// Switches the label to the enabled text and unlocks the image download schedule controls.
        /// </summary>
        private void chkImageDownload_Checked(object sender, RoutedEventArgs e)
        {
            chkImageDownload.Content = Properties.Resources.chkBox_Enabled;
            labelImageDownload.IsEnabled = true;
            cbSelectAllDays.IsEnabled = true;
            grpImageDownload.IsEnabled = true;
            // If no image download day is chosen, the combo shows SelectDays_Label. In that case
            // Monday is checked as a default so the schedule is never on with no day.
            if (cbSelectDays.Text == Properties.Resources.SelectDays_Label)
            {
                cbMon.IsChecked = true;
                UpdateImageDownloadSelectDaysCombo();
            }
        }

        private void chkImageDownload_Unchecked(object sender, RoutedEventArgs e)
        {
            // Switches the label to the disabled text and locks the schedule group. The chosen
            // days and time remain unchanged.
            chkImageDownload.Content = Properties.Resources.chkBox_Disabled;
            grpImageDownload.IsEnabled = false;
        }

        private void cbSelectDays_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateImageDownloadSelectDaysCombo();
            // After the summary text is refreshed, an empty day selection switches image download
            // off.
            if (cbSelectDays.Text == Properties.Resources.SelectDays_Label)
            {
                chkImageDownload.IsChecked = false;
            }
        }

        /// <summary>
        /// Sets the combo's summary text to DaysSelected if at least one image download day is
        /// checked, otherwise to SelectDays_Label. The callers compare this text to detect an empty
        /// selection.
        /// </summary>
        private void UpdateImageDownloadSelectDaysCombo()
        {
            if (cbMon.IsChecked == true || cbTue.IsChecked == true || cbWed.IsChecked == true || cbThu.IsChecked == true
                    || cbFri.IsChecked == true || cbSat.IsChecked == true || cbSun.IsChecked == true)
            {
                cbSelectDays.Text = Properties.Resources.DaysSelected;
            }
            else
            {
                cbSelectDays.Text = Properties.Resources.SelectDays_Label;
            }
        }

        private void cbSelectDays_DropDownClosed(object sender, EventArgs e)
        {
            // Same rule as cbSelectDays_SelectionChanged, applied when the user closes the
            // drop-down.
            UpdateImageDownloadSelectDaysCombo();
            if (cbSelectDays.Text == Properties.Resources.SelectDays_Label)
            {
                chkImageDownload.IsChecked = false;
            }
        }

        /// <summary>
        /// Checks all seven image download days and locks them.
        /// </summary>
        private void cbSelectAllDays_Checked(object sender, RoutedEventArgs e)
        {
            cbMon.IsChecked = true;
            cbTue.IsChecked = true;
            cbWed.IsChecked = true;
            cbThu.IsChecked = true;
            cbFri.IsChecked = true;
            cbSat.IsChecked = true;
            cbSun.IsChecked = true;
            cbMon.IsEnabled = false;
            cbTue.IsEnabled = false;
            cbWed.IsEnabled = false;
            cbThu.IsEnabled = false;
            cbFri.IsEnabled = false;
            cbSat.IsEnabled = false;
            cbSun.IsEnabled = false;
        }

        /// <summary>
        /// Clears and unlocks all seven image download days, which discards the individual choices.
        /// </summary>
        private void cbSelectAllDays_Unchecked(object sender, RoutedEventArgs e)
        {
            cbMon.IsChecked = false;
            cbTue.IsChecked = false;
            cbWed.IsChecked = false;
            cbThu.IsChecked = false;
            cbFri.IsChecked = false;
            cbSat.IsChecked = false;
            cbSun.IsChecked = false;
            cbMon.IsEnabled = true;
            cbTue.IsEnabled = true;
            cbWed.IsEnabled = true;
            cbThu.IsEnabled = true;
            cbFri.IsEnabled = true;
            cbSat.IsEnabled = true;
            cbSun.IsEnabled = true;
        }

        private void RecoveryAgentFromHPRB_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Hides the custom agent details and unlocks the image type combo.
                recoveryAgentDetailsGrid.Visibility = Visibility.Collapsed;
                SelectHPImage.IsEnabled = true;
            }
            catch
            {
                // ignored
            }
        }

        private void RecoveryAgentCustomSelRB_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Shows the custom agent URL, key and credential fields.
                recoveryAgentDetailsGrid.Visibility = Visibility.Visible;
            }
            catch
            {
                // ignored
            }
        }

        private void browseAgentButton_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before the dialog opens, so cancelling leaves the agent key path empty.
            customAgentKeyTB.Text = "";

            System.Windows.Forms.OpenFileDialog op = new System.Windows.Forms.OpenFileDialog();
            op.Filter = "Certificate Files(*.pfx, *.pem, *.crt, *.cer) | *.pfx;*.pem;*.crt;*.cer";

            System.Windows.Forms.DialogResult result = op.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                customAgentKeyTB.Text = op.FileName;
            }

        }

        private void secureEraseCB_Checked(object sender, RoutedEventArgs e)
        {
            // Only the label text follows the box. The stored value comes from SecureEraseVal.
            secureEraseCB.Content = Properties.Resources.chkBox_Enabled;
        }

        private void secureEraseCB_Unchecked(object sender, RoutedEventArgs e)
        {
            secureEraseCB.Content = Properties.Resources.chkBox_Disabled;
        }

        /// <summary>
        /// Re-applies the driver rule when the image type changes, taking wolfSecurityCB into
        /// account.
        /// </summary>
        private void SelectHPImage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch ((HPImageType)SelectHPImage.SelectedIndex)
            {
                case HPImageType.Drivers :
                    {
                        // For the Drivers type, wolfSecurityCB being checked forces drivers
                        // checked and locked. Otherwise drivers are unlocked and unchecked, so an
                        // earlier user choice is lost.
                        if (wolfSecurityCB.IsChecked == true)
                        {
                            driversCB.IsEnabled = false;
                            driversCB.IsChecked = true;
                        }
                        else
                        {
                            driversCB.IsEnabled = true;
                            driversCB.IsChecked = false;
                        }
                        break;
                    }
                default :
                    {
                        // Every non-Drivers type forces drivers checked and locked.
                        driversCB.IsChecked = true;
                        driversCB.IsEnabled = false;
                        break;
                    }
            }
        }

        private void WolfSecurityChecked(object sender, RoutedEventArgs eventArgs)
        {
            // Turning on wolfSecurityCB always forces driversCB checked and locked, whatever the
            // image type.
            driversCB.IsChecked = true;
            driversCB.IsEnabled = false;

        }

        private void WolfSecurityUnChecked(object sender, RoutedEventArgs eventArgs)
        {
            // Only the Drivers type unlocks driversCB again. Other types keep it checked and
            // locked, as their own rule requires.
            switch ((HPImageType)SelectHPImage.SelectedIndex)
            {
                case HPImageType.Drivers:
                    {
                        driversCB.IsEnabled = true;
                        driversCB.IsChecked = false;
                        break;
                    }
            }
        }

        #endregion Methods
        #region Properties

        /// <summary>
        /// Gets a value indicating whether is failover image add button should be enabled.
        /// </summary>
        private bool IsFailOverImageAddButtonEnabled => failOverCustomImages.Count < MAX_FALL_OVER_IMAGES_ALLOWED;

        /// <summary>
        /// Removes the grid's selected failover entry. Doing nothing when no row is selected lets
        /// the button be pressed without effect.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedRow = (CustomImage)failOverCustomImagesDataGrid.SelectedItem;
                if (selectedRow != null)
                {
                    failOverCustomImages.Remove(selectedRow);
                    // Removing an entry can bring the count below the cap, so the add button is
                    // re-evaluated.
                    FailOverImageAddButton.IsEnabled = IsFailOverImageAddButtonEnabled;
                    failOverCustomImagesDataGrid.Items.Refresh();

                }
            }
            catch (Exception exc)
            {
                // Errors are only logged. The user sees no message.
                LogService.GetInstance().Error(exc.Message);
            }

        }

        /// <summary>
        /// Opens CustomImagePopUp on the selected entry and writes the result back at the same
        /// index.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedRow = (CustomImage)failOverCustomImagesDataGrid.SelectedItem;
                var index = failOverCustomImagesDataGrid.SelectedIndex;
                if (selectedRow != null && index != -1)
                {
                    var popup = new CustomImagePopUp(selectedRow);
                    popup.ShowDialog();
                    var customImage = popup.CustomImagePopUpViewModel.CustomImage;
                    // Only a save that was actually executed and produced a non-null image changes
                    // the list. Closing the dialog any other way keeps the old entry.
                    if (popup.CustomImagePopUpViewModel.IsSaveCommandExecuted && customImage != null)
                    {
                        // Replacing by index makes the ObservableCollection raise a replace
                        // notification, so the grid updates in place and the count does not
                        // change.
                        failOverCustomImages[index] = customImage;
                    }
                }
            }
            catch (Exception exc)
            {
                LogService.GetInstance().Error(exc.Message);
            }
        }

        private void FailOverImageAddButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens an empty CustomImagePopUp. Unlike delete and edit, exceptions here are not
            // caught.
            var popup = new CustomImagePopUp();
            popup.ShowDialog();
            var customImage = popup.CustomImagePopUpViewModel.CustomImage;
            if (popup.CustomImagePopUpViewModel.IsSaveCommandExecuted && customImage != null)
            {
                // The new entry is appended and the add button is recomputed, so the button turns
                // off once the list holds two entries.
                failOverCustomImages.Add(customImage);
                FailOverImageAddButton.IsEnabled = IsFailOverImageAddButtonEnabled;
                failOverCustomImagesDataGrid.Items.Refresh();
            }
        }



        #endregion Properties
    }
}
