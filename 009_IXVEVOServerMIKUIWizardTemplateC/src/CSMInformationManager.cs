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

            // The dictionaries this plug-in edits: client security, Sure Run, Sure Recover and P21 provisioning.
            // A feature the baseline already holds is modified, one it doesn't hold yet (also when editing) is created.
            foreach (var feature in dictionaryMap)
            {
                LogService.GetInstance().Info("Saving {0} Feature  =", MIKPlugin.GetPluginName(feature.Key));

                MIKResult result = BaselineHelper.IsPolicyPresent(feature.Key, bl, mikCore)
                    ? mikCore.ModifyPolicy(feature.Key, bl, feature.Value)
                    : mikCore.CreatePolicy(feature.Key, bl, feature.Value);
                if (result != MIKResult.Success)
                {
                    failedPolicies.Add(MIKPlugin.GetPluginName(feature.Key));
                }
            }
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

            foreach (FeatureType feature in SupportedFeatureList)
            {
                MIKResult error = mikCore.RetrievePluginProperties(feature, bl, out Dictionary<string, object> data);
                if (error != MIKResult.Success)
                {
                    failedPolicies.Add(MIKPlugin.GetPluginName(feature));
                    // Without the client security policy there is nothing to edit; the others keep their defaults.
                    if (feature == FeatureType.ClientSecurity)
                        return false;
                    continue;
                }
                data.Remove("FeatureType");
                base[feature] = data;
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
