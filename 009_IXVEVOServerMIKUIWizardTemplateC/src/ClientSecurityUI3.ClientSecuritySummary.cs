/*
 * Adds the client security rows to the list the wizard's summary view shows, one PluginSummaryData
 * per setting, each grouped under a resource title. Most rows read string flags from the client
 * security dictionary and turn them into the localized Enabled or Disabled text, while numeric
 * settings are copied as stored. The two policy rows and the bypass group row are read from the
 * Windows logon, Windows session and advanced options pages instead, so those pages must already
 * hold current values when this runs. Rows are appended in the order written, and the two
 * fingerprint count rows appear only when enrollment is forced.
 */
#pragma warning disable 1591   // disable warning for missing XML comments for method and class
#pragma warning restore 1591
using System.Collections.Generic;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using WPFUserControls;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Properties;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
		#region " Private Methods "

		private void SetClientSecuritySummary(List<PluginSummaryData> summaryData, Dictionary<string, dynamic> clientSecurity)
		{
			// The flag is compared with the exact string "True", so any other stored value,
			// including "true" or "False", shows as Disabled.
			summaryData.Add(new PluginSummaryData() { SettingID = "1", SettingGroupName = Resources.Authentication_Title, SettingName = Resources.WindowsLogon_Summary, SettingValue = (clientSecurity["MFAWindowsLogonEnabled"] == "True" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled) });
			summaryData.Add(new PluginSummaryData() { SettingID = "2", SettingGroupName = Resources.Authentication_Title, SettingName = Resources.PowerOnAuthentication_Summary, SettingValue = (clientSecurity["MFAPreBootLogonEnabled"] == "True" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled) });
			summaryData.Add(new PluginSummaryData() { SettingID = "3", SettingGroupName = Resources.Authentication_Title, SettingName = Resources.OneStepLogon_Summary, SettingValue = (clientSecurity["MFAOneStepLogonEnabled"] == "True" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled) });
			// This key stores the inverse of what the row shows: "False" (the default) shows
			// Enabled, and any other value shows Disabled.
			summaryData.Add(new PluginSummaryData() { SettingID = "4", SettingGroupName = Resources.Authentication_Title, SettingName = Resources.PasswordManager_Label1, SettingValue = (clientSecurity["PasswordManagerDisabled"] == "False" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled) });
			summaryData.Add(new PluginSummaryData() { SettingID = "5", SettingGroupName = Resources.Authentication_Title, SettingName = Resources.SpareKey_Summary, SettingValue = (clientSecurity["SpareKeyOnWindowsLogonEnabled"] == "True" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled) });
			// The policy value comes from the page's own summary string rather than the
			// dictionary, so it reflects whatever the logon page currently holds.
			summaryData.Add(new PluginSummaryData() { SettingID = "7", SettingGroupName = Resources.WindowsLogon_Summary, SettingName = Resources.LogonPolicyCredentials_Summary, SettingValue = wlPage.LogonSettingSumaryString });
			summaryData.Add(new PluginSummaryData() { SettingID = "8", SettingGroupName = Resources.WindowsSessionPolicy_Title, SettingName = Resources.SessionPolicyCredentials_Summary, SettingValue = wsPage.LogonSettingSumaryString });
			summaryData.Add(new PluginSummaryData() { SettingID = "10", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.fingerPrintFG1_Label1, SettingValue = (clientSecurity["ForceFingerPrintEnrolled"] == "1" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled) });
			// With the default "1" the min and max fingerprint rows (2 and 7 by default) are
			// added; with any other value they are left out, and the rest of the list is
			// unchanged.
			if (clientSecurity["ForceFingerPrintEnrolled"] == "1")
			{
				summaryData.Add(new PluginSummaryData() { SettingID = "11", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.MinimumFingerprints_Summary, SettingValue = clientSecurity["FingerprintsMinFingers"] });
				summaryData.Add(new PluginSummaryData() { SettingID = "12", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.MaximumFingerprints_Summary, SettingValue = clientSecurity["FingerprintsMaxFingers"] });
			}
			summaryData.Add(new PluginSummaryData() { SettingID = "13", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.FingerprintAccuracy_Summary, SettingValue = clientSecurity["FingerprintsFalseAcceptRate"] });
			summaryData.Add(new PluginSummaryData() { SettingID = "14", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.SmartCardRemoved_Summary, SettingValue = (clientSecurity["SmartcardLockUponRemoval"] == "True" ? Resources.chkBox_Enabled : Resources.chkBox_Disabled) });
			summaryData.Add(new PluginSummaryData() { SettingID = "15", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.MinimumPIN_Summary, SettingValue = clientSecurity["PinMinLength"] });
			summaryData.Add(new PluginSummaryData() { SettingID = "16", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.MaximumPIN_Summary, SettingValue = clientSecurity["PinMaxLength"] });

            // ToString is needed because this entry is stored as a uint (5 by default), not a
            // string like the other settings.
            summaryData.Add(new PluginSummaryData() { SettingID = "MaxAttempt", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.PasswodBypassCount, SettingValue = clientSecurity["PasswordBypassMaxAttempts"].ToString() });
            // The bypass group text is read from the advanced options page, not from the
            // PasswordBypassGroups dictionary entry.
            summaryData.Add(new PluginSummaryData() { SettingID = "BypassGroup", SettingGroupName = Resources.AdvancedOptions_Title, SettingName = Resources.BypassGroups, SettingValue = advPage.BypassGroupSIDName});
        }

		#endregion
	}
}
