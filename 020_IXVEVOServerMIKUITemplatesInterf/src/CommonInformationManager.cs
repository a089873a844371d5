using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Logger = IXVEVO.Server.MIK.Logger;
using SDKCore = IXVEVO.Server.MIK.SDKCore;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public class CommonInformationManager : IPluginInformationManager
    {
		private BaselineConfigurationItem bl;
		private SDKCore.MIKCore mikCore;

		#region Plugin Information Manager Interface Attributes
		// Interface indexer property
		public Dictionary<string, object> this[SDKCore.FeatureType index]
		{
			get { return GetDictionary(index); }
			set { SetDictionary(value, index); }
		}

		//SInce each plugin will know which FeatureTypes are supported start with an empty list
		public List<SDKCore.FeatureType> SupportedFeatureList
		{
			get { return this.supportedFeatures; }
		}

		public virtual bool Unmanage
		{
			get
			{
				bool unmanage = false;
				try
				{
					SDKCore.FeatureType firstElement = supportedFeatures[0];
					Dictionary<string, object> tempDictionary = pluginDictionaryMap[firstElement];
					unmanage = tempDictionary.ContainsKey("Unmanage") ? (dynamic)tempDictionary["Unmanage"] == "True" : false;
				}
				catch (Exception)
				{
					return false;
				}

				return unmanage;
			}

			set
			{
				foreach (KeyValuePair<SDKCore.FeatureType, Dictionary<string, object>> pair in pluginDictionaryMap)
				{
					Dictionary<string, object> tempDictionary = pair.Value;
					if (value)
					{
						tempDictionary["Unmanage"] = "True";
					}

					else
					{
						tempDictionary["Unmanage"] = "False";
					}
				}
			}
		}

		public event DictionaryChangedHndler FeatureDictionaryChanged;

		#region Abstract Members
		//As each template type and its information will be unique to the implemented plugin subclass this should be same across all plugins
		public virtual PolicySaveHandler SavePolicy
		{
			get
			{
				return new PolicySaveHandler(this.SavePolicyHandler);
			}
		}

		//As each template type and its information will be unique to the implemented plugin subclass this should be same across all plugins				
		public string PolicyName
		{
			get
			{
				return bl.Name;
			}
		}
		#endregion
		#endregion
		#region Common interface methods
		public Dictionary<string, object> GetDefaultDictionary(SDKCore.FeatureType featureType)
		{
			return defaultDictionaryMap[featureType];
		}

		public Dictionary<string, object> GetDictionary(SDKCore.FeatureType featureType)
		{
			return pluginDictionaryMap[featureType];
		}

		//Sets internal plugin dictionary and updates dictionary in derived classes
		//NOTE: If the developer does not check if the passed dictionary is unchanged and
		//directly updates the derived dictionary with the passed dictionary they will intruduce stack overflow		
		public virtual void SetDictionary(Dictionary<string, object> pluginDictionary, SDKCore.FeatureType featureType)
		{
			pluginDictionaryMap[featureType] = pluginDictionary;

			if (FeatureDictionaryChanged != null)
			{
				FeatureDictionaryChanged(featureType, pluginDictionary);
			}
		}
		#endregion
		#region Abstract members
		// Derived classess should have logic to update default dictionary for those properties which are not getting read for existing policies
		// Example Software and BIOS template has two Special new properties manage and reboot

		protected Dictionary<SDKCore.FeatureType, Dictionary<string, object>> pluginDictionaryMap = new Dictionary<SDKCore.FeatureType, Dictionary<string, object>>();
		protected Dictionary<SDKCore.FeatureType, Dictionary<string, object>> defaultDictionaryMap = new Dictionary<SDKCore.FeatureType, Dictionary<string, object>>();

		protected List<SDKCore.FeatureType> supportedFeatures = new List<SDKCore.FeatureType>();
		#endregion

		#region Constructors
		//Upon instantiation plugins default dictionary will be passed
		public CommonInformationManager(SDKCore.FeatureType featureType, Dictionary<string, object> defaultDictionary)
		{
			Dictionary<SDKCore.FeatureType, Dictionary<string, object>> tempDefaultMap = new Dictionary<SDKCore.FeatureType, Dictionary<string, object>>();
			tempDefaultMap.Add(featureType, defaultDictionary);

			// Init this information manager
			this.Init(tempDefaultMap);
		}

		//Plugins whose default dictionary starts empty pass only their feature type
		public CommonInformationManager(SDKCore.FeatureType featureType) : this(featureType, new Dictionary<string, object>())
		{
		}

		//Upon instantiation plugins default dictionary will be passed
		public CommonInformationManager(Dictionary<SDKCore.FeatureType, Dictionary<string, object>> defaultDictionaryMap)
		{
			// Init this information manager
			this.Init(defaultDictionaryMap);
		}

		protected void Init(Dictionary<SDKCore.FeatureType, Dictionary<string, object>> defaultDictionaryMap)
		{
			//Store default dictionary
			this.defaultDictionaryMap = defaultDictionaryMap;

			//Since it is upon instantiation sets it plugin dictionary to copies of the default Dictionaries
			this.pluginDictionaryMap = new Dictionary<SDKCore.FeatureType, Dictionary<string, object>>();

			//store supported features
			foreach (var pair in defaultDictionaryMap)
			{
				pluginDictionaryMap[pair.Key] = new Dictionary<string, object>(pair.Value);
				supportedFeatures.Add(pair.Key);
			}
		}

		#endregion

		#region Abstract Methods
		public virtual bool RetrievePolicy(SDKCore.MIKCore mikCore, object baselineConfigurationItem, out List<string> failedPolicies)
		{
			this.mikCore = mikCore;
			bl = (BaselineConfigurationItem)baselineConfigurationItem;
			bool configuredStatus = true;
			failedPolicies = new List<string>();

			foreach (var feature in this.SupportedFeatureList)
			{
				Dictionary<string, object> dictionary;
				var result = mikCore.RetrievePluginProperties(feature, bl, out dictionary);

				if (result != SDKCore.MIKResult.MIK_SUCCESS)
				{
					string pluginName = SDKCore.MIKPlugin.GetPluginName(feature);
					failedPolicies.Add(pluginName);
					configuredStatus = false;
				}

				else
				{
					Logger.LogService.GetInstance().Info("Retrived Plugin dictonary for Plugin {0} =", SDKCore.MIKPlugin.GetPluginName(feature));

					foreach (var keyValuePair in dictionary)
					{
						Logger.LogService.GetInstance().Info(string.Format("\t{0} => {1}", keyValuePair.Key, MaskLogValue(keyValuePair.Key, keyValuePair.Value)));
					}

					dictionary.Remove("FeatureType");
					this[feature] = dictionary;
				}
			}

			return configuredStatus;
		}

		public static SDKCore.MIKResult LoadAndUpdatePolicy(SDKCore.MIKCore mikCore, SDKCore.FeatureType featureType)
		{
			Dictionary<string, object> dictionary;
			BaselineConfigurationItem configurationItem = SDKCore.BaselineHelper.SelectedBaselineConfigurationItem;
			SDKCore.MIKResult result = mikCore.RetrievePluginProperties(featureType, configurationItem, out dictionary, true);
			SDKCore.MIKResult status = SDKCore.MIKResult.MIK_SUCCESS;

			if (result == SDKCore.MIKResult.MIK_SUCCESS)
			{
				status = mikCore.ModifyPolicy(featureType, configurationItem, dictionary);
			}

			return status;
		}

		//In non HP systems SureRun Plugin may not be avilable to disable
		//Assumes HP Secure MIK is present. Caller have to ensure this
		public static SDKCore.MIKResult DisableSureRunPolicy(SDKCore.MIKCore mikCore)
		{
			Dictionary<string, object> dictionary;
			BaselineConfigurationItem configurationItem = SDKCore.BaselineHelper.SelectedBaselineConfigurationItem;
			SDKCore.FeatureType featureType = SDKCore.FeatureType.SureRun;
			SDKCore.MIKResult result = mikCore.RetrievePluginProperties(featureType, configurationItem, out dictionary, true);

			// If the Secure MIK is not installed pass the default dictonary
			if (result == SDKCore.MIKResult.MIK_SUCCESS)
			{
				dictionary["HEPEnabled"] = "Disabled";
				return mikCore.ModifyPolicy(featureType, configurationItem, dictionary);
			}

			else
			{
				Dictionary<string, object> tempDictionary = new Dictionary<string, object>
				{
					{ "HEPEnabled", "Disabled" }
				};
				//Following is required because the Legacy Feature Provider creatng serializers for each feature and in turn the HEP feature is
				//Dependant on the manifest from the serialzier
				string url = AppDomain.CurrentDomain.BaseDirectory + @"HEPManifest.xml";
				if (!File.Exists(url))
					throw new Exception("Unable to initialze plugin. HP Sure Run Missing Manifest File.");
				string manifest = File.ReadAllText(url);
				tempDictionary.Add("Manifest", manifest);
				return mikCore.CreatePolicy(featureType, configurationItem, tempDictionary);
			}
		}

		public static SDKCore.MIKResult DisableSureRecoverPolicy(SDKCore.MIKCore mikCore)
		{
			Dictionary<string, object> dictionary;
			BaselineConfigurationItem configurationItem = SDKCore.BaselineHelper.SelectedBaselineConfigurationItem;
			SDKCore.FeatureType featureType = SDKCore.FeatureType.SurerRecover;
			SDKCore.MIKResult result = mikCore.RetrievePluginProperties(featureType, configurationItem, out dictionary, true);

			// If the Secure MIK is not installed pass the default dictonary
			if (result == SDKCore.MIKResult.MIK_SUCCESS)
			{
				dictionary["PlatformRecovery"] = "Disable";
				return mikCore.ModifyPolicy(featureType, configurationItem, dictionary);
			}

			else
			{
				Dictionary<string, object> tempDictionary = new Dictionary<string, object>();
				tempDictionary["PlatformRecovery"] = "Disable";
				tempDictionary["SecureErase"] = "Disable";
				tempDictionary["SchedulePlatformRecovery"] = "Disable";
				tempDictionary["DayOfTheWeek"] = SDKCore.PRDayOfTheWeek.None;
				tempDictionary["Hour"] = "9";
				tempDictionary["Minute"] = "15";
				tempDictionary["RecoveryEnvironmentLocation"] = SDKCore.PRRecoveryEnvironmentLocation.Local;
				tempDictionary["RecoveryImageLocation"] = SDKCore.PRRecoveryImageLocation.Local;
				tempDictionary["CustomRecoveryLocation"] = "http://www.vendor.example";
				tempDictionary["CustomKeyForRecoveryPath"] = "";
				tempDictionary["Username"] = "";
				tempDictionary["Password"] = "";
				tempDictionary["PlatformDriver"] = "Enable";
				tempDictionary["WolfSecurity"] = "Disable";
				tempDictionary["HPImageType"] = 1;
				tempDictionary["RecoveryAgentImageLocation"] = SDKCore.PRAgentRecoveryImageLocation.Local;
				tempDictionary["CustomAgentRecoveryLocation"] = "http://www.vendor.example";
				tempDictionary["CustomAgentKeyForRecoveryPath"] = "";
				tempDictionary["AgentUsername"] = "";
				tempDictionary["AgentPassword"] = "";
				tempDictionary["ScheduleImageDownload"] = "Disable";
				tempDictionary["ImageDownloadDays"] = "";
				tempDictionary["ImageDownloadTime"] = "09:00";
				tempDictionary["DelayBetweenRetries"] = "1";
				tempDictionary["NumberOfRetryAttempts"] = "3";
				return mikCore.CreatePolicy(featureType, configurationItem, tempDictionary);
			}
		}

		// Updates BEAM policy dependent policies which rely on BEAM's platform setting check result
		// This has to be called after BEAM policy is updated
		public static SDKCore.MIKResult UpdateBEAMDependentPolicies(SDKCore.FeatureType featureType, SDKCore.MIKCore mikCore)
		{
			// featureType -> BEAM Property it is dependant on
			Dictionary<SDKCore.FeatureType, List<SDKCore.FeatureType>> BEAMDependentMap = new Dictionary<SDKCore.FeatureType, List<SDKCore.FeatureType>>
			 {
				 //HPSCUBIOS
				 {SDKCore.FeatureType.EarlyStageProtection, new List<SDKCore.FeatureType>{ SDKCore.FeatureType.PlatformConfiguration, SDKCore.FeatureType.BIOSSettings, SDKCore.FeatureType.HPCommunicationsAndAlert } },
				 //BIOSSETTINGS
				 {SDKCore.FeatureType.BIOSSettings , new List<SDKCore.FeatureType>{SDKCore.FeatureType.PlatformConfiguration, SDKCore.FeatureType.EarlyStageProtection, SDKCore.FeatureType.HPCommunicationsAndAlert } },
				 //PLATFORM CONFIGURATION
				 {SDKCore.FeatureType.PlatformConfiguration , new List<SDKCore.FeatureType>{SDKCore.FeatureType.BIOSSettings, SDKCore.FeatureType.EarlyStageProtection, SDKCore.FeatureType.HPCommunicationsAndAlert } },
				 //HP COMMUNICATION AND ALERT
				 {SDKCore.FeatureType.HPCommunicationsAndAlert , new List<SDKCore.FeatureType>{SDKCore.FeatureType.PlatformConfiguration, SDKCore.FeatureType.BIOSSettings, SDKCore.FeatureType.EarlyStageProtection } },
			 };

			//Special _case
			if (!BEAMDependentMap.Keys.Contains(featureType))
			{
				return SDKCore.MIKResult.MIK_ERR_INVALID_FEATURE;
			}

			try
			{
				foreach (var feature in BEAMDependentMap[featureType])
				{
					LoadAndUpdatePolicy(mikCore, feature);
				}
			}

			catch (Exception e)
			{
				Logger.LogService.GetInstance().Error(e, "UpdateBEAMDependentPolicies");
				return SDKCore.MIKResult.MIK_ERR_UNKNOWN_EXCEPTION;
			}

			return SDKCore.MIKResult.MIK_SUCCESS;
		}

		private bool SavePolicyHandler(SDKCore.MIKCore mikCore, object configurationBaselineItem, Dictionary<SDKCore.FeatureType, Dictionary<string, object>> dictionaryMap, out List<string> failedPolicies, bool editFlag)
		{
			this.mikCore = mikCore;
			bl = (BaselineConfigurationItem)configurationBaselineItem;
			failedPolicies = new List<string>();
			bool configSuccess = true;

			if (!editFlag)
			{
				foreach (var dictionaryPair in dictionaryMap)
				{
					Logger.LogService.GetInstance().Info("Saving {0} Feature  =", SDKCore.MIKPlugin.GetPluginName(dictionaryPair.Key));
					//Print Dictionary For Tracing
					foreach (var keyValuePair in dictionaryPair.Value)
					{
						Logger.LogService.GetInstance().Info(string.Format("\t{0} => {1}", keyValuePair.Key, MaskLogValue(keyValuePair.Key, keyValuePair.Value)));
					}

					var result = mikCore.CreatePolicy(dictionaryPair.Key, bl, dictionaryPair.Value);

					if (result != SDKCore.MIKResult.MIK_SUCCESS)
					{
						configSuccess = false;
						failedPolicies.Add(SDKCore.MIKPlugin.GetPluginName(dictionaryPair.Key));
					}
				}
			}

			else
			{
				// Update plugin information
				foreach (var dictionaryPair in dictionaryMap)
				{
					Logger.LogService.GetInstance().Info("Updating {0} Feature  =", SDKCore.MIKPlugin.GetPluginName(dictionaryPair.Key));
					//Print Dictionary For Tracing
					foreach (var keyValuePair in dictionaryPair.Value)
					{
						Logger.LogService.GetInstance().Info(string.Format("\t{0} => {1}", keyValuePair.Key, MaskLogValue(keyValuePair.Key, keyValuePair.Value)));
					}

					var result = mikCore.ModifyPolicy(dictionaryPair.Key, bl, dictionaryPair.Value);

					if (result != SDKCore.MIKResult.MIK_SUCCESS)
					{
						configSuccess = false;
						failedPolicies.Add(SDKCore.MIKPlugin.GetPluginName(dictionaryPair.Key));
					}
				}
			}

			//Loop so that any failed policies dont prevent updating dependent plugins
			foreach (var feature in this.supportedFeatures)
			{
				//Dependent policies will be automatically deployed and we do not update the Unmanage state
				//Not checking for return value is we are ignoring failed policies as that would prevent saving policies which succeeded
				UpdateBEAMDependentPolicies(feature, mikCore);
			}

			mikCore.SaveCounters();
			return configSuccess;
		}

		public virtual string LoadPlugin(bool policyPresent)
		{
			try
			{
				foreach (var feature in this.supportedFeatures)
				{
					if (policyPresent && pluginDictionaryMap.ContainsKey(feature) && pluginDictionaryMap[feature] != null)
					{
						PluginHelper.updateDictionaryData(defaultDictionaryMap[feature], pluginDictionaryMap[feature]);
					}
					else
					{
						pluginDictionaryMap[feature] = new Dictionary<string, object>(defaultDictionaryMap[feature]);
					}
				}
			}
			catch (Exception e)
			{
				return e.Message;
			}

			return null;
		}

		public virtual bool DeployPlugin()
		{
			PluginHelper.DeployHandler2(bl, mikCore);
			return true;
		}

		private static object MaskLogValue(string key, object value)
		{
			return key != null && key.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0 ? "********" : value;
		}
		#endregion
	}
}
