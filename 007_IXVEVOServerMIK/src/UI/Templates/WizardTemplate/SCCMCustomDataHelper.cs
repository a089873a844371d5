/*
 * Splits a "featurename,action" custom data string at its first comma. GetFeatureType passes the
 * text before the comma to MIKPlugin and logs the resulting type. GetActionType maps the text
 * after the comma to a PluginActionType.
 */
using System;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UI.Templates.WizardTemplate
{
    public class SCCMCustomDataHelper
    {
        public static FeatureType GetFeatureType(string customDataString)
        {
            try
            {
                // format of custom data string passed by SCCM caller is: featurename,action
                // For example: BIOSConfig,Create
                int delimIndex = customDataString.IndexOf(',');
                // For "BIOSConfig,Create" this gives "BIOSConfig". Without a comma delimIndex is
                // -1, so Substring throws, and null input throws too; the catch below handles
                // both.
                string featureName = customDataString.Substring(0, delimIndex);

                FeatureType featureType = MIKPlugin.GetPluginType(featureName);
                LogService.GetInstance().Info(string.Format("Feature string = {0}, feature type = {1}", featureName, featureType.ToString()));

                return featureType;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Exception encountered while determining feature type", ex);
            }

            // This is reached only after an exception, and it returns the enum's zero value
            // instead of throwing.
            return default(FeatureType);
        }

        public static PluginActionType GetActionType(string customDataString)
        {
            // format of custom data string passed by SCCM caller is: featurename,action
            // For example: BIOSConfig,Create
            int delimIndex = customDataString.IndexOf(',');
            // For "BIOSConfig,Create" this gives "Create". Without a comma delimIndex is -1, so
            // the whole string is used as the action. There is no try/catch here, so null input
            // throws to the caller.
            string actionName = customDataString.Substring(delimIndex + 1);

            // String switch matching is exact and case-sensitive, so "create" or " Create" gives
            // INVALID_ACTION.
            switch (actionName)
            {
                case "Create":
                    return PluginActionType.CREATE;
                case "Edit":
                    return PluginActionType.EDIT;
                default:
                    return PluginActionType.INVALID_ACTION;
            }
        }
    }
}
