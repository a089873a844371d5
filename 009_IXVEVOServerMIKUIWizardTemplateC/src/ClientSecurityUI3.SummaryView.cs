/*
 * Builds the rows of the wizard's summary page and maps a summary row back to the tab it came
 * from. Reading SummaryPageData first pulls the current UI values into the plugin dictionaries.
 * Each Set...Summary helper then appends the rows for one feature to a shared list, so the list
 * order follows the call order. The setting IDs those helpers write, such as "17", "18" and
 * "HEPApplication", are the keys GetTabPageTitleFromSettingID switches on to find a tab title when
 * a row is edited. Convert24To12Hour turns a stored schedule hour into a 12-hour value with an Am
 * or Pm marker.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using WPFUserControls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
         #region ISummaryViewEditHandler Members
        /// <summary>
        /// Returns the title of the tab page that owns a summary row, chosen by the row's
        /// SettingID. Several IDs share one tab; for example, "17" and "18" both give the security
        /// provisioning title. An ID that is not listed, or a null ID, falls to the default case
        /// and yields an empty string.
        /// </summary>
        string ISummaryViewEditHandler.GetTabPageTitleFromSettingID(string settingID)
        {
            switch (settingID)
            {
                // Authentication
                case "1": // SCClass
                case "2": // SCPrompt
                case "3": // SCNumber
                case "4": // SCDate
                case "5": // SCPrefix
                    return UIWizardTemplate.ClientSecurity.Properties.Resources.Authentication_Title;
                case "7": // Windows Logon Policy
                    return UIWizardTemplate.ClientSecurity.Properties.Resources.WindowsLogonPolicy_Title;
                case "8": // Windows Session Policy
                    return UIWizardTemplate.ClientSecurity.Properties.Resources.WindowsSessionPolicy_Title;
                case "18"://LogoffFactor
                case "17": // SecurityProvisioning
                    return UIWizardTemplate.ClientSecurity.Properties.Resources.SecurityProvisioning_Title;
                case "10": // WindowsID
                case "11": // WindowsUserID
                case "12": // WindowsPassword
                case "13": // WindowsDomain
                case "14": // WindowsTokenHandleThread
                case "15": // WindowsPowerHandleThread
                case "16": // WindowsPowerHandleArgument
                // Case labels must be compile-time constants, so the nested key classes have to
                // keep const fields rather than static readonly ones.
                case ActiveDirectoryBypassUser.ActiveDirectory_BypassGroup:
                case ActiveDirectoryBypassUser.ActiveDirectory_MaxAttempt:
                    return UIWizardTemplate.ClientSecurity.Properties.Resources.AdvancedOptions_Title;
                // HEP rows written by SetHepSummary carry the ID "HEPApplication", which equals
                // HEP_APPLICATION, so editing them opens the HEP tab.
                case HEPDictionaryKey.HEP_APPLICATION:
                case HEPDictionaryKey.HEP_ENABLED:
                    return UIWizardTemplate.ClientSecurity.Properties.Resources.HEP_Title;
                    //IXVEVO Platform Recovery
                case "PlatformRecovery":
                case "SchedulePlatformRecovery":
                case "SecureErase":
                case "RecoveryEnvironmentLocation":
                case "RecoveryImageLocation":
                case "FailoverImageLocation":
                case "RecoveryAgentImageLocation":
                case "ScheduleImageDownload":
                case "ImageDownloadDays":
                case "ImageDownloadTime":
                case "NumberOfRetryAttempts":
                case "RecoveryRetry":
                case "DelayBetweenRetries":
                case "PlatformDriver":
                case "HPImageType":
                case "WolfSecurity":
                    // Every platform recovery setting name above maps to the single recovery tab.
                    return UIWizardTemplate.ClientSecurity.Properties.Resources.HPPlatformRecovery_Title;
                    
                // Unknown IDs give an empty title rather than throwing.
                default:
                    return "";
            }
        }
        #endregion

        #region TabbedPluginUIBase2 Members

        /// <summary>
        /// Convert 24Hrs format scheduled hour to  12hrs format hours and am or pm
        /// </summary>
        /// <param name="hour">Hour to convert</param>
        /// <param name="amorpm">Output string am or pm</param>
        private string Convert24To12Hour(string hour, out string amorpm)
        {
            // Convert.ToInt32 throws FormatException for non-numeric text and returns 0 for null,
            // which is then treated as midnight.
            int hourvalue = Convert.ToInt32(hour);

            // Hours 0 to 11 are Am. Hour 0 becomes "12", and any other hour is returned exactly as
            // passed in, so "09" stays "09".
            if (hourvalue >= 0 && hourvalue < 12)
            {
                amorpm = Am;
                return hourvalue == 0 ? "12" : hour;
            }
            // Hours from 12 upward are Pm. Hour 12 is returned unchanged, and later hours lose 12;
            // for example, "15" gives 3 formatted with DefaultScheduleHourAndMinuteFormat.
            amorpm = Pm;
            return hourvalue == 12 ? hour : (hourvalue - 12).ToString(DefaultScheduleHourAndMinuteFormat);
        }


        public override List<PluginSummaryData> SummaryPageData
        {
            get
            {
                // Refreshes the plugin dictionaries from the controls first, so the rows below
                // reflect edits made on the tabs.
                PopulatePluginDictionaryFromUI();

                List<PluginSummaryData> summaryData = new List<PluginSummaryData>();

                // Each helper appends to the same list, so the order of these calls is the order
                // the feature sections appear in the result.
                SetClientSecuritySummary(summaryData, pluginInfoManager[FeatureType.CLIENTSEC]);
                SetP21Summary(summaryData, pluginInfoManager[FeatureType.HP_CS_P21]);
                SetHepSummary(summaryData, pluginInfoManager[FeatureType.HP_CS_HEP]);
                SetPlatformRecoverySummary(summaryData, pluginInfoManager[FeatureType.HP_CS_PR]);
                return summaryData;
            }
        }
        #endregion

        /// <summary>
        /// Keys for the HEP feature; HEP_APPLICATION doubles as the SettingID of the HEP summary
        /// rows.
        /// </summary>
        public static class HEPDictionaryKey
        {
            public const string HEP_ENABLED = "HepEnabled";
            public const string HEP_APPLICATION = "HEPApplication";
        }

        /// <summary>
        /// Keys for the Active Directory bypass options; the two key constants also act as summary
        /// setting IDs that route to the advanced options tab.
        /// </summary>
        public static class ActiveDirectoryBypassUser
        {
            public const string ActiveDirectory_BypassGroup = "BypassGroup";
            public const string ActiveDirectory_MaxAttempt = "MaxAttempt";
            public const string ActiveDirectory_DefaultSID = "S-1-0-0";
        }

    }
}
