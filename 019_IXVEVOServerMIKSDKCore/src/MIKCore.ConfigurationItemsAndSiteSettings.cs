using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using System.Security;
using System.Runtime.CompilerServices;
using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.Common;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// MIKCore class - This is the core class where the entire functionality of MIK-SDK is implemented.
    /// A MIKCore instance should be created per thread to be able to use this class concurrently.
    /// One instance of MIKCore class can be used to perform more than one operation, but be sure to pass correct
    /// baseline/CI paramenters in the methods. The methods in this class are generally not thread safe, 
    /// so take care when using them in multi-threaded applications.
    /// </summary>
    public partial class MIKCore
    {
        /// <summary>
        /// Returns the ConfigurationItemInfo in the baseline which represents the MIK plugin for the specified feature.
        /// </summary>
        /// <param name="featureType">The feature type enum object</param>
        /// <param name="configurationBaseline">The DCM Baseline from which the configuration item policy has to be fetched</param>
        /// <returns>Returns configurationItemInfo object</returns>
        private ConfigurationItemInfo GetSpecificConfigurationItemFromBaselineInternalCall(FeatureType featureType, dynamic configurationBaseline)
        {
            ConfigurationItemInfo configurationItemInfo = null;
            MIKPlugin plugin = MIKPluginFactory.GetPlugin(mikSCCM, featureType, "");

            if (plugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return configurationItemInfo;
            }

            MIKCI mikCI = new MIKCI(mikSCCM);
            if (mikCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return null;
            }

            mikCI.GetSpecificConfigurationItemFromBaseline(plugin, configurationBaseline, out configurationItemInfo);
            return configurationItemInfo;
        }

        /// <summary>
        /// Fetches a particular MIK baseline CI type. Looks through all the child ci's in the configuration baseline
        /// and returns the child CI that matches the expected CI type. 
        /// </summary>
        /// <param name="featureType"> CI Type requested </param>
        /// <param name="configurationBaseline"> Baseline configuration item object on which to search. </param>
        /// <returns>Returns MIKResult.SUCCESS, MIKResult.INVALID_BASELINE_NAME, MIKResult.FAILED_TO_RETRIEVE_POLICY</returns>
        private MIKResult GetConfigurationItemInfoFromBaseline(FeatureType featureType, dynamic configurationBaseline, out ConfigurationItemInfo configurationItemInfo)
        {
            configurationItemInfo = null;
            string baselineName = "";
           
            if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                baselineName = configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }
            else if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                baselineName = configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return MIKResult.INVALID_BASELINE_NAME;
            }

            configurationItemInfo = GetSpecificConfigurationItemFromBaselineInternalCall(featureType, configurationBaseline);

            if (configurationItemInfo == null)
            {
                log.Error(string.Format("Unable to fetch the plugin \"{0}\" from baseline \"{1}\"", featureType.ToString(), baselineName));
                return MIKResult.FAILED_TO_RETRIEVE_POLICY;
            }
            
            return MIKResult.SUCCESS;
        }

        /// <summary>
        /// Checks if the configuration baseline exists in the SCCM store
        /// </summary>
        /// <param name="configurationBaselineName">Configuration baseline to check.</param>
        /// <returns>True, if the configuration baseline exists on the SCCM store.</returns>
        public bool CheckIfConfigurationBaselineExists(string configurationBaselineName)
        {
            MIKCI mikCI = new MIKCI(mikSCCM);
            if (mikCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return false;
            }

            return mikCI.CheckIfConfigurationBaselineExists(configurationBaselineName);
        }

        /// <summary>
        /// Fetches the configuration baseline into the memory and returns the pointer to the object.
        /// </summary>
        /// <param name="configurationBaselineProperties">The configuration baseline properties object</param>
        /// <returns>BaselineConfigurationItem object.</returns>
        public BaselineConfigurationItem GetConfigurationBaseline(ConfigurationBaselineProperties configurationBaselineProperties)
        {
            string[] versionData = configurationBaselineProperties.UniqueID.Split('/');
            string authorScopeID = versionData[0];
            string logicalName = versionData[1];
            return (Microsoft.ConfigurationManagement.DesiredConfigurationManagement.BaselineConfigurationItem)GetConfigurationItem(authorScopeID, logicalName, 0);
        }

        /// <summary>
        /// Fetches the configuration item into the memory and returns the pointer to the object.
        /// </summary>
        /// <param name="configurationItemName">The configuration item name</param>
        /// <returns>ConfigurationItem object.</returns>
        public ConfigurationItem GetConfigurationItem(string configurationItemName)
        {
            MIKCI mikCI = new MIKCI(mikSCCM);
            if (mikCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return null;
            }

            return mikCI.GetConfigurationItem(configurationItemName);
        }

        /// <summary>
        /// Fetches the configuration item into the memory and returns the pointer to the object.
        /// </summary>
        /// <param name="authoringScopeID">The authoring scope ID of the configuration item</param>
        /// <param name="logicalName">The logical name of the configuration item</param>
        /// <param name="packageVersion">The package version of the configuration item</param>
        /// <returns>ConfigurationItem object.</returns>
        public ConfigurationItem GetConfigurationItem(string authoringScopeID, string logicalName, int packageVersion)
        {
            MIKCI mikCI = new MIKCI(mikSCCM);
            if (mikCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return null;
            }

            return mikCI.GetConfigurationItem(authoringScopeID, logicalName, packageVersion);
        }

        private static int GetScriptExecutionTimeout(ConnectionManagerBase connection, MIKSCCM mikSccm)
        {
            try
            {
                IEnumerable<IResultObject> sciList = mikSccm.GetSciByClientComponentName(connection, "Configuration Management Agent");

                foreach (IResultObject sci in sciList)
                {
                    string exeTimeout = sci.EmbeddedProperties["ScriptExecutionTimeout"].PropertyList["Value"];
                    if (exeTimeout != null)
                    {
                        return Convert.ToUInt16(exeTimeout);
                    }
                }
                throw new MIKInSufficientPrivilegesException();
            }
            catch (Exception e)
            {
                log.Error("Could not get the Site-Configuration value: ScriptExecutionTimeout", e);
                throw;
            }
        }

        /// <summary>
        /// Saves the monotonic counter state.
        /// </summary>
        public void SaveCounters()
        {
            BEAMKeyManager Beammgr = BEAMKeyManager.Instance(mikSCCM);
            Beammgr.SaveCounters();
        }

        /// <summary>
        /// Resets the BEAM key manager.
        /// </summary>
        public void ResetBeamManager()
        {
            BEAMKeyManager.Reset();
        }

        public static bool AdjustScriptExecutionTimeout(ConnectionManagerBase connection, MIKSCCM mikSccm, int timeout)
        {
            IEnumerable<IResultObject> emb = mikSccm.GetSciByClientComponentName(connection, "Configuration Management Agent");
            string propertyName = "ScriptExecutionTimeout";
            foreach (IResultObject o in emb)
            {
                if(!mikSccm.WriteScfEmbeddedProperty(o, propertyName, timeout, "REG_DWORD", "")) {
                    return false;
                }
                o.Put();
                return true;
                
            }
            throw new MIKInSufficientPrivilegesException();
        }
    }
}
