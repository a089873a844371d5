/*
 * Chooses the DataTemplate used to edit one AliasSetting. A setting whose display Template equals
 * PrebootWifiProfileViewModel.AliasDisplayTemplate gets the Wi-Fi profile template; every other
 * setting is matched on the datatype of its first SettingDefinition, with two-value enumerations
 * of known value pairs getting a toggle switch. The template properties are assigned from markup,
 * and any left unset simply yield null. Exceptions during selection are logged and turned into a
 * null result instead of propagating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.BCU.UI.ViewModel;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.BCU.UI
{
    public class UserInterfaceControlTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CheckBoxTemplate { get; set; }
        public DataTemplate TextBlockTemplate { get; set; }
        public DataTemplate TextBoxTemplate { get; set; }
        public DataTemplate PasswordTemplate { get; set; }
        public DataTemplate IntegerUpDownTemplate { get; set; }
        public DataTemplate OrderedListTemplate { get; set; }
        public DataTemplate PrebootWifiProfileTemplate { get; set; }
        public DataTemplate ComboBoxTemplate { get; set; }
        public DataTemplate ToggleSwitchEnableDisableTemplate { get; set; }
        public DataTemplate ToggleSwitchAvailableHiddenTemplate { get; set; }
        public DataTemplate ToggleSwitchAutomaticHiddenTemplate { get; set; }
        public DataTemplate ToggleSwitchYesNoTemplate { get; set; }

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            AliasSetting setting = item as AliasSetting;
            if (setting == null)
            {
                // Items of any other type get no template.
                return null;
            }
            DataTemplate dataTemplate = null;
            try
            {
                // Attempt to get a matching template based on the display template first.
                dataTemplate = TemplateFromDisplayTemplate(setting);
                if (dataTemplate == null)
                {
                    // Fall back to the generic template for the first setting definition
                    SettingDefinition settingDefinition = setting.Settings[0];
                    // Indexing an empty Settings list throws; the catch below logs it and null is
                    // returned.
                    dataTemplate = TemplateFromSettingType(settingDefinition);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed; dataTemplate keeps whatever was assigned before the
                // throw, which is null in every path shown.
                LogService.GetInstance().Error("Exception caught while selecting display template", ex);
            }
            return dataTemplate;
        }

        private DataTemplate TemplateFromSettingType(SettingDefinition settingDefinition)
        {
            DataTemplate dataTemplate = null;
            // Datatypes without a case here return null.
            switch (settingDefinition.Type)
            {
                case DatatypeEnumeration.TEXT:
                    dataTemplate = TextBoxTemplate;
                    break;
                case DatatypeEnumeration.PWD:
                    dataTemplate = PasswordTemplate;
                    break;
                case DatatypeEnumeration.INTEGER:
                    dataTemplate = IntegerUpDownTemplate;
                    break;
                case DatatypeEnumeration.ORDERED_LIST:
                    dataTemplate = OrderedListTemplate;
                    break;
                case DatatypeEnumeration.ENUM:
                    // Only a two-value enumeration can become a toggle; three or more values
                    // always use the combo box.
                    if (settingDefinition.Values.Count == 2) // this UI only supports two values
                    {
                        // Each pair test requires both values to come from the pair, in either
                        // order and ignoring case; e.g. values Disable and Enable pick the
                        // enable/disable switch. The first three tests compare Name.
                        if ((settingDefinition.Values[0].Name.Equals("ENABLE", StringComparison.OrdinalIgnoreCase) ||
                             settingDefinition.Values[0].Name.Equals("DISABLE", StringComparison.OrdinalIgnoreCase)) &&
                            (settingDefinition.Values[1].Name.Equals("ENABLE", StringComparison.OrdinalIgnoreCase) ||
                             settingDefinition.Values[1].Name.Equals("DISABLE", StringComparison.OrdinalIgnoreCase)))
                        {
                            dataTemplate = ToggleSwitchEnableDisableTemplate;
                        }
                        else if ((settingDefinition.Values[0].Name.Equals("AVAILABLE", StringComparison.OrdinalIgnoreCase) ||
                                  settingDefinition.Values[0].Name.Equals("HIDDEN", StringComparison.OrdinalIgnoreCase)) &&
                                (settingDefinition.Values[1].Name.Equals("AVAILABLE", StringComparison.OrdinalIgnoreCase) ||
                                 settingDefinition.Values[1].Name.Equals("HIDDEN", StringComparison.OrdinalIgnoreCase)))
                        {
                            dataTemplate = ToggleSwitchAvailableHiddenTemplate;
                        }
                        else if ((settingDefinition.Values[0].Name.Equals("AUTO", StringComparison.OrdinalIgnoreCase) ||
                                  settingDefinition.Values[0].Name.Equals("MANUAL", StringComparison.OrdinalIgnoreCase)) &&
                                 (settingDefinition.Values[1].Name.Equals("AUTO", StringComparison.OrdinalIgnoreCase) ||
                                  settingDefinition.Values[1].Name.Equals("MANUAL", StringComparison.OrdinalIgnoreCase)))
                        {
                            // Values Manual and Auto, in either order, land here.
                            dataTemplate = ToggleSwitchAutomaticHiddenTemplate;
                        }
                        else if ((settingDefinition.Values[0].Label.Equals("YES", StringComparison.OrdinalIgnoreCase) ||
                                  settingDefinition.Values[0].Label.Equals("NO", StringComparison.OrdinalIgnoreCase)) &&
                                 (settingDefinition.Values[1].Label.Equals("YES", StringComparison.OrdinalIgnoreCase) ||
                                  settingDefinition.Values[1].Label.Equals("NO", StringComparison.OrdinalIgnoreCase)))
                        {
                            // Unlike the pairs above, this match uses each value's Label rather
                            // than its Name.
                            dataTemplate = ToggleSwitchYesNoTemplate;
                        }
                        else
                        {
                            // Two values that match none of the pairs, e.g. LOW and HIGH, fall
                            // back to the combo box.
                            dataTemplate = ComboBoxTemplate;
                        }
                    }
                    else
                    {
                        dataTemplate = ComboBoxTemplate;
                    }
                    break;
            }
            return dataTemplate;
        }

        private DataTemplate TemplateFromDisplayTemplate(AliasSetting setting)
        {
            DataTemplate dataTemplate = null;
            // Compared with current-culture, case-insensitive rules; a null or empty Template
            // skips straight to the type-based lookup.
            if (!string.IsNullOrEmpty(setting.Template) &&
                setting.Template.Equals(PrebootWifiProfileViewModel.AliasDisplayTemplate, StringComparison.CurrentCultureIgnoreCase))
            {
                dataTemplate = PrebootWifiProfileTemplate;
            }
            return dataTemplate;
        }
    }
}
