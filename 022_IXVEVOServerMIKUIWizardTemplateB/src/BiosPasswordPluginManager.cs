/*
 * Saves and reads back the BIOS password policy of a configuration baseline through MIKCore, and
 * deploys it. When CheckForP21Keys succeeds, saving also writes a companion P21 policy that
 * carries the baseline password. SavePolicyHandler and RetrievePolicy both store the baseline and
 * core in fields, and DeployPlugin reads those fields, so one of them must run first. Failed
 * features are reported by plugin name in failedPolicies.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.UI;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
	public class BiosPasswordPluginManager : CommonInformationManager
	{
		/// <summary>
		/// Both fields are set only by SavePolicyHandler or RetrievePolicy and stay null until one
		/// of them runs.
		/// </summary>
		private MIKCore mikCore;
		private BaselineConfigurationItem bl;

		public BiosPasswordPluginManager(Dictionary<FeatureType, Dictionary<string, Object>> defaultDictionaryMap) : base(
			defaultDictionaryMap)
		{
		}

		public override PolicySaveHandler SavePolicy
		{
			get { return SavePolicyHandler; }
		}

		/// <summary>
		/// Returns true only when failedPolicies ends empty. dictionaryMap is indexed directly, so
		/// it needs a BiosPassword entry, and also a P21 entry when P21 keys are found.
		/// </summary>
		public bool SavePolicyHandler(MIKCore mikCore, object configurationBaseline, Dictionary<FeatureType, Dictionary<string, Object>> dictionaryMap, out List<string> failedPolicies, bool editFlag)
		{
			failedPolicies = new List<string>();
			bl = (BaselineConfigurationItem)configurationBaseline;
			this.mikCore = mikCore;
			LogService.GetInstance().Info("Saving {0} Feature  =", MIKPlugin.GetPluginName(FeatureType.BiosPassword));
			MIKResult result;
			if (editFlag)
			{
				result = mikCore.ModifyPolicy(FeatureType.BiosPassword, bl, dictionaryMap[FeatureType.BiosPassword]);
			}
			else
			{
				result = mikCore.CreatePolicy(FeatureType.BiosPassword, bl,
					dictionaryMap[FeatureType.BiosPassword]);
			}

			if (result != MIKResult.Success)
			{
				failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.BiosPassword));
			}

			// The P21 step runs even if the BIOS password save failed, and it records its own
			// failure separately.
			if (mikCore.CheckForP21Keys() == MIKResult.Success)
			{
				LogService.GetInstance().Info("Saving {0} Feature  =", MIKPlugin.GetPluginName(FeatureType.P21));
				string password = BaselineHelper.GetBaselinePassword(bl, FeatureType.P21, mikCore);
				// Both keys get the password read from the baseline, overwriting whatever the
				// caller put there.
				dictionaryMap[FeatureType.P21]["withPassword"] = password;
				dictionaryMap[FeatureType.P21]["withPasswordPlainText"] = password;
				if (editFlag)
				{
					result = mikCore.ModifyPolicy(FeatureType.P21, bl, dictionaryMap[FeatureType.P21]);
					// PluginNotFound means no P21 policy exists yet, so edit falls back to create;
					// the create branch mirrors this by modifying when a policy already exists.
					if (result == MIKResult.PluginNotFound)
					{
						result = mikCore.CreatePolicy(FeatureType.P21, bl,
							dictionaryMap[FeatureType.P21]);
					}
				}
				else
				{
					result = mikCore.CreatePolicy(FeatureType.P21, bl, dictionaryMap[FeatureType.P21]);
					if (result == MIKResult.SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS)
					{
						result = mikCore.ModifyPolicy(FeatureType.P21, bl,
							dictionaryMap[FeatureType.P21]);
					}
				}

				if (result != MIKResult.Success)
				{
					failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.P21));
				}

				if (result == MIKResult.Success)
				{
					// The value is unboxed straight to P21Commands, so a missing key or a value of
					// another type throws here.
					var p21Command = (P21Commands)dictionaryMap[FeatureType.P21]["P21CommandType"];
					switch (p21Command)
					{
						// De-provisioning removes the keys Sure Run and Sure Recover rest on; every other command keeps them
						case P21Commands.DE_PROVISION:
							DisableSureRunPolicy(mikCore);
							DisableSureRecoverPolicy(mikCore);
							break;
						default:
							UpdateBEAMDependentPolicies(FeatureType.P21, mikCore);
							mikCore.SaveCounters();
							break;
					}
				}
			}

			return failedPolicies.Count == 0;
		}

		public override bool RetrievePolicy(MIKCore mikCore, object baselineConfigurationItem,
			out List<string> failedPolicies)
		{
			bl = (BaselineConfigurationItem)baselineConfigurationItem;
			this.mikCore = mikCore;
			failedPolicies = new List<string>();
			// Both retrievals run before either result is checked. A P21 failure is tolerated and
			// leaves the stored P21 entry unchanged; a BiosPassword failure returns false.
			MIKResult result = mikCore.RetrievePluginProperties(FeatureType.BiosPassword, (BaselineConfigurationItem)baselineConfigurationItem, out Dictionary<string, object> retrieveSuccessFeaturedictionaryMap);
			MIKResult result3 = mikCore.RetrievePluginProperties(FeatureType.P21, (BaselineConfigurationItem) baselineConfigurationItem, out Dictionary<string, object> dictionaryMap);
			if (result != MIKResult.Success)
			{
				failedPolicies.Add(MIKPlugin.GetPluginName(FeatureType.BiosPassword));
				return false;
			}

			retrieveSuccessFeaturedictionaryMap.Remove("FeatureType");
			this[FeatureType.BiosPassword] = retrieveSuccessFeaturedictionaryMap;

			if (result3 == MIKResult.Success)
			{
				dictionaryMap.Remove("FeatureType");
				this[FeatureType.P21] = dictionaryMap;
			}
			
			return true;
		}
		public override bool DeployPlugin()
		{
			// Always returns true, whatever the deploy does.
			PluginHelper.DeployHandler2(bl, mikCore);
			return true;
		}
	}
}
