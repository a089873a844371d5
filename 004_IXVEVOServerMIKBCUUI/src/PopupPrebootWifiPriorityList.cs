/*
 * Reorder dialog for preboot Wi-Fi profile priority. Each profile name that matches an alias
 * setting using the preboot Wi-Fi display template is shown as that alias's first setting name,
 * followed by a preview of its deserialized profile or a not-set marker. The mapping from each
 * original name to its display text is kept. On OK, the display texts are mapped back, so
 * subscribers receive the original names.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.BCU.UI
{
    public class PopupPrebootWifiPriorityList : PopupOrderedList
    {
        private readonly Entities.CollectionOf<Entities.BcuSetting> _aliasSettings;
        /// <summary>
        /// Keyed by original profile name, with the text shown in the list as the value; used to
        /// reverse the substitution.
        /// </summary>
        private readonly Dictionary<string, string> _profileKeyToDisplayValues = new Dictionary<string, string>();
        public PopupPrebootWifiPriorityList(List<string> profileNames, Entities.CollectionOf<Entities.BcuSetting> aliasSettings) : base(profileNames)
        {
            this.Title = Properties.Resources.PREBOOT_WIFI_PROFILE_PRIORITY_TITLE;
            this.TbHelpText.Text = Properties.Resources.PREBOOT_WIFI_PROFILE_PRIORITY_DESC;
            this.TbSkipHelpText.Text = Properties.Resources.PREBOOT_WIFI_PROFILE_PRIORITY_SKIP;
            this._aliasSettings = aliasSettings;
            InitOrderedListItems();
        }

        private void InitOrderedListItems()
        {
            var profileNames = new List<string>(OrderedList);
            foreach (var alias in _aliasSettings)
            {
                if (!string.IsNullOrEmpty(alias.Template) &&
                    alias.Template.Equals(ViewModel.PrebootWifiProfileViewModel.AliasDisplayTemplate, StringComparison.CurrentCultureIgnoreCase))
                {
                    for (var i = 0; i < profileNames.Count; i++)
                    {
                        // Alias names are compared after dropping their first character, ignoring
                        // case; an alias named "XHome" matches the profile "home".
                        if (profileNames[i].Equals(alias.Name.Substring(1), StringComparison.OrdinalIgnoreCase))
                        {
                            var profileJson = alias.Settings[0].Name ?? "";
                            var serializedValue = alias.Settings[0].SelectedValue.ToString().Trim();
                            // An empty serialized value gets the not-set label. A value that
                            // yields no preview text leaves just the setting name.
                            if (!string.IsNullOrEmpty(serializedValue))
                            {
                                string _;
                                var previewText = PrebootWifi.ProfileBase.Deserialize(serializedValue, out _)?.PreviewText();
                                if (!string.IsNullOrEmpty(previewText))
                                {
                                    profileJson = alias.Settings[0].Name + " (" + previewText + ")";
                                }
                            }
                            else
                            {
                                profileJson = alias.Settings[0].Name + " (" + Properties.Resources.BIOS_SETTING_NOT_SET + ")";
                            }
                            _profileKeyToDisplayValues[profileNames[i]] = profileJson;
                            profileNames[i] = profileJson;
                        }
                    }
                }
            }

            // The base constructor has already run, but the list box binds only on Loaded, so this
            // new collection is the one displayed.
            OrderedList = new System.Collections.ObjectModel.ObservableCollection<string>(profileNames);
        }

        protected override void FinalizeOrderedListItems()
        {
            var profileNames = new List<string>(OrderedList);
            foreach (var kv in _profileKeyToDisplayValues)
            {
                // The match on display text is exact and case-sensitive; items whose text is not
                // found are left as they are.
                var index = profileNames.FindIndex(k => k.Equals(kv.Value));
                if (index >= 0)
                {
                    profileNames[index] = kv.Key;
                }
            }
            OrderedList = new System.Collections.ObjectModel.ObservableCollection<string>(profileNames);
        }
    }
}
