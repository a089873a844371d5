/*
 * Checks a URL string against a pattern and returns either an empty string or a resource error
 * message. It also holds the string keys, the action type and the payload version used to build
 * the programmable-key payload.
 */
using System.Text.RegularExpressions;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey
{
    public class Common
    {
        #region Validation
        /// <summary>
        /// Method to validate the Input URL string
        /// </summary>
        /// <param name="value">Input URL string</param>
        /// <returns></returns>
        internal static string ValidateURL(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // A null or empty URL counts as valid because an empty result means no error, so a
                // key with no URL passes.
                return string.Empty;
            }
            else
            {
                Regex rExp = new Regex("^(?:http(s)?:\\/\\/)?[\\w.-]+(?:\\.[\\w\\.-]+)+[\\w\\-\\._~:/?#[\\]@!\\$&'\\(\\)\\*\\+,;=.]+$");

                Match matchURL = rExp.Match(value);
                if (matchURL.Success)
                {
                    return string.Empty;
                }
                else
                {
                    // A non-empty return value is the error text itself.
                    return Properties.Resources.URLError;
                }
            }

        }
        #endregion
    }

    /// <summary>
    /// Constant values
    /// </summary>
    public class Constants
    {
        internal const string PROGRAMMABLE_KEY = "PK";
        internal const string ALT_PROGRAMMABLE_KEY = "AltPK";
        internal const string CTRL_PROGRAMMABLE_KEY = "CtlPK";
        internal const string SHIFT_PROGRAMMABLE_KEY = "ShiftPK";
        internal const string PAYLOAD_PROGRAMMABLE_KEY = "ProgrammableKeysPayload";
        internal const string WEBSITE = "Website";
        internal const string PayloadVer = "1.0";

    }

}
