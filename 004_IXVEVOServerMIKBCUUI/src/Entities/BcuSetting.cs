using System.Threading;
using IXVEVO.Manageability.BiosAlias;

namespace IXVEVO.Server.MIK.BCU.UI.Entities
{
    /// <summary>
    /// An alias setting as the BIOS configuration view shows it.
    /// </summary>
    public class BcuSetting : AliasSetting
    {
        /// <summary>
        /// Whether the row is shown; starts from the alias' Visible and is toggled by the view.
        /// </summary>
        public bool SettingVisible { get; set; }

        /// <summary>
        /// Display name of the setting: its label in the current language, else English, else the alias name.
        /// </summary>
        public string SettingName
        {
            get
            {
                string locale = Thread.CurrentThread.CurrentCulture.Name;
                int dashIndex = locale.IndexOf('-');
                string language = dashIndex >= 0 ? locale.Substring(0, dashIndex) : locale;
                string label;
                if (Labels != null && (Labels.TryGetValue(language, out label) || Labels.TryGetValue("en", out label)))
                {
                    return label;
                }
                return Name;
            }
        }
    }
}
