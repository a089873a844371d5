/*
 * Carries out a policy creation request. It first reads the baseline name from whichever baseline
 * form was passed and creates any hardware inventory the feature type needs. It then gets a plugin
 * for the feature, lets it build its settings from a copy of the caller's properties, and has
 * MIKCI store the configuration item and link it to the baseline. Hardware inventory deployment
 * for the baseline is re-run only after a successful store. Each failing step returns its own
 * MIKResult code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Common;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.Server.MIK.SDKCore
{
    public partial class MIKCore
    {
        #region "private functions"

        /// <summary>
        /// configurationBaseline is dynamic so that one method serves all three public overloads.
        /// The same object, not just its name, is later handed to MIKCI.CreatePolicy and to
        /// RetriggerHardwareInventoryDeployment.
        /// </summary>
        private MIKResult CreatePolicyInternalCall(FeatureType featureType, dynamic configurationBaseline, Dictionary<string, object> receivedPluginPropertiesDictionary)
        {
            log.Info(string.Format("Processing the create plugin request for feature {0}", featureType.ToString()));

            //clone the parameter dictionary to manipulate it later
            Dictionary<string, object> incomingPluginPropertiesDictionary = Utils.CloneDictionary(receivedPluginPropertiesDictionary);

            string CSName = "";
            Type baselineType = configurationBaseline.GetType();

            log.Info(string.Format("Processing the plugin request for feature {0}", featureType.ToString()));

            // Types are matched by simple name only. A string is itself the name, while both
            // baseline classes supply it through Name. Any other type returns
            // INVALID_BASELINE_NAME before anything is created. A null baseline makes GetType
            // throw, which the public wrapper turns into FAILED_TO_CREATE_POLICY.
            if (baselineType.Name.Equals("String"))
            {
                CSName = (string)configurationBaseline;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline));
            }
            else if (baselineType.Name.Equals("BaselineConfigurationItem"))
            {
                CSName = (string)configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }
            else if (baselineType.Name.Equals("ConfigurationBaselineProperties"))
            {
                CSName = (string)configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return MIKResult.INVALID_BASELINE_NAME;
            }

            //determine if a hardware inventory CI needs to also be created
            List<HardwareInventoryFeatureType> hardwareInventoryTypeList = MIKSDKGlobals.GetHardwareInventoryFeatureType(featureType);

            //create each of the required hardware inventories
            foreach (HardwareInventoryFeatureType hardwareInventoryType in hardwareInventoryTypeList)
            {
                // The result is not checked, so a failed inventory creation does not stop the
                // policy from being created. This step also runs before the plugin lookup.
                CreateHardwareInventory(hardwareInventoryType, true);
            }

            string sPluginName = null;
            string sPluginDescription = null;
            MIKResult result = MIKResult.SUCCESS;

            // CSName is passed to the factory together with the feature type. A null plugin ends
            // the call with INVALID_FEATURE_TYPE.
            MIKPlugin plugin = MIKPluginFactory.GetPlugin(mikSCCM, featureType, CSName);
            if (plugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return MIKResult.INVALID_FEATURE_TYPE;
            }
            else
            {
                try
                {
                    // The plugin receives the copy made above, not the caller's dictionary.
                    if (plugin.InitializeCISettingsDictionary(incomingPluginPropertiesDictionary, "", "") == ReturnType.FAIL)
                    {
                        log.Error("Unable to initialize CISettingsDictionary");
                        return MIKResult.FAILED_TO_CREATE_POLICY;
                    }
                }
                catch (MIKCertificateFetchException)
                {
                    // Certificate fetch failures get their own code. Other exceptions from
                    // initialization reach the public wrapper.
                    return MIKResult.FAILED_TO_RETRIEVE_CERTIFICATE;
                }

                //assign the matching values from the plugin object to the local variables
                sPluginName = plugin.sPluginName;
                sPluginDescription = plugin.sPluginDescription;

                log.Info(string.Format("Configuration Item Name = {0}", sPluginName));

                // The name is set by the plugin during initialization, so this check must come
                // after InitializeCISettingsDictionary.
                if (sPluginName == null)
                {
                    result = MIKResult.INVALID_POLICY_NAME;
                    log.Error(string.Format("Error occurred - {0}", result.ToString()));
                    return result;
                }

                try
                {
                    MIKCI mikCI = new MIKCI(mikSCCM);
                    if (mikCI == null)
                    {
                        log.Error("Unable to create MIKCI Object");
                        return MIKResult.FAILED;
                    }

                    // MIKCI gets the original baseline object and the initialized plugin holding
                    // the settings.
                    result = mikCI.CreatePolicy(configurationBaseline, sPluginName, plugin);

                    if (result != MIKResult.SUCCESS)
                    {

                        log.Error(string.Format("Failed to create the Configuration Item \"{0}\" and link it to Configuration Baseline \"{1}\"", sPluginName, CSName));
                        return result;
                    }
                    else
                    {
                        // The result is ignored, so a failed redeployment still returns SUCCESS.
                        // An exception here is caught below as FAILED_TO_CREATE_POLICY even though
                        // the item was already stored.
                        RetriggerHardwareInventoryDeployment(configurationBaseline);
                        log.Info(string.Format("Successfully stored the Configuration Item \"{0}\" and linked it to Configuration Baseline \"{1}\"", sPluginName, CSName));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Failed to create the Configuration Item \"{0}\" and link it to Configuration Baseline \"{1}\"", sPluginName, CSName), ex);
                    return MIKResult.FAILED_TO_CREATE_POLICY;
                }

                return MIKResult.SUCCESS;
            }
        }
        #endregion //private functions
    }
}
