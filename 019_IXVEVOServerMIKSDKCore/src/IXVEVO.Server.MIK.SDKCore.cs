/*
 * Removes an application item from a configuration baseline and saves the baseline, and wraps
 * policy changes so that errors come back as result codes. Both ModifyPolicy overloads pass their
 * arguments to ModifyPolicyInternalCall and turn any exception into a logged
 * FAILED_TO_MODIFY_POLICY result.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.MIK.SDKCore {
    public partial class MIKCore {
        public MIKResult RemoveConfigurationItem(BaselineConfigurationItem configurationBaseline, ConfigurationItemInfo configurationItem) {
            IDcmStoreConnection storeConnection = new ConsoleDcmConnection(mikSCCM.GetConnectionObject(), (IResultObject)null);
            // The reference is rebuilt from the item's scope and logical name, with version 0 and
            // the Application type.
            var item = new ConfigurationItemReference(configurationItem.configurationItem.AuthoringScopeId, configurationItem.configurationItem.LogicalName, 0, ConfigurationItemType.Application);
            configurationBaseline.RequiredItems.Remove(item);
            // The baseline is stored again after the removal, and SUCCESS is returned. Exceptions
            // from the store are not caught here, unlike in ModifyPolicy.
            storeConnection.StoreNewItem(configurationBaseline);
            return MIKResult.SUCCESS;
        }

        public MIKResult ModifyPolicy(FeatureType featureType, BaselineConfigurationItem configurationBaseline, Dictionary<string, object> pluginPropertiesDictionary) {
            try {
                return ModifyPolicyInternalCall(featureType, configurationBaseline, pluginPropertiesDictionary);
            } catch (Exception ex) {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_MODIFY_POLICY;
            }
        }

        /// <summary>
        /// This overload takes baseline properties instead of a baseline object, and it handles
        /// errors the same way.
        /// </summary>
        public MIKResult ModifyPolicy(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties, Dictionary<string, object> pluginPropertiesDictionary) {
            try {
                return ModifyPolicyInternalCall(featureType, configurationBaselineProperties, pluginPropertiesDictionary);
            } catch (Exception ex) {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_MODIFY_POLICY;
            }
        }
    }
}
