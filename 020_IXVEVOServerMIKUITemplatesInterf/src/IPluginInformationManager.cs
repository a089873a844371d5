using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Plugin data management interface. This interface defines data management operation that needs to be implemented by a plugin based on its properties. Plugin information needs to be stored in these dictionaries based on their featuretype.
    /// </summary>
    public interface IPluginInformationManager
    {
        /// <summary>
        /// Gets name of the policy
        /// </summary>
        string PolicyName { get; }

        /// <summary>
        /// Gets dictionary based on matching featureType key from featureType dicitionary list.
        /// </summary>
        /// <param name="featureType">FeatureType</param>
        /// <returns>Dictionary matching featureType</returns>
        Dictionary<string, Object> GetDictionary(FeatureType featureType);

        /// <summary>
        /// Sets feature dictionary to the given feature dictionary.
        /// </summary>
        /// <param name="pluginDictionary">Dictionary to be set.</param>
        /// <param name="featureType">Feature Type</param>
        void SetDictionary(Dictionary<string, Object> pluginDictionary, FeatureType featureType);

        /// <summary>
        /// Gets the default dictionary for the given feature type. Please refer to the PluginDictionaryConstant class for information on default dictionary.
        /// </summary>
        /// <param name="featureType">Feature Type</param>
        /// <returns>Default dictionary for the given feature type.</returns>
        Dictionary<string, object> GetDefaultDictionary(FeatureType featureType);

        /// <summary>
        /// This attribute refers to a collection of Dictionaries where each dictionary is corresponding to the featureType. Every plugin needs to store feature related information or policy in a dictionary. This dictionary is a <string,string> type and all policy related information is in the form of a key value pair. We also store the type of the value being stored. These dictionaries are stored in a Hash table with featureType as the key. This is so that the system knows what all featureTypes are actually supported and the corresponding policy information is stored in the correct feature dictionary.
        /// </summary>
        Dictionary<string, object> this[FeatureType index] { get; set; }

        /// <summary>
        /// To fetch featureType (DaaS, ClientSecurity) supported by this plugin.
        /// </summary>
        List<FeatureType> SupportedFeatureList { get; }

       /// <summary>
        /// To unmanage corresponding policy (Property can be get and set.)
        /// </summary>       
       bool Unmanage { set;get; }

        /// <summary>
        /// To subscribe the event when a feature dictionary is changed.
        /// </summary>
        event DictionaryChangedHndler FeatureDictionaryChanged;         
        
        /// <summary>
        /// Gets the callback called when saving a policy.
        /// </summary>
        PolicySaveHandler SavePolicy { get;  }        

        /// <summary>
        /// Loads the policy information from the ConfigMgr based on baseline configuration item passed.
        /// </summary>
        /// <param name="mikCore">The MIKCore object</param>
        /// <param name="baselineConfigurationItem">Represents the Configuration Item object</param>
        /// <param name="failedPolicies">List of failed policies</param>
        /// <returns>true if successful, else false.</returns>
        bool RetrievePolicy(MIKCore mikCore, Object baselineConfigurationItem, out List<string> failedPolicies);

        /// <summary>
        /// This method is used to deploy plugin.
        /// </summary>
        /// <returns>true if successful, else false</returns>
        bool DeployPlugin();

        /// <summary>
        /// Loads each featuretype dictionary with default values into the feature dictionary passed
        /// from the SQL database.
        /// </summary>
        /// <param name="policyPresent">True if the policy is already present in the database, false otherwise</param>
        /// <returns>
        /// String containg any errors if they exist. Otherwise returns null. 
        /// </returns>
        string LoadPlugin(bool policyPresent);
    }
}
