/*
 * Implements the navigation checks the host calls when leaving a tab and before saving, plus the
 * dictionary comparer used by DictionaryComparer. Leaving the logon or session policy tab copies
 * that tab's "use logon policy" choice to the other page and clears the credentials entered there.
 * Leaving the recovery tab blocks navigation with a message when a custom image or agent source is
 * selected but its location or verification key is invalid. The save check can ask the user to
 * confirm saving without a provisioning certificate, and on a platform reset turns off HEP and
 * platform recovery.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Pages;
using System.Linq;
using System.Windows.Forms;
using System.Text;


namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// This class/type is needed to implement the interface requirements 
    /// </summary>
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        #region ITabPageNavigationNotifier

        /// <summary>
        /// <docandenge>Keeps the Windows logon and session policy pages in step when leaving them, clears their credentials, and validates the custom recovery image settings.</docandenge> 
        /// <returns>Returns False if a custom recovery setting is invalid, otherwise True.</returns>
        /// </summary>
        bool ITabPageNavigationNotifier.PostValidate(string tabPageName, out string message)
        {
            // message starts empty and is set only on the recovery checks that fail.
            message = string.Empty;
            switch (tabPageName)
            {
                case "Authentication":
                    break;
                case "Windows Logon Policy":
                    // IsChecked is a nullable bool, so comparing with true treats an indeterminate
                    // (null) state as unchecked.
                    if (wlPage.SessionPolicychk.IsChecked == true)
                    {
                        // The session page receives the logon policy before the flag is set, so it
                        // holds the right policy when it uses it.
                        wsPage.WinLogonPolicy = wlPage.WinLogonPolicy;
                        wsPage.UseLogonPolicy = true;
                    }
                    else
                    {
                        wsPage.UseLogonPolicy = false;
                    }
                    wlPage.ClearCredentials();
                    break;
                case "Windows Session Policy":
                    if (wsPage.CopySettings.IsChecked == true)
                    {
                        wlPage.SessionPolicychk.IsChecked = true;
                        wsPage.UseLogonPolicy = true;
                    }
                    else
                    {
                        wlPage.SessionPolicychk.IsChecked = false;
                        wsPage.UseLogonPolicy = false;
                    }
                    wsPage.ClearCredentials();
                    break;
                case "IXVEVO Sure Recover":
                    // When recovery is turned off, no custom source checks run and the tab can be
                    // left.
                    if (recoveryPage.plateformRecCB.IsChecked == false)
                        return true;
                    // The image source is checked before the agent source, so only the first
                    // failing check produces a message.
                    if (recoveryPage.RecoveryImageURLOption == PRRecoveryImageLocation.CUSTOM_SITE)
                    {
                        if (recoveryPage.IsCustomRecoveryImageSourceValid == false)
                        {
                            message = string.Format(Properties.Resources.PR_Validation_Error_2, Properties.Resources.PlatformImage);
                            return false;
                        }
                        if (recoveryPage.IsCustomRecoveryVerificationKey == false)
                        {
                            message = string.Format(Properties.Resources.HPSureRecovery_Cert_Error, Properties.Resources.VerificationKey);
                            return false;
                        }
                    }
                    if (recoveryPage.AgentRecoveryImageURLOption == PRAgentRecoveryImageLocation.CUSTOM_SITE)
                    {
                        if (recoveryPage.IsCustomAgentRevoveryImageLocationValid == false)
                        {
                            message = string.Format(Properties.Resources.PR_Validation_Error_2, Properties.Resources.Recovery_Agent_Label);
                            return false;
                        }
                        if (recoveryPage.IsCustomAgentRecoveryVerificationKey == false)
                        {
                            message = string.Format(Properties.Resources.HPSureRecovery_Cert_Error, Properties.Resources.VerificationKey);
                            return false;
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// <docandenge>Asks for confirmation if no provisioning certificate was submitted, and disables protection and platform recovery on a platform reset.</docandenge> 
        /// <returns>Returns False if the user declines to continue, otherwise True.</returns>
        /// </summary>
        bool ITabPageNavigationNotifier.PreSavePolicyCheck(out string message)
        {
            StringBuilder sb = new StringBuilder();
            bool ret = true;

            // The dialog only appears when no certificate was submitted; otherwise ret stays true.
            if (false == spPage.IsCertificateSubmitted)
            {
                string errMessage = Properties.Resources.SecurityProvisioning_Error1 + "\n" +
                Properties.Resources.SecurityProvisioning_Error2 + "\n" +
                Properties.Resources.SecurityProvisioning_Error3;

                DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(errMessage, PluginTitle, MessageBoxButtons.YesNo);

                if (dialogResult == DialogResult.Yes)
                    ret = true;
                else
                {
                    ret = false;
                }
            }

            // Platform reset disables HEP and recovery even when the user answered No above.
            if (P21Commands.PLATFORM_RESET == spPage.P21CommandType)
            {
                hepPage.EnableHEP = false;
                //if platform reset, disable platform recovery
                recoveryPage.PlatformRecoveryVal = "Disable";
            }

            // The builder is never appended to, so the message is empty on every path; only the
            // returned bool tells the caller whether to continue.
            message = sb.ToString();
            return ret;
        }
        #endregion

        #region Compare Dictionaries

        private static bool TestCSDictForEquality(Dictionary<string, dynamic> dict1, Dictionary<string, dynamic> dict2)
        {
            // Different counts mean the dictionaries differ, and it also ensures that checking
            // every key of dict1 covers all of dict2.
            if (dict1.Count != dict2.Count)
                return false;
            foreach (var kvp in dict1)
            {
                // A key missing from dict2 leaves value null, so it counts as different; a null
                // value stored in both dictionaries also counts as different.
                dict2.TryGetValue(kvp.Key, out dynamic value);
                // Equals compares by type too: a uint 5 and a string "5" are not equal.
                if (value == null || !value.Equals(kvp.Value))
                    return false;
            }
            return true;
        }

        #endregion
    }
}
