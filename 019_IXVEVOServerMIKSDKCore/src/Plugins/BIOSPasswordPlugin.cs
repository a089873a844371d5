using IXVEVO.Manageability.BiosAlias;
using IXVEVO.Server.MIK.Common;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    class BIOSPasswordPlugin : MIKPlugin
    {
        private MIKSCCM miksccm;
        
        Dictionary<string, string> nonBCUDict = new Dictionary<string, string>
        {
            {"DoEnableBEAM", "Disable" },
            {"ExportType", "0" },
            {"KeyName", "" },
            {"ExportPath", "" }
        };

        #region Constructors

        /// <summary>
        /// Use this constructor to be able to generate products with all WMI class plugins
        /// </summary>
        public BIOSPasswordPlugin()
        {
            FillProviderInfo();
        }

        /// <summary>
        /// Construct MIKPlugin with given base name for package. For BIOS Password Policy
        /// </summary>
        /// <param name="mikSCCM"></param>
        /// <param name="sBaselineName"></param>
        public BIOSPasswordPlugin(MIKSCCM mikSCCM, string sBaselineName = "") : base(mikSCCM, sBaselineName)
        {
            miksccm = mikSCCM;
            featureType = FeatureType.BIOS_PASSWORD_POLICY;
            SetPluginName(featureType, sBaselineName);
            sPluginDescription = @"MIK BIOS Password Policy";
            sProgressMessageSubString = "BIOS Password Policy";
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.BIOSPassword-Discovery.ps1", typeof(MIKPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.BIOSPassword-Remediation.ps1", typeof(MIKPlugin).Namespace);

            // Setup provider info
            FillProviderInfo();

            // Start Fill Add-On Properties
            sPasswordAttributeName = "withPassword"; // This is the password property the plugin is listening for
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
            addOnPluginPropertiesStoreList.Add("PolicyGUID", 1);
            addOnPluginPropertiesStoreList.Add("PolicyVersion", 1);
            addOnPluginPropertiesStoreList.Add("EnforcementKeyValueString", 1);
            addOnPluginPropertiesStoreList.Add("AccessModeKeyValueString", 1);
            // End Fill Add-on Properties
        }

        #endregion

        #region Class Methods
        /// <summary>
        /// Fills the providers for BIOS password policy and its properties.
        /// </summary>
        public override void FillProviderInfo()
        {
            try
            {
                // Initialize SIAM provider
                providerInfoDictionary.Add("HP_BIOSConfig", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "HP_BIOSConfig", "put"));
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
            }
        }

        /// <summary>
        /// Generates the CI setting dictionary from the dictionary that was passed into the plugin
        /// based on the properties described in the XML configuration file.
        /// </summary>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <returns></returns>
        public override ReturnType InitializeCISettingsDictionary(Dictionary<string, dynamic> pluginPropertiesDictionary, String policyGUID = "", String policyVersion = "")
        {
            #region Variable Declartion & Checks

            // Initialize PS Generator before working on Code Gen
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int iRet = psGenerator.InitializePSGenerator();
                if (iRet > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.ERROR;
                }
            }

            // Add Feature Type
            if (!pluginPropertiesDictionary.ContainsKey("FeatureType"))
            {
                pluginPropertiesDictionary.Add("FeatureType", GetPluginName(this.featureType));
            }

            // Check for unmanaged policy
            bool Unmanage = IsPluginUnmanaged(pluginPropertiesDictionary);

            // Check if this is a new policy or an updated policy. New policies shouldn't have a GUID, updating policies should
            if (policyGUID == "")
            {
                policyGUID = Guid.NewGuid().ToString();
            }
            if (policyVersion == "")
            {
                policyVersion = "1";
            }
            else
            {
                Int32 iVersion = Int32.Parse(policyVersion);
                iVersion++;
                policyVersion = iVersion.ToString();
            }

            // Add Policy GUID and Policy Version
            if (!pluginPropertiesDictionary.ContainsKey("PolicyGUID"))
            {
                pluginPropertiesDictionary.Add("PolicyGUID", policyGUID);
            }
            if (!pluginPropertiesDictionary.ContainsKey("PolicyVersion"))
            {
                pluginPropertiesDictionary.Add("PolicyVersion", policyVersion);
            }
            else
            {
                pluginPropertiesDictionary["PolicyVersion"] = policyVersion;
            }


            // Get the password attribute by searching for the withPassword otherwise look for CurrentPassword 
            string sOldPassword = "";
            if (pluginPropertiesDictionary.ContainsKey(sPasswordAttributeName))
            {
                sOldPassword = pluginPropertiesDictionary[sPasswordAttributeName];
            }
            // Fallback is to search for CurrentPassword
            else if (pluginPropertiesDictionary.ContainsKey("CurrentPassword"))
            {
                BCUData bcudata = pluginPropertiesDictionary["CurrentPassword"];
                sOldPassword = bcudata.propertyValue;
            }
            // Unable to find the BIOS PAssword, return with error
            else
            {
                log.Error("BIOS Password missing from plugin dictionary");
                return ReturnType.ERROR;
            }
            #endregion

            // String to capture the Enforcement & Access Mode of each policy
            string sEnforcementString = "";
            string sAccessModeString = "";

            // Loop through and capture the Enforcement & Access Mode of each property
            foreach (KeyValuePair<string, dynamic> kvp in pluginPropertiesDictionary)
            {
                #region Initialize
                // Local loop variables
                string pName = kvp.Key;
                dynamic pValue = kvp.Value;
                String xmlEnforced = true.ToString();
                PropertyAccessMode propertyAccessMode = PropertyAccessMode.RD_WR;
                Type pValueType = pValue.GetType();

                if (pValueType.Name.Equals("BCUData"))
                {
                    // Save the attributes from BCU
                    xmlEnforced = pValue.propertyEnforcement.ToString();
                    propertyAccessMode = pValue.propertyAccessMode;

                    //if Enforcement String is empty. This means this is the first Property we are processing for the rule, so no comma
                    if (sEnforcementString.Equals(""))
                    {
                        sEnforcementString = string.Format("{0}={1}", pName, xmlEnforced);
                    }
                    //Append to the String with a comma
                    else
                    {
                        sEnforcementString = sEnforcementString + "," + string.Format("{0}={1}", pName, xmlEnforced);
                    }

                    //if Access Mode String is empty. This means this is the first Property we are processing for the rule, so no comma
                    if (sAccessModeString.Equals(""))
                    {
                        sAccessModeString = string.Format("{0}={1}", pName, propertyAccessMode);
                    }
                    //Append to the String with a comma
                    else
                    {
                        sAccessModeString = sAccessModeString + "," + string.Format("{0}={1}", pName, propertyAccessMode);
                    }
                }
                #endregion
            }

            #region Add Dictionaries to pluginPropertiesDictionary
            if (pluginPropertiesDictionary.ContainsKey("EnforcementKeyValueString"))
            {
                pluginPropertiesDictionary["EnforcementKeyValueString"] = sEnforcementString;
            }
            else
            {
                pluginPropertiesDictionary.Add("EnforcementKeyValueString", sEnforcementString);
            }

            if (pluginPropertiesDictionary.ContainsKey("AccessModeKeyValueString"))
            {
                pluginPropertiesDictionary["AccessModeKeyValueString"] = sAccessModeString;
            }
            else
            {
                pluginPropertiesDictionary.Add("AccessModeKeyValueString", sAccessModeString);
            }
            #endregion

            Dictionary<string, MIKSiamXml> classnameMikSiamDictionary = new Dictionary<string, MIKSiamXml>();

            // Loop through and Generate the CI Settings
            foreach (KeyValuePair<string, dynamic> kvp in pluginPropertiesDictionary)
            {
                #region Initialize
                // Local loop variables
                string pName = kvp.Key;
                dynamic pValue = kvp.Value;
                dynamic objAutoAppReady;
                String xmlEnforced = true.ToString();
                PropertyAccessMode propertyAccessMode = PropertyAccessMode.RD_WR;
                Type pValueType = pValue.GetType();

                if (pValueType.Name.Equals("BCUData"))
                {
                    // Save the attributes from BCU
                    xmlEnforced = pValue.propertyEnforcement.ToString();
                    propertyAccessMode = pValue.propertyAccessMode;
                    objAutoAppReady = pValue.propertyValue;
                }
                else if (pValueType.Name.Equals("String"))
                {
                    objAutoAppReady = pValue;
                }
                else
                {
                    continue; // not converting to correct type
                }
                #endregion

                if (pluginPropertiesIgnoreList.ContainsKey(pName))
                {
                    continue;
                }

                #region Create SIAM XML Object
                // First, generate our siam object for the setting
                ProviderInfo providerInfo = null;
                foreach (KeyValuePair<string, ProviderInfo> kvp2 in providerInfoDictionary)
                {
                    // get the only entry in the dictionary
                    providerInfo = kvp2.Value;
                    if (!classnameMikSiamDictionary.ContainsKey(providerInfo.sProviderClassName))
                    {
                        classnameMikSiamDictionary.Add(providerInfo.sProviderClassName, new MIKSiamXml());
                    }
                    break;
                }
                if (providerInfo == null)
                {
                    log.Error("Unable to retrieve the provider information");
                    return ReturnType.ERROR;
                }

                // Check to see if there's already an entry in the dictionary with the current provider (i.e. we're looping
                // through multiple properties)
                classnameMikSiamDictionary.TryGetValue(providerInfo.sProviderClassName, out MIKSiamXml mikSiamXmlClass);

                // Generate SIAM calls for reading this value from the BIOS                
                MIKSiamXml mikSiamXml = new MIKSiamXml();
                mikSiamXml.CreateSiamGetXml(pName);
                // This is the SIAM Object for the CI Setting. 
                string discoverySiamXMLString = FormatXMLString(mikSiamXml.GetXMLString(), false);
                #endregion

                #region Create SIAM XML Commands
                string remediationSiamXMLString;
                string rollbackSiamXMLString = string.Empty;
                string siamCommandType = "binary";
                string siamValueID = "";
                string remediationScript = null;
                string detectionScript = null;
                // if this is an unmanaged policy, we just format our assignment string value
                if (pluginPropertiesDictionary.ContainsKey(pName) && addOnPluginPropertiesStoreList.ContainsKey(pName) || nonBCUDict.ContainsKey(pName) || pName.Equals("Unmanage") || (Unmanage == true))
                {
                    remediationScript = string.Format("Write-Host \"{0}\"", objAutoAppReady);
                    detectionScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";

                }
                else if (propertyAccessMode == PropertyAccessMode.STORE_ONLY)
                {
                    if (objAutoAppReady.Equals(""))
                    {
                        remediationScript = String.Format("Write-Host \"Non-Compliant\"");
                    }
                    else
                    {
                        remediationScript = String.Format("Write-Host \" \"");
                    }
                    detectionScript = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                else if (propertyAccessMode == PropertyAccessMode.RD_ONLY)
                {
                    remediationScript = psGenerator.GeneratePSDiscoveryContent(featureType, this.sPluginName, providerInfo, pName, objAutoAppReady, discoverySiamXMLString, xmlEnforced, propertyAccessMode.ToString(), policyGUID, policyVersion);
                    detectionScript = "Write-Output \"1\"\r\n[System.Environment]::Exit(1)";
                }
                else if (propertyAccessMode == PropertyAccessMode.WR_ONLY)
                {
                    // Write only just writes the new password no need to check on remediation

                    remediationScript = "Write-Output \"Non-Compliant\"";

                    // Generate our SIAM Put def with rollback check for BIOS password
                    MIKSiamXml mikSiamPutXml = new MIKSiamXml();
                    MIKSiamXml mikSiamRollbackXml = new MIKSiamXml();
                    mikSiamPutXml.CreateSiamPutXmlWithPassword(pName, objAutoAppReady, sOldPassword);
                    mikSiamXmlClass.CreateSiamPutXmlWithPassword(pName, objAutoAppReady, sOldPassword);
                    // This is the Remediation Script, includes the old value
                    remediationSiamXMLString = mikSiamPutXml.GetXMLString();

                    Dictionary<string, List<authStringProperties>> propertiesMap = new Dictionary<string, List<authStringProperties>>();
                    // Take password string and convert back to utf16                        
                    string base64EncodedPassword = pluginPropertiesDictionary["_SetupPasswordPlainText"].propertyValue;
                    byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedPassword);
                    string pValueUtf16 = Encoding.Unicode.GetString(base64EncodedBytes);

                    // Generate Auth key for the BIOS Password - Uses the desired pValue
                    propertiesMap = AuthKeyGeneration(propertiesMap, pName, pValueUtf16, siamValueID);

                    // Generate SIAM XML CREATE SIAM_PUT_PROPERTY_BINARY_ROLLBACK_COMMAND
                    // keyValue is the BIOS Password
                    mikSiamRollbackXml.CreateSiamPutXMLWithRollBack(propertiesMap, pName, pValueUtf16, siamCommandType);
                    rollbackSiamXMLString = FormatXMLString(mikSiamRollbackXml.GetXMLString(), false);

                    detectionScript = psGenerator.GenerateBEAMPSRemediationContent(featureType, this.sPluginName, providerInfo, discoverySiamXMLString, remediationSiamXMLString, rollbackSiamXMLString, pName, objAutoAppReady, xmlEnforced, propertyAccessMode.ToString(), policyGUID, policyVersion);
                }
                else // READ WRITE
                {
                    // Generate our SIAM Put def with rollback check for BIOS password
                    MIKSiamXml mikSiamPutXml = new MIKSiamXml();
                    MIKSiamXml mikSiamRollbackXml = new MIKSiamXml();
                    mikSiamPutXml.CreateSiamPutXmlWithPassword(pName, objAutoAppReady, sOldPassword);
                    mikSiamXmlClass.CreateSiamPutXmlWithPassword(pName, objAutoAppReady, sOldPassword);
                    // This is the Remediation Script, includes the old value
                    remediationSiamXMLString = mikSiamPutXml.GetXMLString();

                    Dictionary<string, List<authStringProperties>> propertiesMap = new Dictionary<string, List<authStringProperties>>();
                    // Take password string and convert back to utf16                        
                    string base64EncodedPassword = pluginPropertiesDictionary["_SetupPasswordPlainText"].propertyValue;
                    byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedPassword);
                    string pValueUtf16 = Encoding.Unicode.GetString(base64EncodedBytes);

                    // Generate Auth key for the BIOS Password - Uses the desired pValue
                    propertiesMap = AuthKeyGeneration(propertiesMap, pName, pValueUtf16, siamValueID);

                    // Generate SIAM XML CREATE SIAM_PUT_PROPERTY_BINARY_ROLLBACK_COMMAND
                    // keyValue is the BIOS Password
                    mikSiamRollbackXml.CreateSiamPutXMLWithRollBack(propertiesMap, pName, pValueUtf16, siamCommandType);
                    rollbackSiamXMLString = FormatXMLString(mikSiamRollbackXml.GetXMLString(), false);

                    remediationScript = psGenerator.GeneratePSDiscoveryContent(featureType, this.sPluginName, providerInfo, pName, objAutoAppReady, discoverySiamXMLString, xmlEnforced, propertyAccessMode.ToString(), policyGUID, policyVersion);
                    detectionScript = psGenerator.GenerateBEAMPSRemediationContent(featureType, this.sPluginName, providerInfo, discoverySiamXMLString, remediationSiamXMLString, rollbackSiamXMLString, pName, objAutoAppReady, xmlEnforced, propertyAccessMode.ToString(), policyGUID, policyVersion);
                }

                if (remediationScript == null || detectionScript == null)
                {
                    return ReturnType.ERROR;
                }
                #endregion
                #region Add to CI Property Dictionaries
                // Create a CI setting for this property
                ScriptCISetting pvCISetting = new ScriptCISetting(pName, CISettingType.SCRIPT, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, remediationScript, detectionScript);
                // Generate the "ISEQUALS" operator for this setting
                CIComplianceRule compliance_Rule = new CIComplianceRule(pName, ExpressionOperator.IsEquals, objAutoAppReady);
                // Create a container object to hold the setting and the settings operator type (i.e. IsEquals, IsGreater, etc)
                CIProperty<ScriptCISetting> pvPropertyNode = new CIProperty<ScriptCISetting>(pvCISetting, compliance_Rule);
                // Finally, add to the CI list for this base/package
                ciPropertiesDictionary.Add(pName, pvPropertyNode);
                #endregion
            }

            // Generate the compliance DCM file for each provider class being configured in this base/package
            GenerateCompleteXMLString(classnameMikSiamDictionary);
            AddUnmanageProperties(pluginPropertiesDictionary, this);
            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Generates Auth Strings for for Props - Moving this to seperate method for formatting and readability
        /// </summary>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <returns></returns>    
        public Dictionary<string, List<authStringProperties>> AuthKeyGeneration(Dictionary<string, List<authStringProperties>> propertyAuthString, string properyName, string propertyValue, string authString)
        {            
            if(MIKCore.GetInstance(null).CheckForP21Keys() == MIKResult.SUCCESS)
            {
                BEAMKeyManager manager = BEAMKeyManager.Instance(miksccm);
                List<authStringProperties> listAuth = new List<authStringProperties>();
                authStringProperties pvAuthItem = new authStringProperties();
                pvAuthItem.actualBIOSName = "Setup Password";
                pvAuthItem.actualBIOSValue = "<utf-16/>" + propertyValue; // Setting is data type still is UTF-16                        
                Dictionary<BCUSetting, string> dsetting = new Dictionary<BCUSetting, string>();
                BCUSetting cobj = new BCUSetting(pvAuthItem.actualBIOSName, pvAuthItem.actualBIOSValue);
                dsetting.Add(cobj, authString);
                manager.GenerateBEAMSignature(dsetting);
                pvAuthItem.authString = dsetting[cobj];
                pvAuthItem.actualBIOSValue = propertyValue;
                listAuth.Add(pvAuthItem);
                propertyAuthString.Add(properyName, listAuth);
            }
            return propertyAuthString;
        }

        /// <summary>
        /// Packages the entire collection of properties in the pluginPropertiesDictionary
        /// into relevant values to set in the custom security 
        /// object.
        /// </summary>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <returns></returns>
        public override ReturnType PackagePluginProperties(Dictionary<string, dynamic> pluginPropertiesDictionary, Boolean removeNonPluginProperties = true)
        {
            // ------------------------------------------------------------------------------------
            // BEGIN ENFORCEMENT & ACCESS MODE STRING PARSING
            // ------------------------------------------------------------------------------------

            // First, get all of the metadata (enforcement and access mode) for all the configurable properties
            // please note the final key is NOT added to the dictionary as the key because the 'key' for non-multi-valued
            // settings is the BIOS property name.
            if (!pluginPropertiesDictionary.TryGetValue("EnforcementKeyValueString", out dynamic pluginEnforcementKeyValueString))
            {
                log.Error("Unable to retrieve EnforcementKeyValueString parameter");
                pluginEnforcementKeyValueString = "";
            }

            if (!pluginPropertiesDictionary.TryGetValue("AccessModeKeyValueString", out dynamic pluginAccessModeKeyValueString))
            {
                log.Error("Unable to retrieve AccessModeKeyValueString parameter");
                pluginAccessModeKeyValueString = "";
            }

            if (!pluginPropertiesDictionary.TryGetValue("BiosAuthenticationValueString", out dynamic pluginBiosAuthenicationValueString))
            {
                log.Error("Unable to retrieve biosAuthencationKeyValueString parameter");
                pluginBiosAuthenicationValueString = "";
            }

            // Build Dictionary For Enforcement
            Dictionary<string, bool> Enforcement_Dict = new Dictionary<string, bool>();
            if (!pluginEnforcementKeyValueString.Equals(""))
            {
                string[] enforcementArray = pluginEnforcementKeyValueString.Split(new char[] { ',' });
                foreach (string data in enforcementArray)
                {
                    string[] dataArray = data.Split('=');
                    Enforcement_Dict.Add(dataArray[0], Convert.ToBoolean(dataArray[1]));
                }
            }

            // Build Dictionary for Access Mode
            Dictionary<string, PropertyAccessMode> AccessMode_Dict = new Dictionary<string, PropertyAccessMode>();
            if (!pluginAccessModeKeyValueString.Equals(""))
            {
                string[] AccessModeArray = pluginAccessModeKeyValueString.Split(new char[] { ',' });
                foreach (string data in AccessModeArray)
                {
                    string[] dataArray = data.Split('=');
                    bool status = Enum.TryParse(dataArray[1], out PropertyAccessMode Value);
                    if (status)
                    {
                        AccessMode_Dict.Add(dataArray[0], Value);
                    }
                    else
                    {
                        AccessMode_Dict.Add(dataArray[0], PropertyAccessMode.RD_WR);
                    }
                }
            }

            // Build Dictionary for authenication
            Dictionary<string, bool> authencation_Dict = new Dictionary<string, bool>();
            if (!pluginBiosAuthenicationValueString.Equals(""))
            {
                string[] authenicationArray = pluginBiosAuthenicationValueString.Split(new char[] { ',' });
                foreach (string data in authenicationArray)
                {
                    string[] dataArray = data.Split('=');
                    authencation_Dict.Add(dataArray[0], Convert.ToBoolean(dataArray[1]));
                }
            }
            // ------------------------------------------------------------------------------------
            // END ENFORCEMENT & ACCESS MODE STRING PARSING
            // ------------------------------------------------------------------------------------

            // Loop through the original plugin properties dictionary and replace the value with a new object that
            // holds both the original value and the configuration metadata (enforcement and access mode) -- all
            // packaged in one BCUData object
            List<string> keyList = new List<string>(pluginPropertiesDictionary.Keys);
            foreach (string key in keyList)
            {
                if (addOnPluginPropertiesStoreList.ContainsKey(key))
                {
                    if (removeNonPluginProperties)
                    {
                        pluginPropertiesDictionary.Remove(key);
                    }
                    continue;
                }
                if (nonBCUDict.ContainsKey(key))
                {
                    continue;
                }

                // Gather temporary metadata for this particular property (key)
                if (!Enforcement_Dict.TryGetValue(key, out bool enforcement))
                {
                    log.Error("Unable to retrieve enforcement parameter from enforcement dictionary");
                    enforcement = true;
                }

                if (!AccessMode_Dict.TryGetValue(key, out PropertyAccessMode accessmode))
                {
                    log.Error("Unable to retrieve Access Mode parameter from Access Mode dictionary");
                    accessmode = PropertyAccessMode.RD_WR;
                }

                if (!authencation_Dict.TryGetValue(key, out bool authencation))
                {
                    log.Error("Unable to retrieve enforcement parameter from enforcement dictionary");
                    authencation = false;
                }
                // Create the new BCUData instance
                BCUData attribute = new BCUData(enforcement, accessmode, authencation, pluginPropertiesDictionary[key]);
                // And then replace the value stored in the dictionary with the new BCUData instance
                pluginPropertiesDictionary[key] = attribute;
            }

            RemoveUnmanageProperties(pluginPropertiesDictionary);
            return ReturnType.SUCCESS;
        }
        #endregion
    }
}
