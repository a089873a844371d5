/*
 * Drives a policy library through one shared MIKCore instance. Main fetches that instance and, if
 * one comes back, creates an empty baseline under a fixed name and then tries to load a key file.
 * Each feature helper looks up the configuration item for a baseline name, copies its Name and
 * ModelName into a ConfigurationBaselineProperties, fills a string-keyed settings dictionary, and
 * then calls CreatePolicy, ModifyPolicy or DeployPolicy according to PluginOperation.
 * BaselineInputType decides whether the library gets that properties object or the item cast to
 * BaselineConfigurationItem. Inventory helpers create and deploy hardware inventory classes.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.MIK.SDKCore
{
    /// <summary>
    /// Holds only static members and no fields, so nothing carries state between calls. Every
    /// helper receives the MIKCore instance, and where needed the baseline name, as arguments and
    /// rebuilds all of its inputs from scratch on each call.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {          
            #region Initialize MIKCore
            // GetInstance is where Main gets its MIKCore object. Every helper below works on
            // whatever instance it is handed as a parameter instead of fetching one itself.
            MIKCore mikCore = MIKCore.GetInstance();
            // A null instance ends Main with no output and no further calls. The baseline creation
            // and the key check run only when an instance is available, and always in that order.
            if (mikCore != null)
            {
                // The feature helpers take a baseline name and pass it to GetConfigurationItem as
                // their first step. They stop with a console message if that lookup returns null,
                // so they need the same string that is used here.
                string configurationBaseline = "HP MIK Baseline";
                // CreateEmptyBaseline returns void, so Main cannot branch on the MIKResult the
                // library gives back. Only an exception thrown inside would keep the key check
                // that follows from running.
                CreateEmptyBaseline(mikCore, configurationBaseline);

                // Does not depend on the baseline just created. It loads a key pair from a fixed
                // path and prints a result value when loading yields nothing.
                IsCertificateValid(mikCore);
            }
            #endregion
        }

        /// <summary>
        /// Asks the library to create an empty baseline with the given name. The library returns a
        /// MIKResult and hands the created BaselineConfigurationItem back through the out
        /// parameter; both stay local to this method.
        /// </summary>
        private static void CreateEmptyBaseline(MIKCore mikCore, string configurationBaseline)
        {
            // An out argument must be a variable that the callee assigns, so no initial value is
            // given here.
            BaselineConfigurationItem sccmConfigurationItem;
            // The name is passed through unchanged. Nothing in this method checks for an empty or
            // duplicate name; that is left to the library.
            MIKResult bIsConfigItemCreated = mikCore.CreateEmptyBaseline(configurationBaseline, out sccmConfigurationItem);
        }
        /**
         * Test Case 2. --> SureStart Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageSureStartPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for SureStart Policy
            Dictionary<string, object> SureStartPolicyDictInput = new Dictionary<string, object>();
            // Stored under withPassword below for all three operations. The DEPLOY branch builds
            // the dictionary too but never passes it.
            String sPassword = "";

            #region IntilizeMIKCore, GetConfiguration Item, etc
            // TestCase: Create SureStart Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // A null lookup ends the method before any policy call, so no settings are sent and no
            // deploy is attempted for an unknown baseline name.
            if (configItem == null)
            {
                // A console line is the only report of the failure. The method returns void, so a
                // caller cannot tell this case apart from success.
                Console.WriteLine("Invalid configuration item");
                // Returning here also skips building the properties object below, which reads
                // configItem.Name and ModelName and would otherwise dereference null.
                return;
            }
            #endregion IntilizeMIKCore, GetConfiguration Item, etc

            // This object carries the baseline identity on the BASELINE_PROPERTY path. It is built
            // before the dispatch because every one of the three branches may need it.
            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            // Name is copied verbatim from the looked-up item, so the properties object names the
            // same baseline that the item does.
            configurationBaselineProperties.Name = configItem.Name;
            // UniqueID is taken from the item's ModelName, not from its Name. These are the only
            // two properties set here, so they are all the identity the BASELINE_PROPERTY path
            // hands the library.
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // Adding "SureStart" policy settings
            SureStartPolicyDictInput.Add("withPassword", sPassword);
            // Dictionary.Add throws ArgumentException on a repeated key, so each setting name may
            // appear only once in this fill. Later changes in the EDIT branch use the indexer,
            // which replaces a value in place.
            SureStartPolicyDictInput.Add("Unmanage", "False");
            // Values go in as plain strings, not as booleans or enums. Nothing in this method
            // checks the key names or the allowed values.
            SureStartPolicyDictInput.Add("BootImagePreBootVerification", "Enable");
            SureStartPolicyDictInput.Add("BootImageRuntimeVerification", "Disable");
            // LockBIOSVersion starts as Disable. The EDIT branch reads this exact value to decide
            // which way to flip it.
            SureStartPolicyDictInput.Add("LockBIOSVersion", "Disable");
            SureStartPolicyDictInput.Add("SureStartBIOSSettingsProtection", "Enable");
            SureStartPolicyDictInput.Add("RuntimeFWIntrusionPreventionAndOrDetection", "Enable");
            // Some values are free phrases instead of Enable or Disable, so the set of accepted
            // strings differs from key to key.
            SureStartPolicyDictInput.Add("SureStartSecurityEventPolicy", "Log event only");
            SureStartPolicyDictInput.Add("SureStartRecoveryPolicy", "Automatic");
            SureStartPolicyDictInput.Add("PromptOnNetworkControllerConfigChange", "Disable");
            SureStartPolicyDictInput.Add("SaveRestoreSystemHardDriveMBR", "Disable");
            // The MBR and GPT restore settings are separate keys, set here to opposite values.
            SureStartPolicyDictInput.Add("SaveRestoreSystemHardDriveGPT", "Enable");
            // The dictionary is complete after this line. CREATE and EDIT send the whole set, so
            // every key listed here is part of each create or modify request.
            SureStartPolicyDictInput.Add("AuditLog", "Enable");

            // The branches are tested in CREATE, EDIT, DEPLOY order. Any other PluginOperation
            // value matches none of them, and the method ends after only looking up the item and
            // building its inputs.
            if (pluginOperation == PluginOperation.CREATE)
            {
                // BASELINE_PROPERTY sends the identity-only properties object. Every other
                // BaselineInputType takes the else path, where the explicit cast throws
                // InvalidCastException if the item is not a BaselineConfigurationItem.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.SURE_START_POLICY, configurationBaselineProperties, SureStartPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.SURE_START_POLICY, (BaselineConfigurationItem)configItem, SureStartPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                //modify should follow after create
                if (SureStartPolicyDictInput["LockBIOSVersion"].Equals("Enable"))
                {
                    // Sets Disable only when the stored value equals Enable. Equals dispatches to
                    // the string override, so the match is ordinal and case-sensitive, and a
                    // lower-case enable would not count.
                    SureStartPolicyDictInput["LockBIOSVersion"] = "Disable";
                }
                else
                {
                    // Reached for any other stored value. Trace: the fill above stored Disable, so
                    // EDIT changes it to Enable and sends it with the other twelve keys exactly as
                    // filled.
                    SureStartPolicyDictInput["LockBIOSVersion"] = "Enable";
                }

                // The modify call uses the same feature type and the same identity choice as
                // CREATE, and it sends the whole dictionary, not just the flipped key.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.SURE_START_POLICY, configurationBaselineProperties, SureStartPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.SURE_START_POLICY, (BaselineConfigurationItem)configItem, SureStartPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // DEPLOY passes no feature type and no settings, only the baseline identity and
                // the collection name. The collection name is an empty string when the caller
                // omits it.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                {                    
                    // Uses the same cast as the CREATE path, so an item of another type fails here
                    // in the same way.
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
                }
            }            
        }
        /**
         * Test Case 3. --> Device Guard Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageDeviceGuardPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for Device Guard
            Dictionary<string, object> DeviceGuardPolicyDictInput = new Dictionary<string, object>();
            // Added under withPassword after Unmanage. Lookups do not depend on the order of Add
            // calls, only on each key being added once.
            String sPassword = "";

            #region InitializeMIKCore, GetConfig Item, etc
            // TestCase: Create Device Guard Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Same guard as the other feature helpers: an unknown baseline name prints a line and
            // returns before any policy call.
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }
            #endregion InitializeMIKCore, GetConfig Item, etc

            // Rebuilt on every call from the looked-up item. Nothing in this class keeps it
            // between a CREATE call and a later EDIT call.
            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // Adding "Device Guard" policy settings
            DeviceGuardPolicyDictInput.Add("Unmanage", "False");
            DeviceGuardPolicyDictInput.Add("withPassword", sPassword);
            // ActivateDeviceGuard is the only feature setting besides Unmanage and withPassword,
            // and it is the key that the EDIT branch flips.
            DeviceGuardPolicyDictInput.Add("ActivateDeviceGuard", "Enable");

            // Same three-way dispatch as the other feature helpers, with DEVICE_GUARD_POLICY as
            // the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.DEVICE_GUARD_POLICY, configurationBaselineProperties, DeviceGuardPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.DEVICE_GUARD_POLICY, (BaselineConfigurationItem)configItem, DeviceGuardPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                //modify should follow after create
                if (DeviceGuardPolicyDictInput["ActivateDeviceGuard"].Equals("Enable"))
                {
                    // Taken only when the current value is exactly Enable. Trace: the fill above
                    // stores Enable, so EDIT sends Disable.
                    DeviceGuardPolicyDictInput["ActivateDeviceGuard"] = "Disable";
                }
                else
                {
                    // Covers every other value. If the fill were changed to Disable, EDIT would
                    // send Enable instead.
                    DeviceGuardPolicyDictInput["ActivateDeviceGuard"] = "Enable";
                }

                // The modified dictionary still holds all three keys, so the modify request
                // repeats Unmanage and withPassword unchanged.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.DEVICE_GUARD_POLICY, configurationBaselineProperties, DeviceGuardPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.DEVICE_GUARD_POLICY, (BaselineConfigurationItem)configItem, DeviceGuardPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy ignores the settings built above and needs only the baseline identity
                // plus the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }            
        }
        /**
         * Test Case 4. --> TPM Firmware Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageTPMFirmwarePolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for TPM Firmware
            Dictionary<string, object> TPMFirmwarePolicyDictInput = new Dictionary<string, object>();
            String sPassword = "";

            #region InitializeMIKCore, GetConfig Item, etc
            // TestCase: Create TPM Firmware Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // The usual null guard on the lookup. It runs before the TPM settings are filled, so
            // an unknown name returns without building them.
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }
            #endregion InitializeMIKCore, GetConfig Item, etc

            // Same identity copy as in the other helpers: Name from the item's Name and UniqueID
            // from its ModelName.
            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // Adding "TPM Firmware" policy settings
            TPMFirmwarePolicyDictInput.Add("Unmanage", "True");
            // MANDATORY: compulsary properties to create tpm policy
            TPMFirmwarePolicyDictInput.Add("targetVersion", "TPM2.0");
            TPMFirmwarePolicyDictInput.Add("withPassword", sPassword);
            // reboot is a lower-case string, not a bool. The EDIT branch compares it against
            // lower-case false, so the casing here and there has to agree for the flip to go the
            // expected way.
            TPMFirmwarePolicyDictInput.Add("reboot", "false");

            // Dispatches with TPM_FIRMWARE_UPDATE_POLICY as the feature type for create and
            // modify, and with none for deploy.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.TPM_FIRMWARE_UPDATE_POLICY, configurationBaselineProperties, TPMFirmwarePolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.TPM_FIRMWARE_UPDATE_POLICY, (BaselineConfigurationItem)configItem, TPMFirmwarePolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                //modify should follow after create
                if (TPMFirmwarePolicyDictInput["reboot"].Equals("false"))
                {
                    // Trace: the fill stores false, so Equals matches and EDIT sends true. The
                    // comparison is case-sensitive, so a capitalised False would fall through to
                    // the else branch instead.
                    TPMFirmwarePolicyDictInput["reboot"] = "true";
                }
                else
                {
                    // Any value other than exactly false is replaced with false.
                    TPMFirmwarePolicyDictInput["reboot"] = "false";
                }

                // targetVersion, Unmanage and withPassword travel unchanged with the flipped
                // reboot value, since the whole dictionary is passed.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.TPM_FIRMWARE_UPDATE_POLICY, configurationBaselineProperties, TPMFirmwarePolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.TPM_FIRMWARE_UPDATE_POLICY, (BaselineConfigurationItem)configItem, TPMFirmwarePolicyDictInput);

            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Same deploy pair as the other helpers; the TPM settings play no part in it.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else                    
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 5. --> Client Security Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageClientSecurityPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Dictionary to store input properties of the policy
            Dictionary<string, object> policyInput = new Dictionary<string, object>();

            // TestCase: Create Client Security Policy from BaseLine
            // Get the actual configuration baseline from SCCM
            ConfigurationItem configurationItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Null guard on the lookup. It returns before the long settings fill and the XML text
            // are added.
            if (configurationItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }

            //Object of ConfigurationBaselineProperties, used only in create/ modify single property/ deploy phases
            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            // The properties object gets the item's Name here and its ModelName as UniqueID on the
            // next line, as in the other helpers.
            configurationBaselineProperties.Name = configurationItem.Name;
            configurationBaselineProperties.UniqueID = configurationItem.ModelName;

            // Unmanage goes in first. Every other key in this method is an authentication or
            // advanced setting, and all values are strings.
            policyInput.Add("Unmanage", "False");
            // Default authentication method , Default numbers : win_account_type has this value only
            policyInput.Add("LogonPolicyAdmin", "1,2,4,32,640");
            // Default authentication method , Default numbers : win_account_type has this value only
            policyInput.Add("LogonPolicyUser", "1,2,4,32,640");
            // Default authentication method , Default numbers : win_account_type has this value only
            policyInput.Add("RuntimePolicyAdmin", "1,2,4,32,640");
            // Default authentication method , Default numbers : win_account_type has this value only
            policyInput.Add("RuntimePolicyUser", "1,2,4,32,640");
            // Default authentication method , CheckBox
            policyInput.Add("MFAWindowsLogonEnabled", "True");
            // Default authentication method , CheckBox
            policyInput.Add("MFAOneStepLogonEnabled", "True");
            // Default authentication method , CheckBox
            policyInput.Add("MFAPreBootLogonEnabled", "True");
            // Advanced Settings , CheckBox
            policyInput.Add("PasswordManagerDisabled", "False");
            // Advanced Settings , CheckBox
            policyInput.Add("SpareKeyOnWindowsLogonEnabled", "True");
            // Advanced Settings , Textbox , Minimum Fingerprints required for enrolment
            policyInput.Add("FingerprintsMinFingers", "2");
            // Advanced Settings , Textbox , False Acceptance Probability of Fingerprint (this value / 100000)
            policyInput.Add("FingerprintsFalseAcceptRate", "100000");
            // Advanced Settings , Textbox , Log off and lock windows when smartcard authentication token is removed
            policyInput.Add("SmartcardLockUponRemoval", "False");
            // Advanced Settings , Textboxes
            policyInput.Add("PinMinLength", "6");
            // Advanced Settings , Textbox
            policyInput.Add("PinMaxLength", "12");

            // Advanced Settings (this was in the advanced settings had to export this section from the property sheet used)
            string IA = "<PolicySpecification xmlns:xsd='http://www.w3.org/2001/XMLSchema' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' PolicyIdentifier='00000000-0000-0000-0000-000000000000' PolicyVersion='1' SpecVersion='10' PolicyUpdateDate='2016-09-15T20:16:20.5329467+05:30' FormatVersion='1' MinimalFormatVersion='1'>\r\n  <Definitions>\r\n    <ActionDefinitions>\r\n      <ActionDefinition Name='LoginPolicy' Id='2.57.1.37.58.67.99' />\r\n      <ActionDefinition Name='SessionPolicy' Id='2.57.1.37.56.65.88' />\r\n    </ActionDefinitions>\r\n    <FactorDefinitions>\r\n      <FactorDefinition Name='DP_Password' Ui='Yes' IsContinuous='true' IsHardened='false' FactorType='OPEN'>\r\n        <ParameterDefinitions />\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='DP_Fingerprint' Ui='Yes' IsContinuous='true' IsHardened='false' FactorType='OPEN'>\r\n        <ParameterDefinitions />\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='DP_SmartCard' Ui='Yes' IsContinuous='true' IsHardened='false' FactorType='OPEN'>\r\n        <ParameterDefinitions />\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='DP_ContactlessCard' Ui='Yes' IsContinuous='true' IsHardened='false' FactorType='OPEN'>\r\n        <ParameterDefinitions />\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='DP_ProximityCard' Ui='Yes' IsContinuous='true' IsHardened='false' FactorType='OPEN'>\r\n        <ParameterDefinitions />\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='DP_RSA' Ui='Yes' IsContinuous='true' IsHardened='false' FactorType='OPEN'>\r\n        <ParameterDefinitions />\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='SecureFP' Ui='Yes' IsContinuous='true' IsHardened='true' FactorType='INTERNAL'>\r\n        <ParameterDefinitions />\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='SecureBT' Ui='Yes' IsContinuous='true' IsHardened='true' FactorType='SECURE'>\r\n        <ParameterDefinitions>\r\n          <ParameterDefinition Name='EnrollmentValidity' IsEnrollment='true' Type='NUMERIC' Default='90' Min='0' Max='100' />\r\n          <ParameterDefinition Name='TryCount' IsEnrollment='true' Type='NUMERIC' Default='3' Min='0' Max='100' />\r\n          <ParameterDefinition Name='TryPeriod' IsEnrollment='true' Type='NUMERIC' Default='80' Min='0' Max='100' />\r\n          <ParameterDefinition Name='RetryWait' IsEnrollment='true' Type='NUMERIC' Default='75' Min='0' Max='100' />\r\n          <ParameterDefinition Name='ReEnrollPeriod' IsEnrollment='true' Type='NUMERIC' Default='50' Min='0' Max='100' />\r\n          <ParameterDefinition Name='ValidForPeriod' IsEnrollment='true' Type='NUMERIC' Default='50' Min='0' Max='100' />\r\n          <ParameterDefinition Name='ReEnrollCount' IsEnrollment='true' Type='NUMERIC' Default='1' Min='0' Max='100' />\r\n          <ParameterDefinition Name='AppletId' IsEnrollment='true' Type='TEXT' Default='12C8B88B83464B07B4556D601E0E040B' Min='32' Max='32' />\r\n        </ParameterDefinitions>\r\n      </FactorDefinition>\r\n      <FactorDefinition Name='PtdFactor' Ui='Yes' IsContinuous='true' IsHardened='true' FactorType='SECURE'>\r\n        <ParameterDefinitions>\r\n          <ParameterDefinition Name='pinMinLength' IsEnrollment='true' Type='NUMERIC' Default='4' Min='4' Max='10' />\r\n          <ParameterDefinition Name='pinMinUnique' IsEnrollment='true' Type='NUMERIC' Default='3' Min='1' Max='10' />\r\n          <ParameterDefinition Name='pinCacheTimeout' IsEnrollment='true' Type='NUMERIC' Default='0' Min='0' Max='35791394' />\r\n          <ParameterDefinition Name='appletId' IsEnrollment='true' Type='TEXT' Default='6b68cce256ec4b18984ed8d39b78758f' Min='32' Max='32' />\r\n        </ParameterDefinitions>\r\n      </FactorDefinition>\r\n    </FactorDefinitions>\r\n  </Definitions>\r\n  <Declarations>\r\n    <FactorDeclarations>\r\n      <FactorDeclaration Name='DP_Password' DefinitionName='DP_Password'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='DP_Fingerprint' DefinitionName='DP_Fingerprint'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='DP_SmartCard' DefinitionName='DP_SmartCard'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='DP_ContactlessCard' DefinitionName='DP_ContactlessCard'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='DP_ProximityCard' DefinitionName='DP_ProximityCard'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='DP_RSA' DefinitionName='DP_RSA'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='SecureBT' DefinitionName='SecureBT'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='SecureFP' DefinitionName='SecureFP'>\r\n        <ParameterInstances />\r\n      </FactorDeclaration>\r\n      <FactorDeclaration Name='PTD_PIN' DefinitionName='PtdFactor'>\r\n        <ParameterInstances>\r\n          <ParameterInstance DefinitionName='pinMinLength' Value='4' />\r\n          <ParameterInstance DefinitionName='pinMinUnique' Value='3' />\r\n          <ParameterInstance DefinitionName='pinCacheTimeout' Value='0' />\r\n          <ParameterInstance DefinitionName='appletId' Value='6b68cce256ec4b18984ed8d39b78758f' />\r\n        </ParameterInstances>\r\n      </FactorDeclaration>\r\n    </FactorDeclarations>\r\n    <PolicyInstances>\r\n      <PolicyInstance PolicyId='2.57.1.37.58.67.99'>\r\n        <FactorSets>\r\n          <FactorSet>\r\n            <FactorInstances>\r\n              <FactorInstance DeclarationName='DP_Fingerprint' Condition='true'>\r\n                <ParameterInstances />\r\n              </FactorInstance>\r\n              <FactorInstance DeclarationName='PTD_PIN' Condition='true'>\r\n                <ParameterInstances />\r\n              </FactorInstance>\r\n            </FactorInstances>\r\n            <Continuous ForceContinuous='false' DisconnectCheck='0' ReconnectCheck='0' />\r\n          </FactorSet>\r\n          <FactorSet>\r\n            <FactorInstances>\r\n              <FactorInstance DeclarationName='DP_RSA' Condition='true'>\r\n                <ParameterInstances />\r\n              </FactorInstance>\r\n            </FactorInstances>\r\n            <Continuous ForceContinuous='false' DisconnectCheck='0' ReconnectCheck='0' />\r\n          </FactorSet>\r\n        </FactorSets>\r\n      </PolicyInstance>\r\n      <PolicyInstance PolicyId='2.57.1.37.56.65.88'>\r\n        <FactorSets>\r\n          <FactorSet>\r\n            <FactorInstances>\r\n              <FactorInstance DeclarationName='DP_Fingerprint' Condition='true'>\r\n                <ParameterInstances />\r\n              </FactorInstance>\r\n              <FactorInstance DeclarationName='PTD_PIN' Condition='true'>\r\n                <ParameterInstances />\r\n              </FactorInstance>\r\n            </FactorInstances>\r\n            <Continuous ForceContinuous='false' DisconnectCheck='0' ReconnectCheck='0' />\r\n          </FactorSet>\r\n          <FactorSet>\r\n            <FactorInstances>\r\n              <FactorInstance DeclarationName='DP_RSA' Condition='true'>\r\n                <ParameterInstances />\r\n              </FactorInstance>\r\n            </FactorInstances>\r\n            <Continuous ForceContinuous='false' DisconnectCheck='0' ReconnectCheck='0' />\r\n          </FactorSet>\r\n        </FactorSets>\r\n      </PolicyInstance>\r\n    </PolicyInstances>\r\n  </Declarations>\r\n</PolicySpecification>";
            // The XML policy text goes in as a single string value under IA. Nothing here parses
            // or validates it, so it is handed on exactly as written, with its CRLF escapes and
            // single-quoted attributes.
            policyInput.Add("IA", IA);

            // CREATE sends every key above, including the long IA document, on either identity
            // path.
            if (pluginOperation == PluginOperation.CREATE)
            {
                // Input for create client security policy is passed through ConfigurationBaselineProperties object
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.CLIENT_SECURITY_POLICY, configurationBaselineProperties, policyInput);
                // Input for create client security policy is passed through ConfigurationItem object
                else
                    mikCore.CreatePolicy(FeatureType.CLIENT_SECURITY_POLICY, (BaselineConfigurationItem)configurationItem, policyInput);
            }
            //Modify the policy which has been created above (single property modification)
            else if (pluginOperation == PluginOperation.EDIT)
            {
                //modify the SpareKeyOnWindowsLogonEnabled(Advanced Settings) as an example
                if (policyInput["SpareKeyOnWindowsLogonEnabled"].Equals("True"))
                {
                    // Trace: the fill stored True, so the comparison matches and EDIT sends False.
                    // A lower-case true would not match and would be replaced by True instead.
                    policyInput["SpareKeyOnWindowsLogonEnabled"] = "False";
                }
                else
                {
                    // Any value other than exactly True is replaced with True.
                    policyInput["SpareKeyOnWindowsLogonEnabled"] = "True";
                }

                // The IA text and all other settings are resent unchanged with the one flipped
                // key.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.CLIENT_SECURITY_POLICY, configurationBaselineProperties, policyInput);
                else
                    mikCore.ModifyPolicy(FeatureType.CLIENT_SECURITY_POLICY, (BaselineConfigurationItem)configurationItem, policyInput);
            }
            //Deploy to a collection
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy sends only the identity and the collection name, so none of the
                // authentication settings above are involved.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configurationItem, sCollectionName);

            }
        }
        /**
         * Test Case 6. --> Power Mgmt Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManagePowerMgmtPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Dictionary to store input properties of the policy
            Dictionary<string, object> policyInput = new Dictionary<string, object>();

            // TestCase: Create Power Mgmt Policy from BaseLine
            // Get the actual configuration baseline from SCCM
            ConfigurationItem configurationItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Null guard on the lookup, as in the other helpers; a missing baseline prints a line
            // and returns.
            if (configurationItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }

            //Object of ConfigurationBaselineProperties, used only in create/ modify single property/ deploy phases
            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configurationItem.Name;
            configurationBaselineProperties.UniqueID = configurationItem.ModelName;

            // Unmanage and PeakPower are the only keys added before the dispatch, so CREATE sends
            // just these two.
            policyInput.Add("Unmanage", "False");

            // Peak Power (this was in the Peak Power Setting had to export this section from the property sheet used)
            string peakPower = "{\"PeakShiftTimeSpans\":{\"Sunday\":{\"StartTime\":\"13:01\",\"StopTime\":\"14:05\"},\"Monday\":null,\"Tuesday\":null,\"Wednesday\":null,\"Thursday\":null,\"Friday\":null,\"Saturday\":null},\"ShiftToACPower\":\"14\"}";
            // PeakPower holds JSON text as a plain string. Sunday has one span from 13:01 to
            // 14:05, the other six days are null, and ShiftToACPower is the string 14 rather than
            // a number. Nothing here parses it.
            policyInput.Add("PeakPower", peakPower);

            // Dispatches with POWER_MGMT_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                // Input for create power mgmt policy is passed through ConfigurationBaselineProperties object
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.POWER_MGMT_POLICY, configurationBaselineProperties, policyInput);
                // Input for create power mgmt policy is passed through ConfigurationItem object
                else
                    mikCore.CreatePolicy(FeatureType.POWER_MGMT_POLICY, (BaselineConfigurationItem)configurationItem, policyInput);
            }
            //Modify the policy which has been created above (single property modification)
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // The indexer inserts Screensaver as a new key because the fill never added it.
                // Unlike Add, it would not throw if the key already existed. EDIT therefore sends
                // three keys where CREATE sent two.
                policyInput["Screensaver"] = "Yes";

                // The modify request carries Unmanage, PeakPower and the new Screensaver key.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.POWER_MGMT_POLICY, configurationBaselineProperties, policyInput);
                else
                    mikCore.ModifyPolicy(FeatureType.POWER_MGMT_POLICY, (BaselineConfigurationItem)configurationItem, policyInput);
            }
            //Deploy to a collection
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configurationItem, sCollectionName);
            }
        }
        /**
         * Test Case 7. --> BCU Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageBCUPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
        }
        /**
         * Test Case 8. --> BIOS Password Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageBIOSPasswordPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
        }
        /**
         * Test Case 9. --> SureView Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageSureViewPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for SureView
            Dictionary<string, object> SureViewPolicyDictInput = new Dictionary<string, object>();
            // A fixed plain-text value stored under withPassword. Unlike the P21, platform
            // recovery and HEP helpers, this helper does not Base64-encode it first.
            string withPassword = "test1234";

            #region IntilizeMIKCore, GetConfiguration Item, etc
            // TestCase: Create SureView Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Null guard on the lookup. It returns before the properties object and the settings
            // are built.
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }
            #endregion IntilizeMIKCore, GetConfiguration Item, etc

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // Configuration Authentication
            SureViewPolicyDictInput.Add("withPassword", withPassword);

            SureViewPolicyDictInput.Add("Unmanage", "False");

            // Property-1 is the single feature setting. EDIT overwrites it without reading it
            // first.
            SureViewPolicyDictInput.Add("Property-1", "Enable");



            // Dispatches with SURE_VIEW_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.SURE_VIEW_POLICY, configurationBaselineProperties, SureViewPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.SURE_VIEW_POLICY, (BaselineConfigurationItem)configItem, SureViewPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // Unlike the flip in the SureStart or Device Guard helpers, this assigns Disable
                // outright, so EDIT always sends Disable whatever the fill held.
                SureViewPolicyDictInput["Property-1"] = "Disable";

                // The modify request repeats withPassword and Unmanage unchanged alongside the
                // overwritten Property-1.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.SURE_VIEW_POLICY, configurationBaselineProperties, SureViewPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.SURE_VIEW_POLICY, (BaselineConfigurationItem)configItem, SureViewPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 10. --> Velocity Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageVelocityPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for Velocity
            Dictionary<string, object> VelocityPolicyDictInput = new Dictionary<string, object>();

            #region IntilizeMIKCore, GetConfiguration Item, etc
            // TestCase: Create Velocity Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Null guard on the lookup, returning before the two-key dictionary is filled.
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }
            #endregion IntilizeMIKCore, GetConfiguration Item, etc

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // No password key is added for this feature, so the dictionary holds only Unmanage and
            // Property-1.
            VelocityPolicyDictInput.Add("Unmanage", "False");

            #region Password Protection: Add Toggle button for "Enable" 
            VelocityPolicyDictInput.Add("Property-1", "Enable");
            #endregion Password Protection: Add Toggle button for "Enable" 

            // Dispatches with VELOCITY_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.VELOCITY_POLICY, configurationBaselineProperties, VelocityPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.VELOCITY_POLICY, (BaselineConfigurationItem)configItem, VelocityPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // An unconditional overwrite: EDIT always sends Disable for Property-1, with
                // Unmanage unchanged.
                VelocityPolicyDictInput["Property-1"] = "Disable";

                // Same identity choice as CREATE, so a modify on the else path needs the item to
                // be a BaselineConfigurationItem as well.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.VELOCITY_POLICY, configurationBaselineProperties, VelocityPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.VELOCITY_POLICY, (BaselineConfigurationItem)configItem, VelocityPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 11. --> Conferencing Keyboard Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageConferencingKeyboardPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for Conferencing Keyboard
            Dictionary<string, object> ConferencingKeyboardPolicyDictInput = new Dictionary<string, object>();

            #region IntilizeMIKCore, GetConfiguration Item, etc
            // TestCase: Create Conferencing Keyboard Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Null guard on the lookup, returning before the two-key dictionary is filled.
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }
            #endregion IntilizeMIKCore, GetConfiguration Item, etc

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // As with Velocity, no password key is added, so the only keys are Unmanage and
            // Property-1.
            ConferencingKeyboardPolicyDictInput.Add("Unmanage", "False");

            #region Enable Secure Keyboard: Add Toggle button for "Enable" 
            ConferencingKeyboardPolicyDictInput.Add("Property-1", "Enable");
            #endregion Enable Secure Keyboard: Add Toggle button for "Enable" 

            // Dispatches with CONFERENCING_KEYBOARD_POLICY as the feature type for create and
            // modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.CONFERENCING_KEYBOARD_POLICY, configurationBaselineProperties, ConferencingKeyboardPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.CONFERENCING_KEYBOARD_POLICY, (BaselineConfigurationItem)configItem, ConferencingKeyboardPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // Assigns Disable regardless of the current value, so every EDIT call sends the
                // same setting.
                ConferencingKeyboardPolicyDictInput["Property-1"] = "Disable";

                // The modify request carries both keys, with Property-1 now Disable.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.CONFERENCING_KEYBOARD_POLICY, configurationBaselineProperties, ConferencingKeyboardPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.CONFERENCING_KEYBOARD_POLICY, (BaselineConfigurationItem)configItem, ConferencingKeyboardPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 12. --> Audio Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageAudioPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for Audio
            Dictionary<string, object> AudioPolicyDictInput = new Dictionary<string, object>();

            #region IntilizeMIKCore, GetConfiguration Item, etc
            // TestCase: Create Audio Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Null guard on the lookup, returning before the two-key dictionary is filled.
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }
            #endregion IntilizeMIKCore, GetConfiguration Item, etc

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // The dictionary holds only Unmanage and Property-1 for this feature.
            AudioPolicyDictInput.Add("Unmanage", "False");

            #region Enable Secure Audio: Add Toggle button for "Enable" 
            AudioPolicyDictInput.Add("Property-1", "Enable");
            #endregion Enable Secure Audio: Add Toggle button for "Enable" 

            // Dispatches with AUDIO_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.AUDIO_POLICY, configurationBaselineProperties, AudioPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.AUDIO_POLICY, (BaselineConfigurationItem)configItem, AudioPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // Assigns Disable without checking the current value.
                AudioPolicyDictInput["Property-1"] = "Disable";

                // Same identity choice as CREATE; the cast on the else path has the same
                // InvalidCastException rule.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.AUDIO_POLICY, configurationBaselineProperties, AudioPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.AUDIO_POLICY, (BaselineConfigurationItem)configItem, AudioPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 13. --> P21 Provision Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageP21ProvisionPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for P21 Provision
            Dictionary<string, object> P21ProvisionPolicyDictInput = new Dictionary<string, object>();
            // The literal is fed into the encoding below, and the variable is then overwritten
            // with the encoded text. Its plain form is used only once.
            string withPasswordPlainText = "test123$";            

            // password has special characters, which would be lost when converting the cmd line to args
            byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(withPasswordPlainText);
            // Encoding is UTF-8 first, then Base64. An 8-character ASCII input gives 8 bytes,
            // which encode to 12 characters ending in one = pad, since 8 bytes fill two 3-byte
            // groups with 2 bytes left over. The output uses only letters, digits, +, / and =.
            withPasswordPlainText = Convert.ToBase64String(encodedBytes);

            // The lookup comes after the encoding here, so the encoding runs even when the
            // baseline turns out to be missing and the method returns.
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // Despite the key name, the value stored is the Base64 text computed above, not the
            // literal.
            P21ProvisionPolicyDictInput.Add("withPasswordPlainText", withPasswordPlainText);
            // Stored as a boxed P21Commands enum value, not a string, which is one reason the
            // dictionary's value type is object.
            P21ProvisionPolicyDictInput.Add("P21CommandType", P21Commands.INITIAL_PROVISION);//P21CommandType:P21Commands
            // SigningKeyPath and KEKeyCertificatePath are fixed absolute file paths, passed as
            // strings.
            P21ProvisionPolicyDictInput.Add("SigningKeyPath", @"C:\Users\Administrator\Downloads\Certificates\P21\SK.pfx");
            P21ProvisionPolicyDictInput.Add("KEKeyCertificatePath", @"C:\Users\Administrator\Downloads\Certificates\P21\KEK.pfx");


            // Dispatches with P21_PROVISION_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.P21_PROVISION_POLICY, configurationBaselineProperties, P21ProvisionPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.P21_PROVISION_POLICY, (BaselineConfigurationItem)configItem, P21ProvisionPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // The fill never added AddPrinter, so the indexer inserts it. EDIT then sends the
                // encoded password, the command type, both paths and this new key.
                P21ProvisionPolicyDictInput["AddPrinter"] = "Disabled";

                // The modify request uses the same identity choice as CREATE.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.P21_PROVISION_POLICY, configurationBaselineProperties, P21ProvisionPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.P21_PROVISION_POLICY, (BaselineConfigurationItem)configItem, P21ProvisionPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name; the paths and
                // command type are not passed.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 14. --> Platform Recovery Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManagePlatformRecoveryPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for Platform Recovery
            Dictionary<string, object> PlatformRecoveryPolicyDictInput = new Dictionary<string, object>();
            // Same literal as in the P21 helper, fed into the same UTF-8 then Base64 step.
            string withPasswordPlainText = "test123$";
            byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(withPasswordPlainText);
            // Gives the same 12-character Base64 string as the P21 helper, since the input and the
            // encoding are identical.
            withPasswordPlainText = Convert.ToBase64String(encodedBytes);

            // The lookup follows the encoding, so a missing baseline returns after the password
            // has already been encoded.
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // The Base64 text, not the literal, goes under withPasswordPlainText.
            PlatformRecoveryPolicyDictInput.Add("withPasswordPlainText", withPasswordPlainText);
            PlatformRecoveryPolicyDictInput.Add("PlatformRecovery", "Enable");//PlatformRecovery:Enable/Disable
            // Members of PRRecoveryEnvironmentLocation and PRRecoveryImageLocation are stored
            // boxed as object, alongside plain strings in the same dictionary.
            PlatformRecoveryPolicyDictInput.Add("RecoveryEnvironmentLocation", PRRecoveryEnvironmentLocation.HP);//RecoveryEnvironmentLocation:PRRecoveryEnvironmentLocation
            PlatformRecoveryPolicyDictInput.Add("RecoveryImageLocation", PRRecoveryImageLocation.CUSTOM);//RecoveryImageLocation:PRRecoveryImageLocation
            PlatformRecoveryPolicyDictInput.Add("CustomRecoveryLocation", "");//CustomRecoveryLocation:""
            PlatformRecoveryPolicyDictInput.Add("CustomRecoveryEnvironmentLocation", "");//CustomRecoveryEnvironmentLocation:""
            PlatformRecoveryPolicyDictInput.Add("Username", "");//Username:""
            PlatformRecoveryPolicyDictInput.Add("Password", "");//Password:""
            // A fixed absolute path to a key file, passed as a string.
            PlatformRecoveryPolicyDictInput.Add("CustomKeyForRecoveryPath", @"C:\Users\Administrator\Downloads\Certificates\O1505876_recovery_public.pem");
            PlatformRecoveryPolicyDictInput.Add("SchedulePlatformRecovery", "Enable");//SchedulePlatformRecovery:Enable/Disable
            // Together with Hour 08 and Minute 50 below, this gives a Tuesday 08:50 schedule under
            // the mapping in the trailing comment.
            PlatformRecoveryPolicyDictInput.Add("DayOfTheWeek", "2");//DayOfTheWeek:0/1/2/3/4/5/6/7 (Sun=0; Monday=1; Tuesday=2; Wednesday=3; Thursday=4; Friday=5; Saturday=6; Every-day=7;)
            // Hour keeps its leading zero because it is a string, not a number.
            PlatformRecoveryPolicyDictInput.Add("Hour", "08");//Hour:0/1/2/..23
            PlatformRecoveryPolicyDictInput.Add("Minute", "50");//Minute:0/1/2/..59

            // Dispatches with PLATFORM_RECOVERY_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.PLATFORM_RECOVERY_POLICY, configurationBaselineProperties, PlatformRecoveryPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.PLATFORM_RECOVERY_POLICY, (BaselineConfigurationItem)configItem, PlatformRecoveryPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // Overwritten with Disable unconditionally. The day and time keys stay in the
                // dictionary and are still sent.
                PlatformRecoveryPolicyDictInput["SchedulePlatformRecovery"] = "Disable";

                // The modify request repeats every other key unchanged, including the enum values
                // and the key path.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.PLATFORM_RECOVERY_POLICY, configurationBaselineProperties, PlatformRecoveryPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.PLATFORM_RECOVERY_POLICY, (BaselineConfigurationItem)configItem, PlatformRecoveryPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 15. --> HEP Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageHEPPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for HEP
            Dictionary<string, object> HEPPolicyDictInput = new Dictionary<string, object>();
            // Same literal and the same UTF-8 then Base64 step as the P21 and platform recovery
            // helpers.
            string withPasswordPlainText = "test123$";
            byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(withPasswordPlainText);
            withPasswordPlainText = Convert.ToBase64String(encodedBytes);

            // Null guard on the lookup, reached after the encoding has already run.
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // As in the other encoded helpers, the value stored under withPasswordPlainText is the
            // Base64 text.
            HEPPolicyDictInput.Add("withPasswordPlainText", withPasswordPlainText);
            HEPPolicyDictInput.Add("HardwareEnforcedPersistence", "Enable");//HardwareEnforcedPersistence:{Enable/Disable}
            // Manifest is short literal text here. EDIT replaces it with a different literal.
            HEPPolicyDictInput.Add("Manifest", "Test Manifest Data");//Manifest:""

            // Dispatches with HEP_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.HEP_POLICY, configurationBaselineProperties, HEPPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.HEP_POLICY, (BaselineConfigurationItem)configItem, HEPPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // Overwritten without reading the old value. The other two keys go with it
                // unchanged.
                HEPPolicyDictInput["Manifest"] = "Test Manifest Data Modified";

                // Same identity choice as CREATE, with the same cast rule on the else path.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.HEP_POLICY, configurationBaselineProperties, HEPPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.HEP_POLICY, (BaselineConfigurationItem)configItem, HEPPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }
        /**
         * Test Case 16. --> SureClick Feature Policy ((create, modify, deploy)1. Create 2. Modify --> Only modify one property submit 3. Deploy)
        */
        private static void ManageSureClickPolicy(MIKCore mikCore, string configurationBaseline, PluginOperation pluginOperation, BaselineInputType baselineInputType, string sCollectionName = "")
        {
            // Create the input PolicyDictionaryInput for SureClick
            Dictionary<string, object> SureClickPolicyDictInput = new Dictionary<string, object>();
            // A plain-text value stored under withPassword without encoding, as in the SureView
            // helper.
            string withPassword = "test1234";

            #region IntilizeMIKCore, GetConfiguration Item, etc
            // TestCase: Create SureClick Policy from BaseLine
            ConfigurationItem configItem = mikCore.GetConfigurationItem(configurationBaseline);
            // Null guard on the lookup, returning before the dictionary is filled.
            if (configItem == null)
            {
                Console.WriteLine("Invalid configuration item");
                return;
            }
            #endregion IntilizeMIKCore, GetConfiguration Item, etc

            ConfigurationBaselineProperties configurationBaselineProperties = new ConfigurationBaselineProperties();
            configurationBaselineProperties.Name = configItem.Name;
            configurationBaselineProperties.UniqueID = configItem.ModelName;

            // Configuration Authentication
            SureClickPolicyDictInput.Add("withPassword", withPassword);

            SureClickPolicyDictInput.Add("Unmanage", "False");

            // Property-1 is the single feature setting, which EDIT overwrites.
            SureClickPolicyDictInput.Add("Property-1", "Enable");



            // Dispatches with SURE_CLICK_POLICY as the feature type for create and modify.
            if (pluginOperation == PluginOperation.CREATE)
            {
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.CreatePolicy(FeatureType.SURE_CLICK_POLICY, configurationBaselineProperties, SureClickPolicyDictInput);
                else
                    mikCore.CreatePolicy(FeatureType.SURE_CLICK_POLICY, (BaselineConfigurationItem)configItem, SureClickPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.EDIT)
            {
                // Assigns Disable regardless of the current value, so every EDIT call sends the
                // same three keys.
                SureClickPolicyDictInput["Property-1"] = "Disable";

                // The modify request repeats withPassword and Unmanage unchanged.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.ModifyPolicy(FeatureType.SURE_CLICK_POLICY, configurationBaselineProperties, SureClickPolicyDictInput);
                else
                    mikCore.ModifyPolicy(FeatureType.SURE_CLICK_POLICY, (BaselineConfigurationItem)configItem, SureClickPolicyDictInput);
            }
            else if (pluginOperation == PluginOperation.DEPLOY)
            {
                // Deploy uses only the baseline identity and the collection name.
                if (baselineInputType == BaselineInputType.BASELINE_PROPERTY)
                    mikCore.DeployPolicy(configurationBaselineProperties, sCollectionName);
                else
                    mikCore.DeployPolicy((BaselineConfigurationItem)configItem, sCollectionName);
            }
        }

        /**
         * Create, delete Audit Inventory
        */
        private static void CreateAuditLogInventory(MIKCore mikCore)
        {
            // Collection names for the deploy call. This list holds one fixed entry.
            List<string> ListName = new List<string>();
            ListName.Add("Windows 8.1");

            // The create call comes first, so the deploy that follows acts on an inventory this
            // method has just asked the library to create.
            mikCore.CreateHardwareInventory(HardwareInventoryFeatureType.SS_AUDIT_LOG, true);
            // Deploy takes the same feature type and the list. The true here is the flag that the
            // delete helper passes as false.
            mikCore.DeployHardwareInventory(HardwareInventoryFeatureType.SS_AUDIT_LOG, ListName, true);
        }
        /// <summary>
        /// Reverses the audit log deployment by calling DeployHardwareInventory with false for the
        /// same one-entry list. It makes no create call.
        /// </summary>
        private static void DeleteAuditLogInventory(MIKCore mikCore)
        {
            List<string> ListName = new List<string>();
            ListName.Add("Windows 8.1");            
            // Uses the same single collection name as CreateAuditLogInventory, so both calls act
            // on the same list.
            mikCore.DeployHardwareInventory(HardwareInventoryFeatureType.SS_AUDIT_LOG, ListName, false);
        }

        /**
         *  Create, delete HP IPM log
        */
        private static void CreateIPMLogInventory(MIKCore mikCore)
        {
            // Builds the same one-entry collection list as the audit log helpers.
            List<string> ListName = new List<string>();
            ListName.Add("Windows 8.1");

            // Creates the IPM_PLUS_LOG inventory before deploying it, the same ordering as the
            // audit log helper.
            mikCore.CreateHardwareInventory(HardwareInventoryFeatureType.IPM_PLUS_LOG, true);
            // Deploys to the one listed collection with the flag set to true.
            mikCore.DeployHardwareInventory(HardwareInventoryFeatureType.IPM_PLUS_LOG, ListName, true);
        }
        /// <summary>
        /// The counterpart of CreateIPMLogInventory. It passes false for the same feature type and
        /// the same one-entry list, and makes no create call.
        /// </summary>
        private static void DeleteIPMLogInventory(MIKCore mikCore)
        {
            List<string> ListName = new List<string>();
            ListName.Add("Windows 8.1");
            // Matches the create helper's list exactly, so the false call targets the same
            // collection.
            mikCore.DeployHardwareInventory(HardwareInventoryFeatureType.IPM_PLUS_LOG, ListName, false);
        }

        /// <summary>
        /// Calls the library's CheckForP21KEKKey. Nothing is printed or returned to the caller.
        /// </summary>
        private static void CheckForP21KEKKey(MIKCore mikCore)
        {
            // The MIKResult lands in a local and goes no further.
            MIKResult mikResult = mikCore.CheckForP21KEKKey();
        }

        /// <summary>
        /// Loads an RSA key pair through RsaKeyHelper.keyFactory from a fixed file path and prints
        /// INVALID_CERTIFICATE when no key pair comes back. Its only output is to the console,
        /// since it returns void.
        /// </summary>
        private static void IsCertificateValid(MIKCore mikCore)
        {
            // The path is a fixed absolute string, and the check below treats a null result as an
            // invalid certificate.
            IRsaKey keypair = RsaKeyHelper.keyFactory(@"C:\Users\Administrator\Downloads\Certificates\P21\KEK.pfx");
            // This guard must come before the modulus call, which would otherwise dereference a
            // null key pair.
            if (keypair == null)
            {
                // Console.WriteLine prints the value's text form, then the method returns before
                // touching the key.
                System.Console.WriteLine(MIKResult.INVALID_CERTIFICATE);
                return;
            }
            // modulus() returns the key's modulus as a byte array. This runs only when a key pair
            // was loaded.
            byte[] modulus = keypair.modulus();
            // Writes only a line terminator; the modulus bytes are not printed.
            System.Console.WriteLine();
        }
    }
}
