/*
 * Saves and loads four feature policies (ClientSecurity, PlatformRecovery, HEP and
 * PreBootAuthentication) against one configuration baseline through MIKCore. SavePolicy hands out
 * SavePolicyHandler as a delegate, which creates or modifies each feature's policy from its entry
 * in the dictionary map and collects the names of features that failed. RetrievePolicy reads each
 * feature's properties back into the base class's per-feature store, decoding the HEP Manifest
 * from base64 on the way. Both methods cache the baseline and the core in fields, which
 * DeployPlugin then uses; nothing else in this class assigns them.
 */
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Rules;
using System.Xml.Serialization;
using IXVEVO.Server.MIK.Logger;
using System.Xml.Linq;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public class CSMInformationManager : CommonInformationManager
    {
        /// <summary>
        /// Baseline cast from the last save or retrieve call; BaselineHelper.IsPolicyPresent and
        /// DeployPlugin read it.
        /// </summary>
        BaselineConfigurationItem bl;
        MIKCore mikCore;
        
        public CSMInformationManager(Dictionary<FeatureType, Dictionary<string, dynamic>> defaultDictionaryMap)
            : base(defaultDictionaryMap)
        {
        }

        /// <summary>
        /// Only forwards to the base class, adding no handling of its own.
        /// </summary>
        public override void SetDictionary(Dictionary<string, object> pluginDictionary, FeatureType featureType)
        {
            base.SetDictionary(pluginDictionary, featureType);

        }


        /// <summary>
        /// Each read builds a new delegate bound to this instance, so invoking it overwrites this
        /// instance's cached bl and mikCore.
        /// </summary>
        public override PolicySaveHandler SavePolicy
        {
            get { return new PolicySaveHandler(SavePolicyHandler); }
        }

        /// <summary>
        /// All four features are attempted even after an earlier one fails, and true is returned
        /// only when failedPolicies stays empty. Each of the four feature keys is looked up
        /// directly in dictionaryMap, so a missing key throws instead of being recorded as a
        /// failure.
        /// </summary>
        public bool SavePolicyHandler(MIKCore mikCore, dynamic configurationBaseline, Dictionary<FeatureType, Dictionary<string, dynamic>> dictionaryMap, out List<string> failedPolicies, bool editFlag)
        {
            failedPolicies = new List<string>();

            bl = (BaselineConfigurationItem)configurationBaseline;

            this.mikCore = mikCore;
           
            LogService.GetInstance().Info("Saving {0} Feature  =", MIKPlugin.GetPluginName(FeatureType.ClientSecurity));

            // ClientSecurity follows editFlag strictly: modify when editing, create otherwise,
            // with no fallback to the other operation.
            if (editFlag)
            {
                if (mikCore.ModifyPolicy(FeatureType.ClientSecurity, configurationBaseline, dictionaryMap[FeatureType.ClientSecurity]) != MIKResult.Success)
                {
                    failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.ClientSecurity));
                }
            }
            else if (mikCore.CreatePolicy(FeatureType.ClientSecurity, configurationBaseline, dictionaryMap[FeatureType.ClientSecurity]) != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.ClientSecurity));
            }

            //For Manage Secure Boot 
            if (BaselineHelper.IsPolicyPresent(FeatureType.PlatformRecovery, bl, mikCore))
            {
                // PlatformRecovery ignores editFlag: it is modified when the baseline already
                // holds that policy, and created in the else branch when it does not.
                if (mikCore.ModifyPolicy(FeatureType.PlatformRecovery, configurationBaseline, dictionaryMap[FeatureType.PlatformRecovery]) != MIKResult.Success)
                {
                    failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.PlatformRecovery));
                }
            }
            else if (mikCore.CreatePolicy(FeatureType.PlatformRecovery, configurationBaseline, dictionaryMap[FeatureType.PlatformRecovery]) != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.PlatformRecovery));
            }

            // HEP first tries the operation editFlag selects and then falls back. PluginNotFound
            // from modify leads to a create, and SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS from
            // create leads to a modify. Only the final result decides whether HEP counts as
            // failed.
            MIKResult bitlockerResult;
            if (editFlag)
            {
                bitlockerResult = mikCore.ModifyPolicy(FeatureType.HEP, configurationBaseline, dictionaryMap[FeatureType.HEP]);
                if (bitlockerResult == MIKResult.PluginNotFound) // For TPM UnOwned get NotProcessed error.
                {
                    bitlockerResult = mikCore.CreatePolicy(FeatureType.HEP, configurationBaseline, dictionaryMap[FeatureType.HEP]);
                }
            }
            else
            {
                bitlockerResult = mikCore.CreatePolicy(FeatureType.HEP, configurationBaseline, dictionaryMap[FeatureType.HEP]);
                if (bitlockerResult == MIKResult.SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS)// For TPM UnOwned get NotProcessed error.
                {
                    bitlockerResult = mikCore.ModifyPolicy(FeatureType.HEP, configurationBaseline, dictionaryMap[FeatureType.HEP]);
                }
            }
            if (bitlockerResult != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.HEP));
            }
            // PreBootAuthentication uses the same try-then-fall-back pattern as HEP, judged only
            // by its final result.
            MIKResult deviceGuardResult;
            if (editFlag)
            {
                deviceGuardResult = mikCore.ModifyPolicy(FeatureType.PreBootAuthentication, configurationBaseline, dictionaryMap[FeatureType.PreBootAuthentication]);
                if (deviceGuardResult == MIKResult.PluginNotFound) // For TPM UnOwned get NotProcessed error.
                {
                    deviceGuardResult = mikCore.CreatePolicy(FeatureType.PreBootAuthentication, configurationBaseline, dictionaryMap[FeatureType.PreBootAuthentication]);
                }
            }
            else
            {
                deviceGuardResult = mikCore.CreatePolicy(FeatureType.PreBootAuthentication, configurationBaseline, dictionaryMap[FeatureType.PreBootAuthentication]);
                if (deviceGuardResult == MIKResult.SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS) // For TPM UnOwned get NotProcessed error.
                {
                    deviceGuardResult = mikCore.ModifyPolicy(FeatureType.PreBootAuthentication, configurationBaseline, dictionaryMap[FeatureType.PreBootAuthentication]);
                }
            }
            if (deviceGuardResult != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.PreBootAuthentication));
            }
            // Runs after all four saves, even when some of them failed, so dependent policies and
            // counters are updated regardless of the outcome.
            CommonInformationManager.UpdateBEAMDependentPolicies(FeatureType.PlatformRecovery, mikCore);
            mikCore.SaveCounters();
            
            if(failedPolicies.Count == 0)
                return true;

            return false;
        }

    

        /// <summary>
        /// Properties for all four features are fetched before any result is checked. A
        /// ClientSecurity failure returns false before the base store is touched. A failure for any
        /// other feature is skipped silently: it is not added to failedPolicies, and that feature's
        /// existing entry in the base store stays unchanged.
        /// </summary>
        public override bool RetrievePolicy(MIKCore mikCore, dynamic baselineConfigurationItem, out List<string> failedPolicies)
        {
            bl = (BaselineConfigurationItem)baselineConfigurationItem;

            this.mikCore = mikCore;
            failedPolicies = new List<string>();


            MIKResult errorUefi = mikCore.RetrievePluginProperties(FeatureType.ClientSecurity, baselineConfigurationItem, out Dictionary<string, object> dataUefi);

            MIKResult errorbManager = mikCore.RetrievePluginProperties(FeatureType.HEP, baselineConfigurationItem, out Dictionary<string, object> dataBitlocker);

            if(errorbManager == MIKResult.Success)
            {
                // The Manifest is replaced in place with its base64-decoded UTF-8 text. If the
                // value is not a string or not valid base64, the exception is swallowed and the
                // raw value is kept.
                if (dataBitlocker.ContainsKey("Manifest"))
                {
                    try
                    {

                        byte[] base64EncodedBytes = System.Convert.FromBase64String((string)dataBitlocker["Manifest"]);

                        string data = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);

                        dataBitlocker["Manifest"] = data;
                       
                    }
                    catch
                    {
                        
                    }

                }
                
            }
            MIKResult errorD = mikCore.RetrievePluginProperties(FeatureType.PreBootAuthentication, baselineConfigurationItem, out Dictionary<string, object> dataDeviceGuard);

            MIKResult errorSecureBoot = mikCore.RetrievePluginProperties(FeatureType.PlatformRecovery, baselineConfigurationItem, out Dictionary<string, object> dataSecureBoot);


            if (errorUefi != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.ClientSecurity));
                return false;
            }
            // The FeatureType key is removed before storing, so each stored dictionary holds only
            // that feature's settings. The same is done for the other three features below.
            dataUefi.Remove("FeatureType");
            base[FeatureType.ClientSecurity] = dataUefi;

            if (errorbManager == MIKResult.Success)
            {
                dataBitlocker.Remove("FeatureType");
                base[FeatureType.HEP] = dataBitlocker;
            }
            if (errorSecureBoot == MIKResult.Success)
            {
                dataSecureBoot.Remove("FeatureType");
                base[FeatureType.PlatformRecovery] = dataSecureBoot;
            }
            if (errorD == MIKResult.Success)
            {
                dataDeviceGuard.Remove("FeatureType");
                base[FeatureType.PreBootAuthentication] = dataDeviceGuard;
            }

            return true;
        }

        /// <summary>
        /// Relies on bl and mikCore cached by an earlier save or retrieve call. It returns true
        /// without checking anything DeployHandler2 reports.
        /// </summary>
        public override bool DeployPlugin()
        {
            PluginHelper.DeployHandler2(bl, mikCore);
            return true;
        }
    }
}
