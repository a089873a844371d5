/*
 * Builds a tooltip listing the labels of every setting that any value of a SettingDefinition
 * cascades to. Labels come from CascadeHelper for the first item of each cascade tuple. Each label
 * appears once, in first-seen order, followed by a newline. The list sits between a fixed header
 * and a closing hint line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.Logger;


namespace IXVEVO.Server.MIK.BCU.UI.Converters
{
    public class SettingDefinitionToCascadeTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = "This setting affects the following other setting(s):\n";

            try
            {
                // A value of another type throws here, so the tooltip falls back to the header
                // alone; a null value yields the header and hint with no labels.
                SettingDefinition tSetting = (SettingDefinition)value;
                List<string> lstLabels = new List<string>();

                if (tSetting != null)
                {
                    foreach (SettingValue val in tSetting.Values)
                    {
                        if (val.Cascade.Count > 0)
                        {
                            foreach (Tuple<string, string, string> cascadeSetting in val.Cascade)
                            {
                                string labelString = CascadeHelper.GetSettingLabelString(cascadeSetting.Item1);
                                // Two values cascading to the same setting add its label only
                                // once.
                                if (lstLabels.Contains(labelString) == false)
                                {
                                    lstLabels.Add(labelString);
                                }
                            }
                        }
                    }
                }

                foreach (string str in lstLabels)
                {
                    result += str;
                    result += "\n";
                }

                result += "Click on the icon to view detailed cascading information";
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Exception caught while deriving Tooltip text for specific SettingDefinition.", ex);
            }


            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Tooltip text cannot be turned back into a setting.
            throw new InvalidOperationException();
        }
    }
}
