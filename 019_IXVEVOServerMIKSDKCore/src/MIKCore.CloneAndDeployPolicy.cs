/*
 * Clones and deploys MIK policies kept in configuration baselines, using the shared mikSCCM
 * connection and log. Cloning finds the feature's configuration item in a baseline, reads its
 * plugin properties, drops the source GUID and version, and creates a new policy from what
 * remains. Deploying runs a fixed sequence: deploy hardware inventory, enable the compliance
 * client agent at the site, make sure the "MIK CI Deployment" client settings exist and deploy
 * them to the collection, then deploy the baseline itself. The public wrappers catch any
 * exception, log it and turn it into a failure code instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Mapster;
using System.Linq;
using System.Runtime.ExceptionServices;
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVEVO.Server.MIK.Logger;
using System.Xml.Linq;

using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using System.Xml.Serialization;


namespace IXVEVO.Server.MIK.SDKCore
{
    public partial class MIKCore
    {
        /// <summary>
        /// An exception raised anywhere in the clone sequence is logged and returned as
        /// FAILED_TO_CLONE_POLICY; failure codes returned normally by the helpers pass through as
        /// they are.
        /// </summary>
        public MIKResult ClonePolicy(FeatureType featureType, BaselineConfigurationItem configurationBaseline)
        {
            try
            {
                return ClonePolicyInternalCall(featureType, configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred",ex);
                return MIKResult.FAILED_TO_CLONE_POLICY;
            }
        }

        public MIKResult ClonePolicy(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties)
        {
            try
            {
                return ClonePolicyInternalCall(featureType, configurationBaselineProperties);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_CLONE_POLICY;
            }
        }

        /// <summary>
        /// This method is public but has no try/catch of its own, so callers that use it directly
        /// must handle exceptions themselves. The dynamic parameter lets both wrapper overloads
        /// share one path.
        /// </summary>
        public MIKResult ClonePolicyInternalCall(FeatureType featureType, dynamic configurationBaseline)
        {
            log.Info(String.Format("Processing the clone plugin request for feature {0}", featureType.ToString()));

            MIKResult mikResult;

            ConfigurationItemInfo configurationItemInfo;
            // The helper accepts only BaselineConfigurationItem or
            // ConfigurationBaselineProperties; any other type returns INVALID_BASELINE_NAME. If
            // the baseline has no item for the feature, it returns FAILED_TO_RETRIEVE_POLICY.
            mikResult = this.GetConfigurationItemInfoFromBaseline(featureType, configurationBaseline, out configurationItemInfo);
            if (MIKResult.SUCCESS != mikResult)
            {
                return mikResult;
            }

            if (configurationItemInfo == null)
            {
                log.Error("Invalid policy details. Please send correct policy details.");
                return MIKResult.INVALID_POLICY_NAME;
            }
            

            Dictionary<string, dynamic> pluginProperties;
            // The properties are read from the source baseline and become the payload of the new
            // policy.
            mikResult = this.RetrievePluginProperties(featureType, configurationBaseline, out pluginProperties);
            if (MIKResult.SUCCESS != mikResult)
            {
                return mikResult;
            }

            // Remove PolicyGuid and version property from the JSON
            if (pluginProperties.ContainsKey("PolicyGUID"))
            {
                // The clone copies every plugin property except the source's identity and version,
                // so it is not created as a duplicate of the original.
                pluginProperties.Remove("PolicyGUID");
            }
            if (pluginProperties.ContainsKey("PolicyVersion"))
            {
                pluginProperties.Remove("PolicyVersion");
            }

            if (pluginProperties == null)
            {
                log.Error("Unable to retrieve plugin properties");
                return MIKResult.FAILED_TO_CLONE_POLICY;
            }

            // The original baseline is passed along with the trimmed properties. Only
            // FAILED_TO_CREATE_POLICY is renamed to the clone-specific code; any other result,
            // including SUCCESS, is returned unchanged.
            mikResult = this.CreatePolicy(featureType, configurationBaseline, pluginProperties);
            if (mikResult == MIKResult.FAILED_TO_CREATE_POLICY)
            {
                mikResult = MIKResult.FAILED_TO_CLONE_POLICY;
            }

            return mikResult;
        }

        public MIKResult DeployPolicy(BaselineConfigurationItem configurationBaseline, string sCollectionId)
        {
            try
            {
                return DeployPolicyInternalCall(configurationBaseline, sCollectionId);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_DEPLOY_POLICY;
            }
        }
        /// <summary>
        /// Each step runs only if the one before it succeeded. For example, a hardware inventory
        /// failure returns at once, and the compliance agent and client settings are left
        /// untouched.
        /// </summary>
        private MIKResult DeployPolicyInternalCall(dynamic configurationBaseline, string sCollectionID)
        {
            MIKResult returnValue = MIKResult.SUCCESS;
            try
            {
                // A null collection is rejected before anything is changed on the site; an empty
                // string is not rejected here.
                if (sCollectionID == null)
                {
                    log.Error("Invalid collection pool");
                    return MIKResult.INVALID_COLLECTION_POOL;
                }

                returnValue = this.IdentifyAndDeployHardwareInventory(configurationBaseline, sCollectionID);
                if (returnValue != MIKResult.SUCCESS)
                {
                    return returnValue;
                }



                MIKCI mikSDK = new MIKCI(mikSCCM);

                if (mikSDK == null)
                {
                    log.Error("Unable to create MIKCI Object");
                    return MIKResult.FAILED;
                }



                // Enable CG/OSD with Mandatory in IT profile and {Baseline ID} profile
                ComplianceSettingStatus enableCompliance = ComplianceSettingStatus.ENABLE;
                // The compliance agent is enabled for the whole site, identified by its site
                // server code, before any collection-specific settings are deployed.
                ReturnType rType = mikSDK.EnableDisableDCMClientAgent(mikSCCM.GetSiteServerCode(), enableCompliance);
                if (rType == ReturnType.FAILURE)
                {
                    log.Error("Unable to enable the compliance client agent");
                    return MIKResult.FAILED_TO_ENABLE_COMPLIANCE_CLIENT_SETTINGS;
                }
                string propName = "MIK CI Deployment";

                // The custom settings are created only when missing. Later runs reuse the existing
                // "MIK CI Deployment" settings but still deploy them to the given collection.
                bool flag = mikSDK.CheckForExistenceOfClientSettings(propName);
                if (!flag)
                {
                    rType = mikSDK.CreateCustomClientSettingsForComputerAgent(propName);
                    if (rType == ReturnType.FAILURE)
                    {
                        return MIKResult.FAILED_TO_ENABLE_COMPLIANCE_CLIENT_SETTINGS;
                    }
                }

                if (sCollectionID != null)
                {
                    rType = mikSDK.DeployCustomClientSettings(propName, sCollectionID);
                    if (rType == ReturnType.FAILURE)
                    {
                        log.Error("Unable to deploy the custom client settings");
                        return MIKResult.FAILED_TO_DEPLOY_COMPLIANCE_CLIENT_SETTINGS;
                    }
                }
                // End of Enable CG/OSD with Mandatory in IT profile

                // Add a MIK CI with internal application - Deploying the compliance

                if (sCollectionID != null)
                {
                    // The baseline is deployed last. If this fails, the agent enablement and the
                    // client settings deployment from the earlier steps stay in place.
                    returnValue = mikSDK.DeployPolicy(configurationBaseline, sCollectionID);

                    if (returnValue != MIKResult.SUCCESS)
                    {
                        log.Error($"Failed to deploy the Configuration Baseline \"" + configurationBaseline.Name + "\"");
                        return returnValue;
                    }
                    //End of - Add a MIK CI with internal application

                }
                log.Info($"Successfully deployed the Configuration Baseline \"" + configurationBaseline.Name + "\"");


            }
            catch (Exception ex)
            {
                // Exceptions from any step are caught here and become FAILED_TO_DEPLOY_POLICY, so
                // the public DeployPolicy wrapper seldom reaches its own catch.
                log.Error($"Failed to deploy the Configuration Baseline \"{configurationBaseline.Name}\"", ex);
                return MIKResult.FAILED_TO_DEPLOY_POLICY;
            }
            return MIKResult.SUCCESS;
        }
    }
}
