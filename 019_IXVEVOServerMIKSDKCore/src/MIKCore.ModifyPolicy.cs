/*
 * Handles a request to change the policy for one feature linked to a configuration baseline. It
 * clones the incoming plugin properties and looks up the configuration item info from the
 * baseline. It then reads the properties of the policy already in the baseline to carry over its
 * PolicyGUID and PolicyVersion. Next it gets a plugin for the feature and initializes the plugin's
 * settings from the cloned properties. The baseline, item info, cloned properties and plugin then
 * go to an MIKCI built on mikSCCM, which applies the change; after that the hardware inventory
 * deployment is retriggered. Each step that fails returns its MIKResult at once and skips the
 * rest.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using Microsoft.ConfigurationManagement.ManagementProvider;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Common;

namespace IXVEVO.Server.MIK.SDKCore
{
    public partial class MIKCore
    {
        #region Private Methods

        /// <summary>
        /// Returns SUCCESS only if every step succeeds. A non-SUCCESS result from a helper is
        /// passed back unchanged. Exceptions are caught only inside the try block, where they
        /// become FAILED_TO_MODIFY_POLICY.
        /// </summary>
        private MIKResult ModifyPolicyInternalCall(FeatureType featureType, dynamic configurationBaseline, Dictionary<string, dynamic> receivedPluginPropertiesDictionary)
        {
            log.Info(string.Format("Processing the modify plugin request for feature {0}", featureType.ToString()));
            // All later steps use this returned copy, never the caller's dictionary.
            Dictionary<string, dynamic> pluginPropertiesDictionaryCopy = Utils.CloneDictionary(receivedPluginPropertiesDictionary);

            MIKResult mikResult;

            ConfigurationItemInfo configurationItemInfo;
            mikResult = GetConfigurationItemInfoFromBaseline(featureType, configurationBaseline, out configurationItemInfo);
            if (mikResult != MIKResult.SUCCESS)
                return mikResult;

            // Empty strings mark a value that was not found in the old policy's properties.
            var policyGUID = "";
            var policyVersion = "";
            Dictionary<string, dynamic> pluginPropertiesDictionaryFromOldPolicy;
            // Reads the existing policy's properties, but only PolicyGUID and PolicyVersion are
            // used from them.
            mikResult = RetrievePluginProperties(featureType, configurationBaseline, out pluginPropertiesDictionaryFromOldPolicy, false);
            if (mikResult != MIKResult.SUCCESS)
            {
                return mikResult;
            }
            if (pluginPropertiesDictionaryFromOldPolicy.ContainsKey("PolicyGUID"))
            {
                policyGUID = pluginPropertiesDictionaryFromOldPolicy["PolicyGUID"];
            }
            if (pluginPropertiesDictionaryFromOldPolicy.ContainsKey("PolicyVersion"))
            {
                policyVersion = pluginPropertiesDictionaryFromOldPolicy["PolicyVersion"];
            }

            // 2. Create plugin and initialize the plugin's CISettingsDictionary

            string configurationItemName = null;
            string configurationItemDescription = null;

            MIKPlugin plugin = MIKPluginFactory.GetPlugin(mikSCCM, featureType, configurationBaseline.Name);
            if (plugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return MIKResult.INVALID_FEATURE_TYPE;
            }

            // The GUID and version are passed only as a pair. If either one is missing, both are
            // sent empty. For example, a GUID with no version gives ("", "").
            if (policyGUID != "" && policyVersion != "")
            {
                if (plugin.InitializeCISettingsDictionary(pluginPropertiesDictionaryCopy, policyGUID, policyVersion) == ReturnType.RETURN_TYPE_ERROR)
                {
                    log.Error("Unable to initialize CISettingsDictionary");
                    return MIKResult.FAILED_TO_CREATE_POLICY;
                }
            }
            else
            {
                if (plugin.InitializeCISettingsDictionary(pluginPropertiesDictionaryCopy, "", "") == ReturnType.RETURN_TYPE_ERROR)
                {
                    log.Error("Unable to initialize CISettingsDictionary");
                    return MIKResult.FAILED_TO_CREATE_POLICY;
                }
            }

            // Set before the try block so that both log messages inside it, including the one in
            // the catch, can name the item.
            configurationItemName = plugin.sPluginName;
            configurationItemDescription = plugin.sPluginDescription;

            try
            {
                MIKCI mikCI = new MIKCI(mikSCCM);

                if (mikCI == null)
                {
                    log.Error("Unable to create MIKCI Object");
                    return MIKResult.FAILED;
                }

                mikResult = mikCI.ModifyPolicy(configurationBaseline, configurationItemInfo, pluginPropertiesDictionaryCopy, plugin);
                if (mikResult != MIKResult.SUCCESS)
                {
                    log.Error(string.Format("Failed to modify the Configuration Item \"{0}\" which is linked to Configuration Baseline \"{1}\"", configurationItemName, configurationBaseline.Name));
                    return mikResult;
                }

                // Runs only after ModifyPolicy reports SUCCESS. Its result is not checked, but an
                // exception thrown from it still lands in the catch and returns
                // FAILED_TO_MODIFY_POLICY.
                RetriggerHardwareInventoryDeployment(configurationBaseline);

                log.Info(string.Format("Successfully modified the Configuration Item \"{0}\" which is linked to Configuration Baseline \"{1}\"", configurationItemName, configurationBaseline.Name));
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Failed to modify the Configuration Item \"{0}\" which is linked to Configuration Baseline \"{1}\"", configurationItemName, configurationBaseline.Name), ex);
                return MIKResult.FAILED_TO_MODIFY_POLICY;
            }

            return MIKResult.SUCCESS;
        }
        #endregion
    }
}
