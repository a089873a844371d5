using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>SdkCore APIs
    ///
    /// A class to access all the APIs defined and implemented by SDKCore library
    /// </summary>
    public partial class MIKCore
    {
        /// <summary>
        /// API to retrieve next policy version from SCCM data store.
        /// </summary>
        /// <param name="policyVersion">output retrieved policy version</param>
        /// <returns><MIKResult/></returns>
        public MIKResult RetrieveNextIAPolicyVersion(out string policyVersion)
        {
            MIKResult result = MIKResult.SUCCESS;
            policyVersion = "0";

            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(mikSCCM);
                result = mikSiteControlFile.RetrievePropertyFromSCCM("IAPolicyVersion", out policyVersion);
                int policyVerInt = 0;
                try
                {
                    policyVerInt = Convert.ToInt32(policyVersion);
                }
                catch (Exception)
                {
                    policyVerInt = 0;
                }
                policyVerInt++;
                policyVersion = policyVerInt.ToString();

                return result;
            }
            catch (Exception ex)
            {
                policyVersion = "1";
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }

        /// <summary>
        /// API to store P21 certificate in SCCM data store.
        /// </summary>
        /// <param name="p21Certificate">P21Certificate - certificate type</param>
        /// <param name="filePath">Path to the P21 certificate file</param>
        /// <param name="password">Secure string password for the certificate</param>
        /// <returns><MIKResult/></returns>
        public MIKResult StoreP21Certificate(P21Certificate p21Certificate, string filePath, System.Security.SecureString password)
        {
            string certificateName = "";
            switch (p21Certificate)
            {
                case P21Certificate.SIGN:
                    certificateName = P21Data.sP21CertificateSKKey;
                    break;
                case P21Certificate.KEY_ENFORCEMENT:
                    certificateName = P21Data.sP21CertificateKEKey;
                    break;
            }

            if (certificateName.Equals(""))
            {
                log.Error("Invalid request to store certificate");
                return MIKResult.FAILED_TO_STORE_CERTIFICATE;
            }

            try
            {
                P21Utils approvedRegistryEntriesHandler = new P21Utils(mikSCCM);

                MIKResult result = approvedRegistryEntriesHandler.StoreP21Certificate(certificateName, filePath, password ?? new System.Security.SecureString());
                if (MIKResult.SUCCESS != result)
                {
                    return result;
                }

                return MIKResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Check for P21 signing key
        /// </summary>
        /// <returns><MIKResult/></returns>
        public MIKResult CheckForP21SigningKey()
        {
            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(mikSCCM);
                byte[] fileContents;
                return mikSiteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateSKKey, out fileContents);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Check for P21 signing key and P21KEKKey
        /// </summary>
        /// <returns><MIKResult/></returns>
        public MIKResult CheckForP21Keys()
        {
            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(mikSCCM);
                byte[] fileContents;
                MIKResult result = mikSiteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateSKKey, out fileContents);
                if (result == MIKResult.FAILED)
                    return result;

                result = mikSiteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateKEKey, out fileContents);
                if (result == MIKResult.FAILED)
                    return result;

                return MIKResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Check For P21KEKKey
        /// </summary>
        /// <returns><MIKResult/></returns>
        public MIKResult CheckForP21KEKKey()
        {
            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(mikSCCM);
                byte[] fileContents;
                return mikSiteControlFile.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateKEKey, out fileContents);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// API to get all configuration Baselines from SCCM
        /// </summary>
        /// <returns>List of BaselineConfigurationItem or null in case of error</returns>
        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {
            List<BaselineConfigurationItem> supersededConfigurationBaselines = null;

            try
            {
                MIKCI mikCI = new(mikSCCM);
                if (null == mikCI)
                {
                    log.Error("Unable to create instance of MIKCI");
                    return supersededConfigurationBaselines;
                }

                mikCI.GetAllConfigurationBaselines(out supersededConfigurationBaselines);
                return supersededConfigurationBaselines;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return supersededConfigurationBaselines;
            }
        }

        /// <summary>
        /// API to get a set of configuration Baselines from SCCM
        /// </summary>
        /// <param name="featureType">Type of the feature to filter</param>
        /// <returns>List of BaselineConfigurationItem or null in case of error</returns>
        public List<BaselineConfigurationItem> GetSpecificConfigurationBaselines(FeatureType featureType, bool enableNotCondition = false)
        {
            List<BaselineConfigurationItem> supersededConfigurationBaselines = null;

            try
            {
                MIKCI mikCI = new(mikSCCM);
                if (null == mikCI)
                {
                    log.Error("Unable to create instance of MIKCI");
                    return supersededConfigurationBaselines;
                }

                mikCI.GetAllConfigurationBaselines(out supersededConfigurationBaselines);
                if (null != supersededConfigurationBaselines)
                {
                    for (int i = supersededConfigurationBaselines.Count - 1; i > -1; i--)
                    {
                        ConfigurationItemInfo configurationItemInfo = GetSpecificConfigurationItemFromBaseline(featureType, supersededConfigurationBaselines[i]);
                        if (false == enableNotCondition)
                        {
                            if (null == configurationItemInfo)
                            {
                                supersededConfigurationBaselines.RemoveAt(i);
                            }
                        }
                        else
                        {
                            if (null != configurationItemInfo)
                            {
                                supersededConfigurationBaselines.RemoveAt(i);
                            }
                        }
                    }
                }

                return supersededConfigurationBaselines;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return supersededConfigurationBaselines;
            }
        }

        /// <summary>
        /// This API returns all the configuration items from the input Baseline.
        /// </summary>
        /// <param name="configurationBaseline">Baseline configuration item</param>
        /// <returns>ConfigurationBaselineInfo object holding the configuration items</returns>
        public ConfigurationBaselineInfo GetAllConfigurationItemsFromBaseline(BaselineConfigurationItem configurationBaseline)
        {
            try
            {
                return GetAllConfigurationItemsFromBaselineInternalCall(configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// This API returns all the configuration items from the input Baseline.
        /// </summary>
        /// <param name="configurationBaselineProperties">Baseline configuration properties object</param>
        /// <returns>ConfigurationBaselineInfo object holding the configuration items</returns>
        public ConfigurationBaselineInfo GetAllConfigurationItemsFromBaseline(ConfigurationBaselineProperties configurationBaselineProperties)
        {
            try
            {
                return GetAllConfigurationItemsFromBaselineInternalCall(configurationBaselineProperties);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// This is internal API. It helps to call API GetAllConfigurationItemsFromBaseline based on correct type
        /// </summary>
        /// <param name="configurationBaseline">Original baseline configuration object whose items are to be retrieved</param>
        /// <returns>The baseline configuration object populated with a list of configuration items</returns>
        private ConfigurationBaselineInfo GetAllConfigurationItemsFromBaselineInternalCall(dynamic configurationBaseline)
        {
            string baselineName = "";
            if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                baselineName = ((BaselineConfigurationItem)configurationBaseline).Name;
                log.Info(String.Format("Configuration Baseline Name = {0}", ((BaselineConfigurationItem)configurationBaseline).Name));
            }
            else if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                baselineName = ((ConfigurationBaselineProperties)configurationBaseline).Name;
                log.Info(String.Format("Configuration Baseline Name = {0}", ((ConfigurationBaselineProperties)configurationBaseline).Name));
                configurationBaseline = this.GetConfigurationBaseline(configurationBaseline);
                if (null == configurationBaseline)
                {
                    log.Error("Unable to retrieve configuration baseline");
                    return null;
                }
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return null;
            }

            ConfigurationBaselineInfo configurationBaselineInfo = null;
            MIKCI mikCI = new(mikSCCM);
            if (null == mikCI)
            {
                log.Error("Unable to create instance of MIKCI");
                return null;
            }

            mikCI.GetAllConfigurationItemsFromBaseline(configurationBaseline, out configurationBaselineInfo);
            return configurationBaselineInfo;
        }

        /// <summary>
        /// This API returns configuration item which matches the featureType from the input Baseline.
        /// </summary>
        /// <param name="featureType">Type of the feature to filter</param>
        /// <param name="configurationBaseline">Baseline configuration item</param>
        /// <returns>ConfigurationItemInfo object or null</returns>
        public ConfigurationItemInfo GetSpecificConfigurationItemFromBaseline(FeatureType featureType, BaselineConfigurationItem configurationBaseline)
        {
            try
            {
                return GetSpecificConfigurationItemFromBaselineInternalCall(featureType, configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// This API returns configuration item which matches the featureType from the input Baseline.
        /// </summary>
        /// <param name="featureType">Type of the feature to filter</param>
        /// <param name="configurationBaselineProperties">Baseline configuration properties object</param>
        /// <returns>ConfigurationItemInfo object or null</returns>
        public ConfigurationItemInfo GetSpecificConfigurationItemFromBaseline(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties)
        {
            try
            {
                return GetSpecificConfigurationItemFromBaselineInternalCall(featureType, configurationBaselineProperties);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }
    }
}
