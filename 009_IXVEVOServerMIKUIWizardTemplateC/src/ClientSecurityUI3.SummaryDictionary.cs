/*
 * Builds the label-to-value dictionary that a summary view shows for the client security settings.
 * Its getter first calls PopulatePluginDictionaryFromUI, then reads the security-setting and
 * signing/enforcement-key dictionaries from pluginInfoManager. Each stored value is either mapped
 * to a display string or passed through as stored. Two entries come from the logon pages wlPage
 * and wsPage rather than from the stored settings.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        #region Properties
        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                // This runs before any read, so the lookups below see whatever this call writes
                // into the plugin dictionaries.
                PopulatePluginDictionaryFromUI();
                Dictionary<String, Object> summaryDict = new Dictionary<String, Object>();
                // Values here are dynamic, so the string comparisons below are resolved at
                // runtime. A missing key throws KeyNotFoundException, so every key read below must
                // already be present.
                Dictionary<String, dynamic> settingDataDict = pluginInfoManager[FeatureType.SecuritySetting];
                Dictionary<String, Object> SigninEnforceKeyDict = pluginInfoManager[FeatureType.SignInAndEnforcementKeys];

                //MFA
                summaryDict.Add("Windows Logon", (settingDataDict["MFAWindowsLogonEnabled"] == "True") ? ENABLED : DISABLED);
                summaryDict.Add("Power On Authentication", (settingDataDict["MFAPreBootLogonEnabled"] == "True") ? ENABLED : DISABLED);
                summaryDict.Add("One Step Logon", (settingDataDict["MFAOneStepLogonEnabled"] == "True") ? ENABLED : DISABLED);
                // This flag is inverted. A stored "False" shows ENABLED, and any other value shows
                // DISABLED.
                summaryDict.Add("Password Manager", (settingDataDict["PasswordManagerDisabled"] == "False") ? ENABLED : DISABLED);
                summaryDict.Add("Spare Key", (settingDataDict["SpareKeyOnWindowsLogonEnabled"] == "True") ? ENABLED : DISABLED);
                summaryDict.Add("Windows Logon Policy", wlPage.LogonSettingSumaryString);
                summaryDict.Add("Session policy credentials", wsPage.LogonSettingSumaryString);
                // Unlike the neighbouring entries, this shows Yes/No rather than ENABLED/DISABLED.
                summaryDict.Add("Use logon policy", (settingDataDict["UseLogonPolicy"] == "True")?"Yes":"No");
                //Fingerprint
                summaryDict.Add("Force number of fingerprints to be enrolled", (settingDataDict["ForceFingerPrintEnrolled"] == "1") ? ENABLED : DISABLED);
                // Counts and the accuracy rate are passed through unformatted.
                summaryDict.Add("Minimum number of fingerprints", settingDataDict["FingerprintsMinFingers"]);
                summaryDict.Add("Maximum number of fingerprints", settingDataDict["FingerprintsMaxFingers"]);
                summaryDict.Add("Fingerprint recognition accuracy", settingDataDict["FingerprintsFalseAcceptRate"]);   
                //SmartCard
                summaryDict.Add("Lock PC when smart card is removed", (settingDataDict["SmartcardLockUponRemoval"] == "True") ? ENABLED : DISABLED);
                summaryDict.Add("Set minimum allowed PIN length", settingDataDict["PinMinLength"]);   
                //Proximity Card
                summaryDict.Add("Password Bypass Max Attempts", settingDataDict["PasswordBypassMaxAttempts"]);
                summaryDict.Add("Password Bypass Groups", settingDataDict["PasswordBypassGroups"]);
                //EmbedSecurity Manage
                // embeded security key path
                summaryDict.Add("Signing Key", SigninEnforceKeyDict["SigningKeyPath"]);
                summaryDict.Add("Enforcement Key", SigninEnforceKeyDict["KEKeyCertificatePath"]);

                // A new dictionary is built on every get, so changing the returned dictionary does
                // not affect later reads.
                return summaryDict;
            }
        }
        #endregion
    }
}
