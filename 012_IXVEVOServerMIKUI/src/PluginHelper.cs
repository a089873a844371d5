/*
 * Glues a plugin form to MIKCore's baseline and policy calls. It picks a baseline for the form,
 * saves the form's property dictionaries as new or changed policies, opens the deployment dialog,
 * and checks stored property dictionaries against a plugin's defaults. The expected order is
 * InitialiseSDK to get the core object, InitialiseBaseline to settle which baseline the form
 * edits, then SavePolicyHandler and DeployHandler. An edit flag shared by these steps chooses
 * between create and modify: a successful create turns it on, so later saves modify instead.
 * Overloads taking PluginStartupData read and write these values on that object rather than
 * through separate parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using IXVEVO.Server.MIK.SDKCore;
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Common;

namespace IXVEVO.Server.MIK.UI
{
    /// <summary>
    /// Every member is static, and all state comes in through parameters or the startupData object.
    /// </summary>
    public class PluginHelper
    {
        // Needed for compat purposes.
        public static Boolean InitialiseBaseline(Form pluginForm, PluginStartupData startupData, MIKCore objMIKCore)
        {
            // A baseline already set on startupData is used as is, so only a null one starts the
            // selection loop.
            if (startupData.configurationBaselineItem == null)
            {
                // Loops until the user cancels or picks a baseline that can take this policy, or
                // until no remembered baseline is left. A baseline that already holds the policy
                // being created sends the user back to the dialog.
                while (true)
                {
                    var selectedBaseline = BaselineUIHelper.SelectBaseline(startupData.cmBase, objMIKCore, startupData.editFeatureType, !startupData.editPolicyFlag);

                    // A null selection means the dialog was dismissed, and startupData is left
                    // unchanged.
                    if (selectedBaseline == null)
                    {
                        // Baseline not selected

                        return false;
                    }

                    // The duplicate check applies only when creating; in edit mode any selected
                    // baseline is accepted.
                    if (!startupData.editPolicyFlag && BaselineHelper.IsPolicyPresent(startupData.editFeatureType, selectedBaseline, objMIKCore))
                    {
                        var policyName = MIKPlugin.GetPluginName(startupData.editFeatureType);

                        MessageBox.Show(string.Format("{0} policy already exists in the baseline \"{1}\". \nPlease select any other baseline or create a new baseline.", policyName, selectedBaseline.Name), policyName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        // When a remembered baseline exists, the loop repeats and the selection
                        // dialog is shown again.
                        if (BaselineHelper.GetRememberedBaseline(objMIKCore) == null)
                        {
                            // No baselines exist. We cannot proceed.
                            pluginForm.Visible = false;
                            // The form is hidden at once, but Close goes through BeginInvoke, so
                            // it runs from the message queue after the current call returns.
                            pluginForm.BeginInvoke(new MethodInvoker(pluginForm.Close));

                            return false;
                        }
                    }
                    else
                    {
                        // Baseline selected
                        startupData.configurationBaselineItem = selectedBaseline;
                        // The window title is built from the feature type and the chosen
                        // baseline's name.
                        pluginForm.Text = MIKPlugin.GetPolicyName(startupData.editFeatureType, startupData.configurationBaselineItem.Name);

                        break;
                    }
                }
            }
            else
            {
                pluginForm.Text = MIKPlugin.GetPolicyName(startupData.editFeatureType, startupData.configurationBaselineItem.Name);
            }

            return true;
        }

        /// <summary>
        /// Follows the same flow as the startupData overload, but the chosen baseline goes back
        /// through the ref parameter and the form title is left untouched.
        /// </summary>
        public static Boolean InitialiseBaseline(Form pluginForm, ref BaselineConfigurationItem configurationBaselineItem, ConnectionManagerBase cmBase, Boolean editPolicyFlag, FeatureType featureType, MIKCore objMIKCore)
        {
            if (configurationBaselineItem == null)
            {
                while (true)
                {
                    var selectedBaseline = BaselineUIHelper.SelectBaseline(cmBase, objMIKCore, featureType, !editPolicyFlag);

                    if (selectedBaseline == null)
                    {
                        // Baseline not selected

                        return false;
                    }

                    if (!editPolicyFlag && BaselineHelper.IsPolicyPresent(featureType, selectedBaseline, objMIKCore))
                    {
                        var policyName = MIKPlugin.GetPluginName(featureType);

                        MessageBox.Show(string.Format("{0} policy already exists in the baseline \"{1}\". \nPlease select any other baseline or create a new baseline.", policyName, selectedBaseline.Name), policyName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        if (BaselineHelper.GetRememberedBaseline(objMIKCore) == null)
                        {
                            // No baselines exist. We cannot proceed.
                            pluginForm.Visible = false;
                            pluginForm.BeginInvoke(new MethodInvoker(pluginForm.Close));

                            return false;
                        }
                    }
                    else
                    {
                        // Baseline selected
                        configurationBaselineItem = selectedBaseline;

                        break;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Returns null when MIKCore.GetInstance gives no instance, after closing the form and
        /// logging an error, so callers must check for null before using the result.
        /// </summary>
        public static MIKCore InitialiseSDK(Form pluginForm, ConnectionManagerBase connectionManager)
        {
            MIKCore objMIKCore = MIKCore.GetInstance(connectionManager);

            if (objMIKCore == null)
            {
                pluginForm.Close();
                LogService.GetInstance().Error("Unable to create MIK instance");
            }

            return objMIKCore;
        }

        // Needed for compat purposes.
        public static MIKResult SavePolicyHandler(PluginStartupData startupData, Dictionary<string, object> pluginPropertiesDictionary, Label lblStatus, MIKCore objMIKCore)
        {
            // Starts as Success, but the create or modify call below always overwrites it.
            MIKResult result = (MIKResult)MIKConstants.Result.Success;
            if (!startupData.editPolicyFlag)
            {
                // The status label is optional; when it is null, progress and failure text are
                // simply not shown.
                if (null != lblStatus)
                {
                    lblStatus.Visible = true;
                    lblStatus.Text = "Creating policy ...";
                }
                result = objMIKCore.CreatePolicy(startupData.editFeatureType, startupData.configurationBaselineItem, pluginPropertiesDictionary);

                // Only a successful create turns on editPolicyFlag, so a failed create is
                // attempted as a create again on the next save.
                if (result == (MIKResult)MIKConstants.Result.Success)
                {
                    startupData.editPolicyFlag = true;
                }
            }
            else
            {
                if (null != lblStatus)
                {
                    lblStatus.Visible = true;
                    lblStatus.Text = "Updating policy ...";
                }
                result = objMIKCore.ModifyPolicy(startupData.editFeatureType, startupData.configurationBaselineItem, pluginPropertiesDictionary);
            }

            if (result != (MIKResult)MIKConstants.Result.Success)
            {
                if (null != lblStatus)
                {
                    lblStatus.Text = "Unable to save policy.";
                }
            }

            return result;
        }

        /// <summary>
        /// Same as the startupData overload, with the feature type and edit flag passed directly.
        /// editPolicyFlag is ref so the caller sees the switch to edit mode after a successful
        /// create.
        /// </summary>
        public static MIKResult SavePolicyHandler(BaselineConfigurationItem configurationBaselineItem, ref Boolean editPolicyFlag, FeatureType featureType, Dictionary<string, object> pluginPropertiesDictionary, Label lblStatus, MIKCore objMIKCore)
        {
            MIKResult result = (MIKResult)MIKConstants.Result.Success;
            if (!editPolicyFlag)
            {
                if (null != lblStatus)
                {
                    lblStatus.Visible = true;
                    lblStatus.Text = "Creating policy ...";
                }
                result = objMIKCore.CreatePolicy(featureType, configurationBaselineItem, pluginPropertiesDictionary);

                if (result == (MIKResult)MIKConstants.Result.Success)
                {
                    editPolicyFlag = true;
                }
            }
            else
            {
                if (null != lblStatus)
                {
                    lblStatus.Visible = true;
                    lblStatus.Text = "Updating policy ...";
                }
                result = objMIKCore.ModifyPolicy(featureType, configurationBaselineItem, pluginPropertiesDictionary);
            }

            if (result != (MIKResult)MIKConstants.Result.Success)
            {
                if (null != lblStatus)
                {
                    lblStatus.Text = "Unable to save policy.";
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the policies of several features into one baseline; each feature type in the map
        /// is paired with its own property dictionary.
        /// </summary>
        public static MIKResult SavePolicyHandler(BaselineConfigurationItem configurationBaselineItem, ref Boolean editPolicyFlag, 
            Dictionary<FeatureType, Dictionary<string,object>> pluginPropertiesDictionaryMap, Label lblStatus, MIKCore objMIKCore)
        {
            List<MIKResult> listResult = new List<MIKResult>();
            if (!editPolicyFlag)
            {
                if (null != lblStatus)
                {
                    lblStatus.Visible = true;
                    lblStatus.Text = "Creating policy ...";
                }
                // Every feature is attempted even after an earlier one fails; all results are kept
                // and reduced to one afterwards.
                foreach (KeyValuePair<FeatureType, Dictionary<string, object>> item in pluginPropertiesDictionaryMap)
                {
                    MIKResult res = objMIKCore.CreatePolicy(item.Key, configurationBaselineItem, item.Value);
                    listResult.Add(res);
                }
                // The flag turns on only if every create succeeded. With an empty map the list is
                // empty, ResultFromList returns Success, and the flag turns on with no policy
                // created.
                if (ResultFromList(listResult) == (MIKResult)MIKConstants.Result.Success)
                {
                    editPolicyFlag = true;
                }
            }
            else
            {
                if (null != lblStatus)
                {
                    lblStatus.Visible = true;
                    lblStatus.Text = "Updating policy ...";
                }
                foreach (KeyValuePair<FeatureType, Dictionary<string, object>> item in pluginPropertiesDictionaryMap)
                {
                    MIKResult newResult = objMIKCore.ModifyPolicy(item.Key, configurationBaselineItem, item.Value);
                    listResult.Add(newResult);
                }
            }

            // On failure, the value reported and returned is the first failing result in the map's
            // enumeration order.
            if (ResultFromList(listResult) != (MIKResult)MIKConstants.Result.Success)
            {
                if (null != lblStatus)
                {
                    lblStatus.Text = "Unable to save policy.";
                }
            }

            return ResultFromList(listResult);
        }

        // Needed for compat purposes.
        public static void DeployHandler(PluginStartupData startupData, MIKCore objMIKCore, Form pluginForm)
        {
            // DeploymentDialog2 is shown modelessly and without an owner, so it stays open when
            // the plugin form closes right after.
            DeploymentDialog2 dialog = new DeploymentDialog2(startupData.configurationBaselineItem, objMIKCore, startupData.editPolicyFlag);
            dialog.Show();
            pluginForm.Close();
        }

        public static void DeployHandler(BaselineConfigurationItem configurationBaselineItem, MIKCore objMIKCore, Form pluginForm)
        {
            // Always passes true where the compat overload passes startupData.editPolicyFlag.
            DeploymentDialog2 dialog = new DeploymentDialog2(configurationBaselineItem, objMIKCore, true);
            dialog.Show();
            pluginForm.Close();
        }

        /// <summary>
        /// Same as DeployHandler, but leaves the calling form open.
        /// </summary>
        public static void DeployHandler2(BaselineConfigurationItem configurationBaselineItem, MIKCore objMIKCore)
        {
            DeploymentDialog2 dialog = new DeploymentDialog2(configurationBaselineItem, objMIKCore, true);
            dialog.Show();
        }

        // Needed for compat purposes.
        public static Boolean ValidateDictionaryData(Dictionary<String, Object> defaultDict, Dictionary<String, Object> sdkDict)
        {
            //defaultDict null check is needed as some plugins has initial dictionary set to null.
            if (defaultDict == null && sdkDict == null)
            {
                // Two null dictionaries count as matching, while exactly one null counts as a
                // mismatch.
                return true;
            }
            if (defaultDict == null || sdkDict == null)
            {
                return false;
            }
            try
            {
                // Only keys are compared, not values, and only in one direction, so sdkDict may
                // hold extra keys. For example, default {A, B} against stored {A, C} fails on B
                // and logs it.
                foreach (string key in defaultDict.Keys)
                {
                    if (!sdkDict.Keys.Contains(key))
                    {
                        LogService.GetInstance().Error(string.Format("{0} key was not found in plugin dictionary. ", key));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as a failed match instead of being thrown.
                LogService.GetInstance().Error(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns one result per feature in defaultDictMap, in its enumeration order; features
        /// found only in sdkDictMap are not checked.
        /// </summary>
        public static List<Boolean> ValidateDictionaryMap(Dictionary<FeatureType, Dictionary<string, object>> defaultDictMap, Dictionary<FeatureType, Dictionary<string, object>> sdkDictMap)
        {
            List<Boolean> listResult = new List<Boolean>();
            foreach (KeyValuePair<FeatureType, Dictionary<string, object>> featureDictPair in defaultDictMap)
            {
                Dictionary<string, object> defaultDict = featureDictPair.Value;
                // Every feature in defaultDictMap must also be a key of sdkDictMap, since the
                // indexer throws KeyNotFoundException otherwise.
                Dictionary<string, object> sdkDict = sdkDictMap[featureDictPair.Key];
                bool res = ValidateDictionaryData(defaultDict, sdkDict);
                listResult.Add(res);
            }

            return listResult;
        }

        /// <summary>
        /// Fills sdkDict in place with each default key it lacks, using the default value, while
        /// keys already present keep their stored values. For example, default {A:1, B:2} and
        /// stored {A:5} become {A:5, B:2}.
        /// </summary>
        public static void updateDictionaryData(Dictionary<string, object> defaultDict, Dictionary<string, object> sdkDict)
        {
            LogService.GetInstance().Info(string.Format("Updating the key value pair for plugin properties dictionary."));
            foreach (string key in defaultDict.Keys)
            {
                if (!sdkDict.Keys.Contains(key))
                {
                    LogService.GetInstance().Info(string.Format("Adding key {0} Value {1} in plugin dictionary. ", key, defaultDict[key]));
                    sdkDict.Add(key, defaultDict[key]);
                }
            }
        }

        /// <summary>
        /// Reduces the results to the first non-Success one in list order, or to Success if all
        /// succeeded or the list is empty.
        /// </summary>
        private static MIKResult ResultFromList(List<MIKResult> results)
        {
            foreach (MIKResult result in results)
            {
                if (result != (MIKResult)MIKConstants.Result.Success)
                {
                    return result;
                }
            }
            return (MIKResult)MIKConstants.Result.Success;
        }

    }
}
