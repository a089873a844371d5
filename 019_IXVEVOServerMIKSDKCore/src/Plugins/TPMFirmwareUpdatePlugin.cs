using System.Collections.Generic;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using IXVEVO.Server.MIK.Common;
using IXVEVO.Server.MIK.Logger;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{

    class TPMFirmwareUpdatePlugin : MIKPlugin
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public TPMFirmwareUpdatePlugin()
        {
            FillProviderInfo();
        }

        /// <summary>
        /// Normal constructor
        /// </summary>
        public TPMFirmwareUpdatePlugin(MIKSCCM mikSCCM, string sBaselineName = "")
            : base(mikSCCM, sBaselineName)
        {
            featureType = FeatureType.TPM_FIRMWARE_UPDATE_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = "MIK TPM Firmware Update Policy"; /* Plugin description */
            sProgressMessageSubString = "TPM Firmware Update Policy";

            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.TPMFirmware-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.TPMFirmware-Remediation.ps1", typeof(MIKPlugin).Namespace);


            FillProviderInfo();
            addOnPluginPropertiesStoreList.Add("FeatureType", 1); /* Bit #1 */
          
            sPasswordAttributeName = "withPassword"; /* For TPM password */

        }

        /// <summary>
        /// Function to initialize provider dictionary
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                providerInfoDictionary.Add("HP_TPMFirmware", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "HP_TPMFirmware", "exec"));
            }
            catch (System.Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// Method to initialize property and CI settings dictionary
        /// </summary>
        /// <param name="pluginPropertiesDictionary">CI parent's pluginPropertiesDictionary</param>
        /// <param name="policyGUID">policyGUID associated with the CI parent</param>
        /// <param name="policyVersion">policyVersion associated with the CI parent</param>
        /// <returns>ReturnType.SUCCESS/ReturnType.FAILURE</returns>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            //initialize PSGenerator
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int iRet = psGenerator.InitializePSGenerator();
                if (iRet > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            //Note: Order of execution is important
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", MIKPlugin.GetPluginName(featureType));
            }

            bool isPluginUnmanaged = IsPluginUnmanaged(pluginPropertiesDictionary);
            Dictionary<string, MIKSiamXml> provdierClassNameToSiamDictionary = new Dictionary<string, MIKSiamXml>();

            //pluginPropertiesDictionary contains configuration settings from the UI for the current plug-in
            foreach (var item in pluginPropertiesDictionary)
            {
                string key = item.Key;
                dynamic value = item.Value;

                //check if the key is present in the ignore list
                if (pluginPropertiesIgnoreList.ContainsKey(key))
                {
                    continue;
                }

                ProviderInfo providerInfo = null;

                //Retrieve the Class name
                foreach (var providerInfoItem in providerInfoDictionary)
                {
                    providerInfo = providerInfoItem.Value;  //Just get the first value
                    if (!provdierClassNameToSiamDictionary.ContainsKey(providerInfo.sProviderClassName))
                    {
                        provdierClassNameToSiamDictionary.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }

                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }

                MIKSiamXml siamXml = null;
                provdierClassNameToSiamDictionary.TryGetValue(providerInfo.sProviderClassName, out siamXml);

                string originalKey = key;   //for Rule generation

                //Skip the 'reboot' property, it is passed along with targetVersion
                if (key.Equals("reboot"))
                {
                    continue;
                }

                //If unmanage is true or first time discovery/remediation script will return/exit
                else if ((key.Equals("FeatureType") || key.Equals("Unmanage")) || isPluginUnmanaged)
                {
                    string discoveryscript = string.Format("Write-Host \"{0}\"", value);
                    string remediationScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                    if ((null == discoveryscript) || null == remediationScript)
                    {
                        return ReturnType.FAILURE;
                    }

                    //Create the CI setting
                    ScriptCISetting scriptSetting = new ScriptCISetting(originalKey, CISettingType.SCRIPT,
                                                                            DataType.String, discoveryscript,
                                                                            remediationScript);

                    //Create the compliance rule
                    CIComplianceRule compRule =
                        new CIComplianceRule(originalKey, ExpressionOperator.IsEquals, value);

                    //Create CIProperty, which is a property of a group.
                    CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptSetting, compRule);

                    //Add it to the dictionary
                    ciPropertiesDictionary.Add(originalKey, ciProperty);

                    continue;
                }
              
                else if (key.Equals("targetVersion"))
                {
                    string strType = "UpdateTPMFirmware";
                    object reboot;
                    if (!pluginPropertiesDictionary.TryGetValue("reboot", out reboot))
                    {
                        log.Error("Unable to receive required parameter from UI");
                        return ReturnType.FAILURE;
                    }

                    //Call siam get using CurrentTPMVersion
                    key = "CurrentTPMVersion";
                    MIKSiamXml getXml = new MIKSiamXml();
                    getXml.CreateSiamGetXml(key);

                    //Create the Get xml for later
                    string getContent = FormatXMLString(getXml.GetXMLString(), false);

                    var execXml = new MIKSiamXml();
                    execXml.CreateSiamExecXml(strType);
                    execXml.CreateSiamExecXmlMethodParameter("targetVersion", value);
                    execXml.CreateSiamExecXmlMethodParameter("reboot", reboot);
                    string remediationSiamContent = FormatXMLString(execXml.GetXMLString(), false);

                    //Generate PS scripts for discovery and remediation
                    string discoveryscript = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, key, value, getContent);
                    string remediationScript = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, getContent, remediationSiamContent, key, value);

                    //Reset the key to the original value for generating rule
                    key = originalKey = "targetVersion";

                    if ((null == discoveryscript) || null == remediationScript)
                    {
                        return ReturnType.FAILURE;
                    }

                    //Create the CI setting
                    ScriptCISetting scriptSetting = new ScriptCISetting(key, CISettingType.SCRIPT,
                                                                            DataType.String, discoveryscript,
                                                                            remediationScript);

                    //Create the compliance rule
                    CIComplianceRule compRule =
                        new CIComplianceRule(key, ExpressionOperator.IsEquals, value);

                    //Create CIProperty, which is a property of a group.
                    CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptSetting, compRule);

                    //Add it to the dictionary
                    ciPropertiesDictionary.Add(key, ciProperty);

                    continue;

                }

                else
                {
                 
                    //Create the Get xml for later
                    MIKSiamXml getXml = new MIKSiamXml();
                    getXml.CreateSiamGetXml(key);
                    string getContent = FormatXMLString(getXml.GetXMLString(), false);

                    //Create the PUT xml for later
                    MIKSiamXml putXml = new MIKSiamXml();
                    putXml.CreateSiamPutXml(key, value);
                    siamXml.CreateSiamPutXml(key, value);
                    string remediationSiamContent = FormatXMLString(putXml.GetXMLString(), false);

                    //Generate PS scripts for discovery and remediation
                    string discoveryscript = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, key, value, getContent);
                    string remediationScript = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, getContent, remediationSiamContent, key, value);

                    if ((null == discoveryscript) || null == remediationScript)
                    {
                        return ReturnType.FAILURE;
                    }

                    //Create the CI setting
                    ScriptCISetting scriptSetting = new ScriptCISetting(key, CISettingType.SCRIPT,
                                                                            DataType.String, discoveryscript,
                                                                            remediationScript);

                    //Create the compliance rule
                    CIComplianceRule compRule =
                        new CIComplianceRule(key, ExpressionOperator.IsEquals, value);

                    //Create CIProperty, which is a property of a group.
                    CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptSetting, compRule);

                    //Add it to the dictionary
                    ciPropertiesDictionary.Add(key, ciProperty);
                    continue;
                }
            }

            GenerateCompleteXMLString(provdierClassNameToSiamDictionary);
            AddUnmanageProperties(pluginPropertiesDictionary, this);

            return ReturnType.SUCCESS;

        }
    }

}
