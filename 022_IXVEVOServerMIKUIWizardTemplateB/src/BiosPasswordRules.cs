/*
 * The checks and value forms of the BIOS password page (BiosPassswordManager), kept free of WPF types: the
 * password as the BIOS password policy stores it, its plain-text copy (Base64 of the UTF-16 text, which the
 * SDKCore BIOS password plugin decodes), and the checks made before the page is left or the policy is saved.
 */
using System;
using System.Text;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Properties;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    internal static class BiosPasswordRules
    {
        internal static string ToPlainText(string password)
        {
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(password ?? string.Empty));
        }

        internal static string FromPlainText(string plainText)
        {
            return Encoding.Unicode.GetString(Convert.FromBase64String(plainText ?? string.Empty));
        }

        /// <summary>The current password and the apply flag are only stored; the new password is written to the BIOS.</summary>
        internal static BCUData Stored(string value)
        {
            return new BCUData(true, PropertyAccessMode.STORE_ONLY, false, value ?? string.Empty);
        }

        internal static BCUData Written(string value)
        {
            return new BCUData(true, PropertyAccessMode.WR_ONLY, false, value ?? string.Empty);
        }

        /// <summary>False, with the message to show, when the chosen action cannot be saved as entered.</summary>
        internal static bool Check(bool changePassword, bool set, bool remove, bool change, string current, string newPassword, string confirmPassword, out string message)
        {
            message = string.Empty;
            if (!changePassword)
            {
                return true;
            }
            if (!set && !remove && !change)
            {
                message = Resources.errorMsg1;
            }
            else if ((remove || change) && string.IsNullOrEmpty(current))
            {
                message = Resources.errorMsg4;
            }
            else if ((set || change) && string.IsNullOrEmpty(newPassword))
            {
                message = Resources.errorMsg2;
            }
            else if ((set || change) && newPassword != confirmPassword)
            {
                message = Resources.errorMsg3;
            }
            else if (change && newPassword == current)
            {
                message = Resources.errorMsg5;
            }
            return message.Length == 0;
        }

        /// <summary>The warning shown before saving; empty when there is none.</summary>
        internal static string Warning(bool changePassword, string current)
        {
            return !changePassword && string.IsNullOrEmpty(current) ? Resources.curPassMsg : string.Empty;
        }
    }
}
