/*
 * Public entry points for creating a policy from a baseline given as a name, a
 * BaselineConfigurationItem or a ConfigurationBaselineProperties. All three overloads pass the
 * baseline unchanged to CreatePolicyInternalCall, which picks its handling from the object's
 * runtime type. Any exception escaping that call is logged and reported as
 * MIKResult.FAILED_TO_CREATE_POLICY, so callers only ever get a result code.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.Serialization.Json;
using IXVEVO.Server.MIK.SDKCore.Helper;
using Microsoft.Graph;
using Newtonsoft.Json.Linq;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace IXVEVO.Server.MIK.SDKCore
{
    public partial class MIKCore
    {
        /// <summary>
        /// The properties parameter is Dictionary&lt;string, dynamic&gt;, while the internal call
        /// takes Dictionary&lt;string, object&gt;. These are the same type at runtime, so the
        /// argument is passed without conversion.
        /// </summary>
        public MIKResult CreatePolicy(FeatureType featureType, string configurationBaselineName, Dictionary<string, dynamic> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaselineName, pluginPropertiesDictionary);
            }
            catch (Exception ex)
            {
                log.Error($"Exception occurred", ex);
                return MIKResult.FAILED_TO_CREATE_POLICY;
            }
        }

        public MIKResult CreatePolicy(FeatureType featureType, BaselineConfigurationItem configurationBaseline, Dictionary<string, dynamic> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaseline, pluginPropertiesDictionary);
            }
            catch (Exception ex)
            {
                log.Error($"Exception occurred", ex);
                return MIKResult.FAILED_TO_CREATE_POLICY;
            }
        }

        public MIKResult CreatePolicy(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties, Dictionary<string, dynamic> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaselineProperties, pluginPropertiesDictionary);
            }
            catch (Exception ex)
            {
                log.Error($"Exception occurred", ex);
                return MIKResult.FAILED_TO_CREATE_POLICY;
            }
        }
    }
}
