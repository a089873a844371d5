/*
 * Adds the platform recovery rows to the summary list, all under one group name, from the recovery
 * dictionary. Nothing is added when the pre-boot feature was deprovisioned, a flag set by the
 * deprovision notification. For the two schedules the stored day and time values are turned into
 * readable text through the GetSelectedDay and Convert24To12Hour helpers. The image source rows
 * depend on the chosen location: built-in sources show the image type and included components,
 * while custom sources show up to two URLs read from a JSON list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.SDKCore;
using WPFUserControls;
using System.Security;
using System.IO;
using System.Text.RegularExpressions;
using IXVEVO.Server.MIK.Logger;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using System.DirectoryServices.AccountManagement;
using Microsoft.Win32;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using Newtonsoft.Json;

using System.Windows.Interop;
using System.Windows.Threading;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// The handler for Client Security Configuration solution.
    /// </summary>

    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
         private void SetPlatformRecoverySummary(List<PluginSummaryData> summaryData, Dictionary<string, dynamic> prDict)
        {
            // The whole summary depends on this flag; after deprovisioning no recovery row is
            // added at all.
            if (!p21Deprovisioned)
            { 
            summaryData.Add(new PluginSummaryData
            {
                SettingID = "PlatformRecovery",
                SettingGroupName = "IXVEVO Sure Recover",
                SettingName = Resources.PlatformRecovery_Label1,
                SettingValue = prDict["PlatformRecovery"] == "Enable" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled
            });
            summaryData.Add(new PluginSummaryData
            {
                SettingID = "SecureErase",
                SettingGroupName = "IXVEVO Sure Recover",
                SettingName = Resources.PR_Secure_Erase_Label,
                SettingValue = prDict["SecureErase"] == "Enable" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled
            });
            string scheduledRecovery = prDict["SchedulePlatformRecovery"];
            if (scheduledRecovery.Equals("Enable"))
            {
                var summaryValue = string.Empty;
                // DayOfTheWeek holds an enum or number; Convert.ToUInt16 turns it into the value
                // passed to GetSelectedDay, and 0 (the default None) means no day was picked.
                ushort selectedDay = Convert.ToUInt16(prDict["DayOfTheWeek"]);
                summaryValue = Resources.chkBox_Enabled;
                if (selectedDay != 0)
                {
                    summaryValue += Environment.NewLine;
                    summaryValue += Resources.PR_Day_Every;
                    summaryValue += " :";
                    summaryValue += GetSelectedDay(selectedDay);
                    summaryValue += Environment.NewLine;
                    summaryValue += Resources.PR_Time_At;
                    var replacementString = string.Empty;                    
                    // Convert24To12Hour returns the hour and also sets replacementString, which is
                    // appended after the minute; the helper is called before that argument is
                    // read, so the value is set in time.
                    summaryValue = summaryValue + string.Format(" {0}:{1} {2}", Convert24To12Hour(prDict["Hour"], out replacementString), prDict["Minute"], replacementString);
                }
                else
                {
                    // With no day selected the row shows None instead of Enabled, even though the
                    // schedule is enabled.
                    summaryValue = Resources.None;
                }
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "SchedulePlatformRecovery",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.PlatformRecovery_Label3,
                    SettingValue = summaryValue
                });
            }
            else
            {
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "SchedulePlatformRecovery",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.PlatformRecovery_Label3,
                    SettingValue = Resources.chkBox_Disabled
                });
            }

            string imageDownload = prDict["ScheduleImageDownload"];
            if (imageDownload.Equals("Enable"))
            {
                var imageDownloadvalue = string.Empty;
                // Days are stored as one comma-separated string; empty pieces are dropped, so
                // "Mon,,Wed," gives the array {"Mon","Wed"}.
                string[] downloadDays = Regex.Split(prDict["ImageDownloadDays"], ",");
                downloadDays = downloadDays.Where(day => !string.IsNullOrEmpty(day)).ToArray<string>();
                imageDownloadvalue = Resources.chkBox_Enabled;
                if (downloadDays.Length != 0)
                {
                    var selectedDays = string.Empty;
                    foreach (var day in downloadDays)
                    {
                        if (day == string.Empty)
                            continue;
                        if(selectedDays.Length>0)
                            selectedDays += ",";
                        // The days are joined back with single commas, so {"Mon","Wed"} becomes
                        // "Mon,Wed".
                        selectedDays += day;
                    }
                    if (selectedDays.Length != 0)
                    {
                        // When days are present this replaces the Enabled text set above, so the
                        // row shows the days and time only.
                        imageDownloadvalue = Resources.PR_Day_Every;
                        imageDownloadvalue += " :";
                        imageDownloadvalue += selectedDays;
                        imageDownloadvalue += Environment.NewLine;
                        imageDownloadvalue += Resources.PR_Time_At;
                        imageDownloadvalue += " ";

                        var noon = "";
                        string imgDLTime = prDict["ImageDownloadTime"];
                        if (!string.IsNullOrEmpty(imgDLTime))
                        {
                            // The stored time is "HH:mm" text; for the default "09:00" the hour
                            // "09" goes to the helper and "00" is appended after a colon. A value
                            // with no colon adds no time.
                            var words = imgDLTime.Split(':');
                            if (words.Length > 1)
                            {
                                imageDownloadvalue = imageDownloadvalue + Convert24To12Hour(words[0], out noon) +
                                                     ":" + words[1] + " " + noon;
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidDataException();
                    }
                }
                else
                {
                    imageDownloadvalue = Resources.None;
                }
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "ScheduleImageDownload",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.PR_Image_Download_Label,
                    SettingValue = imageDownloadvalue
                });
            }
            else
            {
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "ScheduleImageDownload",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.PR_Image_Download_Label,
                    SettingValue = Resources.chkBox_Disabled
                });
            }
            string retryOptionString = string.Empty;
            retryOptionString = Resources.PlatFormRecovery_NumberOfRetries;
            retryOptionString += ": ";
            retryOptionString += prDict["NumberOfRetryAttempts"];
            retryOptionString += Environment.NewLine;
            retryOptionString += Resources.PlatFormRecovery_WaitBetweenRetries;
            retryOptionString += ": ";
            // DelayBetweenRetries is converted to an int before the minutes label is appended;
            // with the defaults the value reads as the retry label with 3, a new line, then the
            // wait label with 5 and the minutes text.
            retryOptionString += Convert.ToInt32(prDict["DelayBetweenRetries"]) + " " + Resources.Minutes;

            summaryData.Add(new PluginSummaryData
            {
                SettingID = "RecoveryRetry",
                SettingGroupName = "IXVEVO Sure Recover",
                SettingName = Resources.RecoveryRetryLabel,
                SettingValue = retryOptionString
            });

            summaryData.Add(new PluginSummaryData
            {
                SettingID = "RecoveryImageLocation",
                SettingGroupName = "IXVEVO Sure Recover",
                SettingName = Resources.PlatformImage,
                SettingValue = prDict["RecoveryImageLocation"] == PRRecoveryImageLocation.Internet ? Resources.PlatformRecovery_RadioButton1 : Resources.Custom
            });


            if (prDict["RecoveryImageLocation"] == PRRecoveryImageLocation.Internet)
            {
                // HPImageType is stored as a number and cast to the enum so its description text
                // can be shown.
                var selectedType = (HPImageType)Convert.ToInt32(prDict["HPImageType"]);
                var strDesc = selectedType.GetDescription();

                //IXVEVO Stub image selection
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "HPImageType",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.HPImageType,
                    SettingValue = strDesc
                });

                //Platform Driver image selection
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "PlatformDriver",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.PlatformDrivers,
                    SettingValue = prDict["PlatformDriver"] == "Enable" ? Resources.IsSelected : Resources.IsNotSelected
                });

                //WolfSecurity image selection
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "WolfSecurity",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.WolfSecurityBusiness,
                    SettingValue = prDict["WolfSecurity"] == "Enable" ? Resources.IsSelected : Resources.IsNotSelected
                });
            }
            else
            {
                // The custom list is stored as JSON; the default empty array gives an empty list,
                // so no source rows are added.
                List<CustomImage> customImageSourceList = JsonConvert.DeserializeObject<List<CustomImage>>(prDict["CustomPlatformImageSourceList"]);
                if (customImageSourceList.Count > 0)
                {
                    
                    // The first list entry is the primary source, and a second entry, if present,
                    // is shown as the failover source; entries after the second are not shown.
                    summaryData.Add(new PluginSummaryData
                    {
                        SettingID = "RecoveryImageLocation",
                        SettingGroupName = "IXVEVO Sure Recover",
                        SettingName = Resources.PrimaryImageSource,
                        SettingValue = customImageSourceList[0].CustomLocationURL
                    });
                    if (customImageSourceList.Count > 1)
                    {
                        summaryData.Add(new PluginSummaryData
                        {
                            SettingID = "FailoverImageLocation",
                            SettingGroupName = "IXVEVO Sure Recover",
                            SettingName = Resources.FailoverImageSource,
                            SettingValue = customImageSourceList[1].CustomLocationURL
                        });
                    }
                }
            }
            summaryData.Add(new PluginSummaryData
            {
                SettingID = "RecoveryAgentImageLocation",
                SettingGroupName = "IXVEVO Sure Recover",
                SettingName = Resources.Recovery_Agent_Label,
                SettingValue = prDict["RecoveryAgentImageLocation"] == PRAgentRecoveryImageLocation.Internet ? Resources.PlatformRecovery_RadioButton1 : Resources.Custom
            });
            // The custom agent URL row is added only for the Custom value, while the label row
            // above shows Custom for any value other than Internet.
            if (prDict["RecoveryAgentImageLocation"] == PRAgentRecoveryImageLocation.Custom)
            {
                summaryData.Add(new PluginSummaryData
                {
                    SettingID = "RecoveryAgentImageLocation",
                    SettingGroupName = "IXVEVO Sure Recover",
                    SettingName = Resources.Rec_Agent_Loc_Label,
                    SettingValue = prDict["CustomAgentRecoveryLocation"],
                });
            }
            }
        }
}
}
