/*
 * Reads and clears BCU entries in the plugin dictionary kept by the inherited
 * CommonInformationManager. The constructor limits the supported features to BCU. Unmanage looks
 * up the "Unmanage" entry under that feature. ClearAllBCUData removes the per-setting BCUData
 * entries and leaves other values in place.
 */
using IXVEVO.Server.MIK.SDKCore;
using System.Collections.Generic;
using System;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BCU
{
    internal class BCUInformationManager : IXVEVO.Server.MIK.UI.Templates.Interfaces.CommonInformationManager
    {
        public BCUInformationManager(FeatureType featureType)
            : base(featureType)
        {
            // The list holds only BCU, so supportedFeatures[0] in Unmanage always resolves to
            // FeatureType.BCU.
            supportedFeatures = new List<FeatureType>();
            supportedFeatures.Add(FeatureType.BCU);
        }

        /// <summary>
        /// to get the unManage property from the BCU plugin dictionary
        /// </summary>
        public override bool Unmanage
        {
            get
            {
                try
                {
                    object priUnManage = null;
                    FeatureType priFeatureType = supportedFeatures[0];
                    if (pluginDictionaryMap[priFeatureType].ContainsKey("Unmanage"))
                    {
                        priUnManage = pluginDictionaryMap[priFeatureType]["Unmanage"];
                        // The entry may be stored either as a plain string or as a BCUData. Both
                        // forms are compared with an exact, case-sensitive "True", so "true" reads
                        // as false.
                        if (priUnManage is string)
                        {
                            return (string)priUnManage == "True";
                        }
                        var bcuData = priUnManage as BCUData;
                        if (bcuData != null)
                        {
                            return bcuData.propertyValue == "True";
                        }
                        return false;
                    }
                    return false;
                }
                catch (Exception)
                {
                    // Any failure, such as the map having no entry for the feature, reads as not
                    // unmanaged rather than propagating.
                    return false;
                }
            }
        }

        /// <summary>
        /// to clear all BCU options from the plugin dictionary
        /// because, the plugin dictionary is static variable, after some workflow completes, the options are remain in this dictionary
        /// </summary>
        internal void ClearAllBCUData()
        {
            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            List<string> propertiesKeyToBeRemoved = new List<string>();
            foreach (var item in pluginDictionaryMap[FeatureType.BCU])
            {
                // Only BCUData values are removed, so a string-valued entry such as "Unmanage"
                // survives the clear.
                if (item.Value is BCUData)
                {
                    propertiesKeyToBeRemoved.Add(item.Key);
                }
            }
            foreach (var key in propertiesKeyToBeRemoved)
            {
                pluginDictionaryMap[FeatureType.BCU].Remove(key);
            }
        }
    }
}
