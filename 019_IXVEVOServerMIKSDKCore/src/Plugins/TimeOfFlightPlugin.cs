using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using System;
using System.Collections.Generic;
using System.Diagnostics;

using IXVEVO.Server.MIK.Common;


namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    public class TimeOfFlightPlugin : MIKPlugin
    {
        /// <summary>
        /// Constructor without any parameters.
        /// </summary>
        public TimeOfFlightPlugin() : base()
        {
            FillProviderInfo();
        }

        public TimeOfFlightPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            //Initialize time Of Flight Feature details
            this.featureType = FeatureType.TIME_OF_FLIGHT_POLICY;

            // Set pluginName
            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "MIK Time Of Flight Policy";

            // Substring used for write-progress in the generated PS scripts
            sProgressMessageSubString = "Time Of Flight Policy";

            // Set Discovery and Remediation Script template resource name
            sTemplateResourceNameDiscoveryScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates.TimeOfFlight-Discovery.ps1";
            sTemplateResourceNameRemediationScript = typeof(MIKPlugin).Namespace + ".Scripts.Templates.TimeOfFlight-Remediation.ps1";

            // Prepare the provider information and the password attribute name
            FillProviderInfo();
            sPasswordAttributeName = "withPassword";


            // Prepare a list of WMI class properties which decide 
            // whether a property change warrants special parameter handling
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }


        /// <summary>
        /// HP_TofPolicy
        /// </summary>
        public override sealed void FillProviderInfo()
        {
            try
            {
                providerInfoDictionary.Add("HP_TofPolicy", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "HP_TofPolicy", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            bool bIsUnmanage;
            string strEnterOrExitManagedMode;
            Dictionary<string, MIKSiamXml> providerClassNameXMLDict;


            if (psGenerator == null)
            {
                // Create a new psGenerator
                psGenerator = new PSGenerator(this);

                // Now initialize this instance of psGenerator        
                int iRet = psGenerator.InitializePSGenerator();
                if (iRet > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // Feature Type is mandatory
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(featureType));
            }

            // Prepare Siam commands to enter/exit managed mode (@exit-managed-mode/@enter-managed-mode)
            bIsUnmanage = IsPluginUnmanaged(pluginPropertiesDictionary);
            if (bIsUnmanage)
            {
                strEnterOrExitManagedMode = "@exit-managed-mode";
            }
            else
            {
                if (!pluginPropertiesDictionary.ContainsKey("IsManaged"))
                {
                    pluginPropertiesDictionary.Add("IsManaged", isfoundTrue);

                }
                else
                {
                    pluginPropertiesDictionary["IsManaged"] = isfoundTrue;
                }
                strEnterOrExitManagedMode = "@enter-managed-mode";
            }


            providerClassNameXMLDict = new Dictionary<string, MIKSiamXml>();


            // Iterate through the Siam attributes dictionary and generate the PowerShell script for each attribute
            foreach (KeyValuePair<string, object> kvPair in pluginPropertiesDictionary)
            {

                string key = kvPair.Key;
                dynamic value = kvPair.Value;


                // if this plugin property is to be ignored, continue to the next plugin property
                if (pluginPropertiesIgnoreList.ContainsKey(key) != false)
                {
                    continue;
                }

                ProviderInfo providerInfo = null;
                string discoveryScript;
                string remediationScript;

                foreach (KeyValuePair<string, ProviderInfo> kvPair2 in providerInfoDictionary)
                {
                    providerInfo = kvPair2.Value;

                    // Only the first entry of the providerInfoDictionary is used, so add one entry
                    // into the providerClassNameXMLDict and break out of the loop
                    if (!providerClassNameXMLDict.ContainsKey(providerInfo.sProviderClassName))
                    {
                        providerClassNameXMLDict.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;

                }

                // Unable to retrieve the provider information from the dictionary, something is really wrong
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.FAILURE;
                }

                MIKSiamXml MIKSiamXMLRef;
                providerClassNameXMLDict.TryGetValue(providerInfo.sProviderClassName, out MIKSiamXMLRef);

                MIKSiamXml MIKSiamGetXml = new MIKSiamXml();
                MIKSiamGetXml.CreateSiamGetXml(key);

                MIKSiamXml MIKSiamExecXml = new MIKSiamXml();
                MIKSiamExecXml.CreateSiamExecXml(strEnterOrExitManagedMode);

                // Get xml string from the Getxml object
                string sGetXML = FormatXMLString(MIKSiamGetXml.GetXMLString(), false);

                if (key.Equals("FeatureType")
                    || key.Equals("Unmanage"))
                {
                    discoveryScript = String.Format("Write-Host \"{0}\"", value);
                    remediationScript = "Write-Output \"0\"" + "\r\n" + "[System.Environment]::Exit(0)";
                }
                else
                {


                    MIKSiamXml MIKSiamPutXml = new MIKSiamXml();
                    MIKSiamPutXml.CreateSiamPutXml(key, value);
                            
                    if (bIsUnmanage)
                    {
                        MIKSiamXMLRef.CreateSiamPutXml(key, value);
                    }

                    if (bIsUnmanage == true)
                    {
                        discoveryScript = String.Format("Write-Host \"{0}\"", value);
                        remediationScript = "Write-Output \"0\"" + "\r\n" + "[System.Environment]::Exit(0)";
                    }
                    else
                    {

                        string sPutXml;
                        if (key == "IsManaged")
                        {
                            // special handle for IsManaged, we need to Exec the @put
                            MIKSiamExecXml.CreateSiamExecXmlMethodParameter("@put", FormatXMLString(MIKSiamPutXml.GetXMLString(), false));
                            sPutXml = FormatXMLString(MIKSiamExecXml.GetXMLString(), false);
                            providerInfo.sProviderMethodName = "exec";
                        }
                        else
                        {
                            sPutXml = FormatXMLString(MIKSiamPutXml.GetXMLString(), false);
                            providerInfo.sProviderMethodName = "put";
                        }

                        string eventloggingTempletString = Resource.GetEmbeddedResourceStreamData("IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1");

                        Debug.Assert(!String.IsNullOrEmpty(eventloggingTempletString),"Unable to retrieve embedded resource discovery script IXVEVO.Server.MIK.SDKCore.Scripts.Templates.EventLogging.ps1"); 


                        // Generate the powershell script for this key (can be multiline)
                        discoveryScript = eventloggingTempletString + psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, key, value, sGetXML);

                        // Generate the powershell script for this key (can be multiline)
                        remediationScript = eventloggingTempletString + psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, sGetXML, sPutXml, key, value);

                    }
                }


                if (discoveryScript == null || remediationScript == null)
                {
                    return ReturnType.FAILURE;
                }

                ScriptCISetting ciScriptRef = new ScriptCISetting(key, CISettingType.SCRIPT, DataType.String, discoveryScript, remediationScript);
                CIComplianceRule ciComplainceRuleRef = new CIComplianceRule(typeof(CIComplianceRule), key, ExpressionOperator.IsEquals, value);
                CIProperty<ScriptCISetting> ciPropertyRef = new CIProperty<ScriptCISetting>(ciScriptRef, ciComplainceRuleRef);


                ciPropertiesDictionary.Add(key, ciPropertyRef);
            }

            if (bIsUnmanage)
            {
                GenerateCompleteXMLString(providerClassNameXMLDict);
                AddUnmanageProperties(pluginPropertiesDictionary, this);
            }

            return ReturnType.SUCCESS;
        }
    }
}
