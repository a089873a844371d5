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
        BaselineConfigurationItem bl;
        MIKCore mikCore;
        
        public CSMInformationManager(Dictionary<FeatureType, Dictionary<string, dynamic>> defaultDictionaryMap)
            : base(defaultDictionaryMap)
        {
        }

        public override void SetDictionary(Dictionary<string, object> pluginDictionary, FeatureType featureType)
        {
            base.SetDictionary(pluginDictionary, featureType);

        }


        public override PolicySaveHandler SavePolicy
        {
            get { return new PolicySaveHandler(SavePolicyHandler); }
        }

        public bool SavePolicyHandler(MIKCore mikCore, dynamic configurationBaseline, Dictionary<FeatureType, Dictionary<string, dynamic>> dictionaryMap, out List<string> failedPolicies, bool editFlag)
        {
            failedPolicies = new List<string>();

            bl = (BaselineConfigurationItem)configurationBaseline;

            this.mikCore = mikCore;
           
            LogService.GetInstance().Info("Saving {0} Feature  =", MIKPlugin.GetPluginName(FeatureType.UEFISettings));

            if (editFlag)
            {
                if (mikCore.ModifyPolicy(FeatureType.UEFISettings, configurationBaseline, dictionaryMap[FeatureType.UEFISettings]) != MIKResult.Success)
                {
                    failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.UEFISettings));
                }
            }
            else if (mikCore.CreatePolicy(FeatureType.UEFISettings, configurationBaseline, dictionaryMap[FeatureType.UEFISettings]) != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.UEFISettings));
            }

            //For Manage Secure Boot 
            if (BaselineHelper.IsPolicyPresent(typeof(BaselineHelper), FeatureType.UEFISettingsSB, (object)configurationBaseline, mikCore))
            {
                if (mikCore.ModifyPolicy(FeatureType.UEFISettingsSB, configurationBaseline, dictionaryMap[FeatureType.UEFISettingsSB]) != MIKResult.Success)
                {
                    failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.UEFISettingsSB));
                }
            }
            else if (mikCore.CreatePolicy(FeatureType.UEFISettingsSB, configurationBaseline, dictionaryMap[FeatureType.UEFISettingsSB]) != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.UEFISettingsSB));
            }

            ConfigurationItemInfo lineRef;

            if (BaselineHelper.IsPolicyPresent(typeof(BaselineHelper), FeatureType.CommonPlatformInterface, (object)configurationBaseline, mikCore, out lineRef))
            {
                mikCore.RemoveConfigurationItem(configurationBaseline, lineRef);
            }
            MIKResult bitlockerResult;
            if (editFlag)
            {
                bitlockerResult = mikCore.ModifyPolicy(FeatureType.BitlockerTools, configurationBaseline, dictionaryMap[FeatureType.BitlockerTools]);
                if (bitlockerResult == MIKResult.NotProcessed) // For TPM UnOwned get NotProcessed error.
                {
                    bitlockerResult = mikCore.CreatePolicy(FeatureType.BitlockerTools, configurationBaseline, dictionaryMap[FeatureType.BitlockerTools]);
                }
            }
            else
            {
                bitlockerResult = mikCore.CreatePolicy(FeatureType.BitlockerTools, configurationBaseline, dictionaryMap[FeatureType.BitlockerTools]);
                if (bitlockerResult == MIKResult.ParentNotProcessed)// For TPM UnOwned get NotProcessed error.
                {
                    bitlockerResult = mikCore.ModifyPolicy(FeatureType.BitlockerTools, configurationBaseline, dictionaryMap[FeatureType.BitlockerTools]);
                }
            }
            if (bitlockerResult != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.BitlockerTools));
            }
            MIKResult deviceGuardResult;
            if (editFlag)
            {
                deviceGuardResult = mikCore.ModifyPolicy(FeatureType.DeviceGuard, configurationBaseline, dictionaryMap[FeatureType.DeviceGuard]);
                if (deviceGuardResult == MIKResult.NotProcessed) // For TPM UnOwned get NotProcessed error.
                {
                    deviceGuardResult = mikCore.CreatePolicy(FeatureType.DeviceGuard, configurationBaseline, dictionaryMap[FeatureType.DeviceGuard]);
                }
            }
            else
            {
                deviceGuardResult = mikCore.CreatePolicy(FeatureType.DeviceGuard, configurationBaseline, dictionaryMap[FeatureType.DeviceGuard]);
                if (deviceGuardResult == MIKResult.ParentNotProcessed) // For TPM UnOwned get NotProcessed error.
                {
                    deviceGuardResult = mikCore.ModifyPolicy(FeatureType.DeviceGuard, configurationBaseline, dictionaryMap[FeatureType.DeviceGuard]);
                }
            }
            if (deviceGuardResult != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.DeviceGuard));
            }
            CommonInformationManager.UpdateBEAMDependentPolicies(FeatureType.UEFISettingsSB, mikCore);
            mikCore.SaveCounters();
            
            if(failedPolicies.Count == 0)
                return true;

            return false;
        }

    

        public override bool RetrievePolicy(MIKCore mikCore, dynamic baselineConfigurationItem, out List<string> failedPolicies)
        {
            bl = (BaselineConfigurationItem)baselineConfigurationItem;

            this.mikCore = mikCore;
            failedPolicies = new List<string>();


            MIKResult errorUefi = mikCore.RetrievePluginProperties(FeatureType.UEFISettings, baselineConfigurationItem, out Dictionary<string, object> dataUefi);

            MIKResult errorbManager = mikCore.RetrievePluginProperties(FeatureType.BitlockerTools, baselineConfigurationItem, out Dictionary<string, object> dataBitlocker);

            if(errorbManager == MIKResult.Success)
            {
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
            MIKResult errorD = mikCore.RetrievePluginProperties(FeatureType.DeviceGuard, baselineConfigurationItem, out Dictionary<string, object> dataDeviceGuard);

            MIKResult errorSecureBoot = mikCore.RetrievePluginProperties(FeatureType.UEFISettingsSB, baselineConfigurationItem, out Dictionary<string, object> dataSecureBoot);


            if (errorUefi != MIKResult.Success)
            {
                failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.UEFISettings));
                return false;
            }
            dataUefi.Remove("FeatureType");
            base[FeatureType.UEFISettings] = dataUefi;

            if (errorbManager == MIKResult.Success)
            {
                dataBitlocker.Remove("FeatureType");
                base[FeatureType.BitlockerTools] = dataBitlocker;
            }
            if (errorSecureBoot == MIKResult.Success)
            {
                dataSecureBoot.Remove("FeatureType");
                base[FeatureType.UEFISettingsSB] = dataSecureBoot;
            }
            if (errorD == MIKResult.Success)
            {
                dataDeviceGuard.Remove("FeatureType");
                base[FeatureType.DeviceGuard] = dataDeviceGuard;
            }

            return true;
        }

        public override bool DeployPlugin()
        {
            PluginHelper.DeployHandler2(bl, mikCore);
            return true;
        }
    }
}
