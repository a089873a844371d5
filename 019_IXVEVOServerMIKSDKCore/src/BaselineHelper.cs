/*
 * Static helpers for configuration baselines. They find the baseline last remembered in the
 * current user's registry, check whether a baseline holds a configuration item for a feature,
 * check deployment to a named collection and read the BIOS password stored in a baseline. Every
 * baseline lookup goes through a MIKCore instance that is passed in, or for the password one taken
 * from MIKCore.GetInstance. The selected baseline is kept in one static field shared by all
 * callers. ConvertDict is the only instance method and copies a dictionary.
 */
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class BaselineHelper
    {
        public static string BaselineRegistryPath = @"SOFTWARE\IXVEVO\MIKUI\CurentBaseline";
        public static string BaselineName = @"BaselineName";
        public static string BaselineUniqueName = @"BaselineUniqueName";
        /// <summary>
        /// Static, so one selection is shared across the whole process until it is overwritten.
        /// </summary>
        private static BaselineConfigurationItem currentBaseline = null;
        public static BaselineConfigurationItem SelectedBaselineConfigurationItem
        {
            set { currentBaseline = value; }
            get { return currentBaseline; }
        }

        public static BaselineConfigurationItem GetRememberedBaseline(MIKCore mikCore)
        {
            LogService.GetInstance().Info(MethodBase.GetCurrentMethod().Name);

            // Both values must be present and non-empty. If either is missing or blank, the method
            // returns null without querying mikCore.
            string rememberedBaselineName = (string)WinRegistry.Read(RegistryHive.CurrentUser, BaselineRegistryPath, BaselineName);
            string rememberedBaselineUniqueId = (string)WinRegistry.Read(RegistryHive.CurrentUser, BaselineRegistryPath, BaselineUniqueName);

            if (rememberedBaselineName != null && rememberedBaselineUniqueId != null && rememberedBaselineName != "" && rememberedBaselineUniqueId != "")
            {
                return mikCore.GetConfigurationBaseline(new ConfigurationBaselineProperties { Name = rememberedBaselineName, UniqueID = rememberedBaselineUniqueId });
            }

            return null;
        }

        public Dictionary<string, object> ConvertDict(Dictionary<string, object> inputDict)
        {
            LogService.GetInstance().Info(MethodBase.GetCurrentMethod().Name);

            // This is a shallow copy: keys and value references are copied, but the objects they
            // point to are shared. A null inputDict throws.
            Dictionary<string, object> dictionaryResult = new Dictionary<string, object>();

            foreach (KeyValuePair<string, object> kvp in inputDict)
            {
                dictionaryResult.Add(kvp.Key, kvp.Value);
            }

            return dictionaryResult;
        }

        public static bool IsPolicyPresent(FeatureType feature, BaselineConfigurationItem item, MIKCore mikCore)
        {
            // True exactly when MIKCore finds an item for the feature in this baseline. The
            // overload below also hands that item back.
            ConfigurationItemInfo objItemInfo = mikCore.GetSpecificConfigurationItemFromBaseline(feature, item);

            if (objItemInfo != null)
                return true;
            else
                return false;
        }

        public static bool IsPolicyPresent(FeatureType feature, BaselineConfigurationItem item, MIKCore mikCore, out ConfigurationItemInfo configurationItemInfo)
        {
            configurationItemInfo = mikCore.GetSpecificConfigurationItemFromBaseline(feature, item);

            if (configurationItemInfo != null)
                return true;
            else
                return false;
        }

        public static string GetBaselinePassword(BaselineConfigurationItem configurationBaseline, FeatureType featureType, MIKCore objMIKCore = null)
        {
            LogService.GetInstance().Info(MethodBase.GetCurrentMethod().Name);

            string configurationPassword = null;

            try
            {
                Dictionary<string, dynamic> resultDictionary = null;

                ConfigurationBaselineProperties configProp;
                configProp.Name = configurationBaseline.Name;
                configProp.UniqueID = configurationBaseline.UniqueID;

                if (objMIKCore == null) objMIKCore = MIKCore.GetInstance(null);

                // The BIOS password policy is always queried, whatever featureType is. featureType
                // only decides whether the plain-text key or the other key is read.
                MIKResult retrievalResult = objMIKCore.RetrievePluginProperties(FeatureType.BIOS_PASSWORD_POLICY, configProp, out resultDictionary, true);

                if (retrievalResult == MIKResult.SUCCESS)
                {
                    LogService.GetInstance().Info(MethodBase.GetCurrentMethod().Name + ": Successfully retrieved baseline password.");

                    // IsSetPassword equal to "True" reads the _SetupPassword pair, and any other
                    // value reads the CurrentPassword pair. Each pair uses its PlainText variant
                    // for the client security, P21 provision and platform recovery features. For
                    // example, IsSetPassword "True" with CLIENT_SECURITY_POLICY reads
                    // _SetupPasswordPlainText.
                    if (resultDictionary.ContainsKey("IsSetPassword"))
                    {
                        BCUData saveSetupPwd = resultDictionary["IsSetPassword"];
                        string saveSetupPwdValue = saveSetupPwd.propertyValue;

                        // Equals here is ordinal and case-sensitive, so a lower-case "true" falls
                        // to the CurrentPassword branch.
                        if (saveSetupPwdValue.Equals(Boolean.TrueString))
                        {
                            if (featureType.Equals(FeatureType.CLIENT_SECURITY_POLICY) || featureType.Equals(FeatureType.P21_PROVISION_POLICY)
                                || featureType.Equals(FeatureType.PLATFORM_RECOVERY_POLICY))
                            {
                                BCUData currentSetupPassword = resultDictionary["_SetupPasswordPlainText"];
                                configurationPassword = currentSetupPassword.propertyValue;
                            }
                            else
                            {
                                BCUData currentSetupPassword = resultDictionary["_SetupPassword"];
                                configurationPassword = currentSetupPassword.propertyValue;
                            }
                        }
                        else
                        {
                            if (featureType.Equals(FeatureType.CLIENT_SECURITY_POLICY) || featureType.Equals(FeatureType.P21_PROVISION_POLICY)
                                || featureType.Equals(FeatureType.PLATFORM_RECOVERY_POLICY))
                            {
                                BCUData currentSetupPassword = resultDictionary["CurrentPasswordPlainText"];
                                configurationPassword = currentSetupPassword.propertyValue;
                            }
                            else
                            {
                                BCUData currentSetupPassword = resultDictionary["CurrentPassword"];
                                configurationPassword = currentSetupPassword.propertyValue;
                            }
                        }
                    }
                    else
                    {
                        // Without IsSetPassword, a password is read only if CurrentPassword
                        // exists. The plain-text branch still reads CurrentPasswordPlainText,
                        // whose presence is not checked, so a missing key throws and lands in the
                        // catch below.
                        if (resultDictionary.ContainsKey("CurrentPassword"))
                        {
                            if (featureType.Equals(FeatureType.CLIENT_SECURITY_POLICY) || featureType.Equals(FeatureType.P21_PROVISION_POLICY)
                                || featureType.Equals(FeatureType.PLATFORM_RECOVERY_POLICY))
                            {
                                BCUData currentSetupPassword = resultDictionary["CurrentPasswordPlainText"];
                                configurationPassword = currentSetupPassword.propertyValue;
                            }
                            else
                            {
                                BCUData currentSetupPassword = resultDictionary["CurrentPassword"];
                                configurationPassword = currentSetupPassword.propertyValue;
                            }
                        }
                    }
                    
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a missing key or a null baseline, is logged and gives an
                // empty string. When retrieval does not succeed or no password key exists, the
                // method returns null instead.
                LogService.GetInstance().Info(String.Format("{0}: Exception encountered {1} ", MethodBase.GetCurrentMethod().Name, Convert.ToString(ex)));
                configurationPassword = "";
            }

            return configurationPassword;
        }

        public static bool IsBaselineDeployed(BaselineConfigurationItem baseline, string collectionName)
        {
            // Collection names are compared with case-sensitive string equality, and the first
            // match returns true.
            foreach (BaselineAssignment assignment in baseline.Assignments)
            {
                if (assignment.CollectionName == collectionName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
