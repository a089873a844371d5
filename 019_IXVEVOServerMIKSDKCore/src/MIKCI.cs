/*
 * Manages Configuration Manager compliance settings through the management provider and DCM SDK:
 * it switches the client agent on or off, builds configuration items from a plugin's property
 * dictionary, groups them into baselines, assigns baselines to collections, and reads property
 * values back out of stored rules. Each entry in a plugin's dictionary becomes one setting and one
 * compliance rule, and the rule's name is later the key for reading the value back. Most public
 * methods first check the connection flag on the shared MIKSCCM object and open their own DCM
 * connection per call. Baseline parameters are dynamic and are dispatched by runtime type name: a
 * plain name string, a BaselineConfigurationItem, or a ConfigurationBaselineProperties, which is
 * turned into a baseline by splitting its UniqueID. A typical flow is CreatePolicy, then
 * DeployPolicy, with ModifyPolicy taking the ConfigurationItemInfo found by
 * GetSpecificConfigurationItemFromBaseline.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
    using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
    using Microsoft.ConfigurationManagement.ManagementProvider;
    using Microsoft.SystemsManagementServer.DesiredConfigurationManagement;
    using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
    using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
    using System;
    using System.Collections.Generic;
    using System.Management;
    using IXVEVO.Server.MIK.Common;
    using IXVEVO.Server.MIK.Logger;
    using System.ComponentModel;
    using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;

    /// <summary>
    /// Receives the same MIKSCCM instance as its base class and keeps its own reference for
    /// connection checks, queries and DCM connections.
    /// </summary>
    public class MIKCI : MIKClientSettings
    {
        #region Variable Declarations
        /// <summary>
        /// Static, so all instances share one logger; every constructor call reassigns it from
        /// LogService.GetInstance.
        /// </summary>
        private static ILogger log;
        /// <summary>
        /// Source of the m_bIsConnected flag, the connection manager and RunQuery; nearly every
        /// method goes through it before doing work.
        /// </summary>
        private MIKSCCM m_MIKSCCM;
        #endregion

        #region Constructors
        public MIKCI(MIKSCCM mikSCCM) : base(mikSCCM)
        {
            // The logger is assigned here rather than in a static initializer, so it is only
            // available once at least one instance has been constructed.
            log = LogService.GetInstance();
            m_MIKSCCM = mikSCCM;
        }
        #endregion

        #region SCCM DCM Configuration Management

        // To enable or disable DCM client agent from client side
        public IXVEVO.Server.MIK.Common.ReturnType EnableDisableDCMClientAgent(string sSiteCode, ComplianceSettingStatus enableDisableFlag)
        {
            // Without a live connection nothing is attempted; the caller gets ERROR and the agent
            // settings are left untouched.
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();

            if (enableDisableFlag == ComplianceSettingStatus.DISABLE)
            {
                log.Info("Disabling the Compliance Settings Client Agent");
            }
            else
            {
                log.Info("Enabling the Compliance Settings Client Agent");
            }
            try
            {
                // Two component instances are updated, FileType 1 and FileType 2 for the given
                // site code, and both receive the same Flags value.
                for (int action = 1; action <= 2; action++)
                {
                    // The site code is inserted verbatim between quotes in the instance path; the
                    // other key values are fixed.
                    String path = String.Format("SMS_SCI_ClientComp.FileType={0},ItemType='Client Component',SiteCode='{1}',ItemName='Configuration Management Agent'", action, sSiteCode);
                    IResultObject sciClientCompObj = oConnMngr.GetInstance(path);
                    ComplianceSettingStatus status = enableDisableFlag;
                    // ToString("D") writes the enum's underlying integer rather than its member
                    // name, so a member whose value is 3 is stored as "3".
                    sciClientCompObj["Flags"].StringValue = status.ToString("D");
                    // Each instance is saved as soon as it is changed, so if the second Put
                    // throws, the first instance keeps its new Flags value.
                    sciClientCompObj.Put();
                }
                return IXVEVO.Server.MIK.Common.ReturnType.SUCCESS;
            }
            catch (SmsException error)
            {
                // Only SmsException is caught here; any other exception type propagates to the
                // caller.
                log.Error("Exception occurred while enabling/disabling configuration management hardware inventory client agent", error);
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }
        }

        // To create Configuration Item
        public ConfigurationItem CreateConfigurationItem(string configurationItemName, MIKPlugin mikPlugin)
        {
            // The same entry-log line appears at the top of most methods and uses reflection to
            // print the current method's name.
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                // A null return covers both the missing connection and every exception below, so
                // callers cannot tell the two cases apart.
                return null;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            ConfigurationItem configurationItem = null;
            try
            {
                // A new ConsoleDcmConnection is built on every call from the current connection
                // manager; no DCM connection is cached on the instance.
                IDcmStoreConnection conn = new ConsoleDcmConnection(oConnMngr, null);
                // The new item is created with the Application type, which is also the type used
                // later when baselines reference it.
                configurationItem = ConfigurationItem.CreateNew(conn, ConfigurationItemType.Application);
                configurationItem.Name = configurationItemName;

                // Each dictionary entry adds one setting and, when a rule can be built, one rule
                // to the in-memory item; entries of unrecognized setting types add nothing.
                foreach (var settingPair in mikPlugin.ciPropertiesDictionary)
                {
                    CreateSettingAndComplianceRule(ref configurationItem, settingPair);
                }

                // The applicability condition is attached after the settings and rules, and before
                // the item is stored.
                PlatformApplicabilityConditionRule platformApplicabilityConditionRule = GeneratePlatformApplicabilityConditionRule();
                configurationItem.PlatformApplicabilityCondition = platformApplicabilityConditionRule;

                // Storing happens last, so an exception thrown while building settings or rules
                // leaves nothing saved on the server.
                conn.StoreNewItem(configurationItem);
            }
            catch (Exception e1)
            {
                // Exceptions rethrown by CreateSettingAndComplianceRule end up here and turn into
                // a null return.
                log.Error($"Exception occurred", e1);
                return null;
            }

            return configurationItem;
        }

        // To create settings and compliance rule for CI
        private void CreateSettingAndComplianceRule(ref ConfigurationItem configurationItem, dynamic settingPair)
        {
            // The item is passed by ref, but the method only adds to its collections and never
            // replaces the reference.
            try
            {
                // Dispatch uses the short runtime type name of the entry's ciSetting, so a type
                // with a different name falls through both branches and the entry is skipped
                // without a log line.
                if (settingPair.Value.ciSetting.GetType().Name.Equals("WQLCISetting"))
                {
                    // The dynamic value is converted to the matching generic CIProperty; if it is
                    // not that type, the exception reaches the catch below and is rethrown.
                    CIProperty<WQLCISetting> ciProperty = settingPair.Value;
                    WQLCISetting ciSetting = ciProperty.ciSetting.GetCISetting;
                    CIComplianceRule ciComplianceRule = ciProperty.ciComplianceRule;

                    // The WMI setting copies its data type, class, namespace, property and display
                    // name from the plugin's setting description.
                    WqlQuerySetting wqlQuerySetting = new WqlQuerySetting(configurationItem);
                    wqlQuerySetting.SettingDataType = ciSetting.dataType;
                    wqlQuerySetting.WqlClass = ciSetting.providerClassName;
                    wqlQuerySetting.WqlNamespace = ciSetting.providerNamespace;
                    wqlQuerySetting.WqlProperty = ciSetting.providerProperty;
                    wqlQuerySetting.Name = ciSetting.settingName;

                    // Adding setting to wmi config setting collection
                    configurationItem.Settings.ChildSimpleSettings.Add(wqlQuerySetting);

                    // Compliance Rule
                    Rule rule = CreateComplianceRule(configurationItem, wqlQuerySetting, ciProperty);
                    // A null rule leaves the setting already added to the item; the method returns
                    // without a rule for it and without throwing.
                    if (rule == null)
                    {
                        log.Error("Unable to create compliance rule");
                        return;
                    }
                    // The rule is added only after its setting is in ChildSimpleSettings, because
                    // the rule refers to that setting's logical name.
                    configurationItem.Rules.Add(rule);
                }
                else if (settingPair.Value.ciSetting.GetType().Name.Equals("ScriptCISetting"))
                {
                    // Script settings follow the same steps as the WMI branch, but carry discovery
                    // and remediation scripts instead of a WMI query.
                    CIProperty<ScriptCISetting> ciProperty = settingPair.Value;
                    ScriptCISetting ciSetting = ciProperty.ciSetting.GetCISetting;
                    CIComplianceRule ciComplianceRule = ciProperty.ciComplianceRule;

                    // Data type and display name come from the plugin's script setting; the
                    // scripts are attached below.
                    ScriptSetting scriptSetting = new ScriptSetting(configurationItem);
                    scriptSetting.SettingDataType = ciSetting.dataType;
                    scriptSetting.Name = ciSetting.settingName;
                    // The discovery script is always marked as PowerShell, whatever the contents
                    // string holds.
                    ScriptDefinition discoveryScript = new ScriptDefinition();
                    discoveryScript.ScriptLanguage = ScriptingLanguage.PowerShell;
                    discoveryScript.Script = ciSetting.discoveryScriptContents;
                    scriptSetting.DiscoveryScript = discoveryScript;

                    // A remediation script object is always attached, even when its contents
                    // string is empty or null.
                    ScriptDefinition remediationScript = new ScriptDefinition();
                    remediationScript.ScriptLanguage = ScriptingLanguage.PowerShell;
                    remediationScript.Script = ciSetting.remediationScriptContents;
                    scriptSetting.RemediationScript = remediationScript;

                    // Adding setting to script configuration setting collection
                    configurationItem.Settings.ChildSimpleSettings.Add(scriptSetting);

                    // Compliance Rule
                    Rule rule = CreateComplianceRule(configurationItem, scriptSetting, ciProperty);
                    // As in the WMI branch, a missing rule leaves the setting in place and ends
                    // this entry without adding a rule.
                    if (rule == null)
                    {
                        log.Error("Unable to create compliance rule");
                        return;
                    }
                    // For script settings, the rule added here compares the script's discovered
                    // value against the plugin's compliant value.
                    configurationItem.Rules.Add(rule);
                }
            }
            catch (Exception e)
            {
                log.Error($"Exception occurred", e);
                // The exception is logged and rethrown, so CreateConfigurationItem returns null
                // and ModifyPolicy reports FAILED_TO_MODIFY_POLICY.
                throw;
            }
        }

        // To create rule
        private Rule CreateComplianceRule(ConfigurationItem configurationItem, SimpleSetting setting, dynamic ciProperty)
        {
            // Assigned in both recognized branches; the else branch returns before it could be
            // read unassigned.
            Annotation annotation;
            CIComplianceRule complianceRule = null;
            SettingReference lhs = null;
            // The same type-name dispatch as the caller picks the setting source type: WqlQuery
            // for WMI settings, Script for script settings.
            if (ciProperty.ciSetting.GetType().Name.Equals("WQLCISetting"))
            {
                CIProperty<WQLCISetting> ciProperty1 = ciProperty;
                WQLCISetting ciSetting = ciProperty1.ciSetting.GetCISetting;
                // The annotation uses the setting name as its display text and a fresh "ID-" plus
                // GUID string, so every call produces a different description.
                annotation = new Annotation(ciSetting.settingName, String.Format("ID-{0}", Guid.NewGuid()));
                complianceRule = ciProperty1.ciComplianceRule;
                // The left operand points at the setting through the item's scope, logical name
                // and version plus the setting's logical name, and always reads it as a String.
                lhs = new SettingReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName, configurationItem.Version,
                    setting.LogicalName, DataType.String, ConfigurationItemSettingSourceType.WqlQuery, true);
            }
            else if (ciProperty.ciSetting.GetType().Name.Equals("ScriptCISetting"))
            {
                CIProperty<ScriptCISetting> ciProperty1 = ciProperty;
                ScriptCISetting ciSetting = ciProperty1.ciSetting.GetCISetting;
                annotation = new Annotation(ciSetting.settingName, String.Format("ID-{0}", Guid.NewGuid()));
                complianceRule = ciProperty1.ciComplianceRule;
                lhs = new SettingReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName, configurationItem.Version,
                    setting.LogicalName, DataType.String, ConfigurationItemSettingSourceType.Script, true);
            }
            else
            {
                // Unrecognized setting types yield null, which the caller treats as "no rule" and
                // logs.
                return null;
            }

            // The compliant value is always turned into a string: 5 becomes "5", true becomes
            // "True", and null becomes an empty string.
            string compliantValue = string.Format("{0}", complianceRule.propertyValue);
            ConstantValue rhs = new ConstantValue(DataType.String);
            rhs.Value = compliantValue;
            // The comparison operator comes unchanged from the plugin's compliance rule, for
            // example Equals or OneOf.
            ExpressionOperator expressionOperator = complianceRule.expressionOperator;
            CustomCollection<ExpressionBase> operands = new CustomCollection<ExpressionBase>();
            // The setting reference goes in first and the constant second;
            // RetrieveConfigurationItemProperty relies on this order when it reads SecondOperand.
            operands.Add(lhs);
            operands.Add(rhs);
            Expression expression = new Expression(expressionOperator, operands);
            // A new GUID-based rule ID is generated on each call, so rebuilding rules in
            // ModifyPolicy gives them new IDs.
            string ruleID = String.Format("Rule_{0}", Guid.NewGuid());
            // Every generated rule uses Warning severity, whatever the plugin requests.
            Rule rule = new Rule(ruleID, NoncomplianceSeverity.Warning, annotation, expression);
            // The rule name is the complianceName from the plugin; property lookups such as the
            // "FeatureType" search match on this name.
            rule.Name = complianceRule.complianceName;
            // A setting that cannot be found on the client is reported as noncompliant instead of
            // being skipped.
            rule.MarkRuleNonCompliantWhenSettingIsMissing = true;
            return rule;
        }

        // This function is added to support backward compatibility after refactoring the class
        private MIKResult CreateConfigurationBaselineAndConfigurationItem(string configurationBaselineName, string configurationItemName, MIKPlugin mikPlugin)
        {
            // Creates both objects in one call; CreatePolicy uses it when the baseline is given
            // only by name.
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            try
            {
                IDcmStoreConnection conn = new ConsoleDcmConnection(oConnMngr, null);
                // Create Configuration Baseline
                BaselineConfigurationItem baseline = (BaselineConfigurationItem)ConfigurationItem.CreateNew(conn, ConfigurationItemType.Baseline);
                baseline.Name = configurationBaselineName;
                // The new baseline applies to all operating systems, and its item also carries a
                // Windows platform condition.
                baseline.ApplicableOnAllOperatingSystems = true;

                // Create Configuration Item
                ConfigurationItem ci = CreateConfigurationItem(configurationItemName, mikPlugin);

                // Add Configuration Item to Configuration Baseline
                ConfigurationItemReference rci = new ConfigurationItemReference(ci.AuthoringScopeId, ci.LogicalName, 0, ConfigurationItemType.Application);
                // The reference uses version 0 and the Application type, the same type
                // CreateConfigurationItem creates.
                baseline.RequiredItems.Add(rci);
                // If CreateConfigurationItem returned null, reading ci.AuthoringScopeId above
                // throws first and the catch returns FAILED with no baseline stored, although a
                // failure inside StoreNewItem of the item itself already logged its own error.
                conn.StoreNewItem(baseline);
            }
            catch (Exception e1)
            {
                log.Error($"Exception occurred", e1);
                return MIKResult.FAILED;
            }

            return MIKResult.SUCCESS;
        }

        // This function is added to support backward compatibility after refactoring the class
        private MIKResult GetConfigurationBaselineAndCreateConfigurationItem(BaselineConfigurationItem configurationBaseline, string configurationItemName, MIKPlugin mikPlugin)
        {
            // Counterpart of the method above for an existing baseline object: it adds a new item
            // to that baseline and stores the baseline again.
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            try
            {
                // This connection is used only to store the baseline; CreateConfigurationItem
                // opens its own connection for the item.
                IDcmStoreConnection conn = new ConsoleDcmConnection(oConnMngr, null);

                // Create Configuration Item
                ConfigurationItem ci = CreateConfigurationItem(configurationItemName, mikPlugin);

                // Add Configuration Item to Configuration Baseline
                ConfigurationItemReference rci = new ConfigurationItemReference(ci.AuthoringScopeId, ci.LogicalName, 0, ConfigurationItemType.Application);
                // The reference is added to the caller's baseline object, so that object keeps the
                // change even if storing it fails.
                configurationBaseline.RequiredItems.Add(rci);
                // StoreNewItem is called on a baseline that may already exist on the server, with
                // its enlarged RequiredItems.
                conn.StoreNewItem(configurationBaseline);
            }
            catch (Exception e1)
            {
                log.Error($"Exception occurred", e1);
                return MIKResult.FAILED;
            }

            return MIKResult.SUCCESS;
        }

        // To assign configuration baseline to a collection
        public MIKResult AssignConfigurationBaseline(dynamic configurationBaseline, string sCollectionID)
        {
            // The baseline may be a name string or a BaselineConfigurationItem; any other type
            // returns INVALID_BASELINE_NAME.
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            string configurationBaselineName = null;
            int configurationBaselineID = 0;
            // A name is looked up with isBaseline set, so only rows with CIType_ID = 2 can match,
            // and the first match supplies CI_ID.
            if (configurationBaseline.GetType().Name.Equals("String"))
            {
                // Policy name is sent
                configurationBaselineName = configurationBaseline;
                IResultObject baselineObj = GetConfigurationItemByName(configurationBaselineName, true);
                // A lookup that finds nothing yields ID 0, which is rejected just below.
                configurationBaselineID = (null == baselineObj) ? 0 : baselineObj["CI_ID"].IntegerValue;
            }
            else if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                // SCCM configuration object is sent
                configurationBaselineName = configurationBaseline.Name;
                // For a baseline object, the ID is found by display name together with its
                // ModelName, which narrows matches with the same display name.
                configurationBaselineID = GetConfigurationItemID(configurationBaselineName, configurationBaseline.ModelName);
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return MIKResult.INVALID_BASELINE_NAME;
            }
            // 0 is the "not found" value returned by every lookup used above.
            if (0 == configurationBaselineID)
            {
                log.Error("Unable to retrieve the configuration baseline's ID");
                return MIKResult.FAILED;
            }

            // Exactly one baseline ID is assigned per assignment object.
            int[] assignedCis = new int[1] { configurationBaselineID };
            try
            {
                // Only SmsException is caught around this block; other exception types propagate
                // to the caller.
                IResultObject newAssignment = oConnMngr.CreateInstance("SMS_BaselineAssignment");
                newAssignment["ApplyToSubTargets"].BooleanValue = false;
                newAssignment["AssignmentAction"].IntegerValue = 2;
                // The assignment is named after the baseline; DeployPolicy searches by this name
                // to avoid assigning the same baseline twice to a collection.
                newAssignment["AssignmentName"].StringValue = configurationBaselineName;
                newAssignment["AssignmentDescription"].StringValue = "MIK CI Deployment";
                newAssignment["DesiredConfigType"].IntegerValue = 1;
                newAssignment["DPLocality"].IntegerValue = 80;
                newAssignment["EvaluationSchedule"].StringValue = "0001200000100008";
                newAssignment["LogComplianceToWinEvent"].BooleanValue = true;
                newAssignment["NotifyUser"].BooleanValue = true;
                newAssignment["SendDetailedNonComplianceStatus"].BooleanValue = true;
                // The start time is the server's local current time in DMTF form, which matches
                // UseGMTTimes being false below.
                newAssignment["StartTime"].StringValue = ManagementDateTimeConverter.ToDmtfDateTime(DateTime.Now);
                newAssignment["SuppressReboot"].IntegerValue = 0;
                newAssignment["TargetCollectionID"].StringValue = sCollectionID;
                newAssignment["AssignedCIs"].IntegerArrayValue = assignedCis;
                newAssignment["UseGMTTimes"].BooleanValue = false;
                newAssignment["EnforcementEnabled"].BooleanValue = true;
                newAssignment["Enabled"].BooleanValue = true;
                newAssignment["OverrideServiceWindows"].BooleanValue = true;
                // Put creates the assignment on the site server; nothing is written before this
                // call.
                newAssignment.Put();
            }
            catch (SmsException e2)
            {
                log.Error("Failed to create new assignment", e2);
                return MIKResult.FAILED;
            }

            return MIKResult.SUCCESS;
        }

        // To create configuration baseline
        public MIKResult CreateConfigurationBaseline(string configurationBaselineName, ref BaselineConfigurationItem baselineConfigurationItem)
        {
            // Unlike the private helper above, this stores an empty baseline at once and returns
            // it through the ref parameter.
            log.Info("Inside " + System.Reflection.MethodBase.GetCurrentMethod().Name + " function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            try
            {
                IDcmStoreConnection conn = new ConsoleDcmConnection(oConnMngr, null);
                // Create Configuration Baseline
                BaselineConfigurationItem baseline = (BaselineConfigurationItem)ConfigurationItem.CreateNew(conn, ConfigurationItemType.Baseline);
                baseline.Name = configurationBaselineName;
                baseline.ApplicableOnAllOperatingSystems = true;
                conn.StoreNewItem(baseline);
                // The ref argument is set only after a successful store, so on failure the caller
                // keeps whatever object it passed in.
                baselineConfigurationItem = baseline;
            }
            catch (Exception e1)
            {
                log.Error($"Exception occurred", e1);
                return MIKResult.FAILED;
            }

            return MIKResult.SUCCESS;
        }

        // To create policy
        public MIKResult CreatePolicy(dynamic configurationBaseline, string configurationItemName, MIKPlugin mikPlugin)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            // Starts as SUCCESS and is replaced by the result of whichever creation branch runs.
            MIKResult returnValue = MIKResult.SUCCESS;
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            // A properties object is first turned into a full baseline fetched by scope and
            // logical name, with version 0, so the checks below see a BaselineConfigurationItem.
            if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                // UniqueID is split on '/', with the scope first and the logical name second;
                // "ScopeA/Baseline1" gives "ScopeA" and "Baseline1", and a value without '/'
                // throws IndexOutOfRangeException, which this method does not catch.
                string[] args = configurationBaseline.UniqueID.Split(new char[] { '/' });
                string authoringScopeID = args[0];
                string logicalName = args[1];
                configurationBaseline = GetConfigurationItem(authoringScopeID, logicalName, 0);
            }

            // The duplicate check runs only for existing baselines; a name string always leads to
            // a brand-new baseline, which cannot already hold an item.
            if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                // Check if a configuration item with the same feature type already exists in the configuration baseline
                ConfigurationItemInfo configurationItemInfo = null;
                GetSpecificConfigurationItemFromBaseline(mikPlugin, configurationBaseline, out configurationItemInfo);
                // A non-null result means an item whose FeatureType maps to this plugin's feature
                // type is already in the baseline, so nothing is created.
                if (null != configurationItemInfo)
                {
                    log.Error($"A configuration item with feature type '{mikPlugin.featureType.ToString()}' is already added to the baseline. Please choose a different baseline");
                    return MIKResult.SAME_FEATURE_TYPE_POLICY_ALREADY_EXISTS;
                }
            }

            // A string creates a new baseline with the name and adds the new item to it.
            if (configurationBaseline.GetType().Name.Equals("String"))
            {
                returnValue = CreateConfigurationBaselineAndConfigurationItem(configurationBaseline, configurationItemName, mikPlugin);
            }
            else if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                // An existing baseline gets the new item added and is stored again.
                returnValue = GetConfigurationBaselineAndCreateConfigurationItem(configurationBaseline, configurationItemName, mikPlugin);
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                returnValue = MIKResult.INVALID_BASELINE_NAME;
            }

            return returnValue;

        }

        // To modify policy
        public MIKResult ModifyPolicy(dynamic configurationBaseline, ConfigurationItemInfo configurationItemInfo, Dictionary<String, object> pluginPropertiesDictionary, MIKPlugin mikPlugin) 
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            // Failure is tracked as ReturnType internally and then mapped to
            // FAILED_TO_MODIFY_POLICY at the end.
            ReturnType returnValue = ReturnType.SUCCESS;
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            // The same UniqueID conversion as in CreatePolicy turns a properties object into a
            // BaselineConfigurationItem.
            if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                string[] args = configurationBaseline.UniqueID.Split(new char[] { '/' });
                string authoringScopeID = args[0];
                string logicalName = args[1];
                configurationBaseline = GetConfigurationItem(authoringScopeID, logicalName, 0);
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            IDcmStoreConnection conn = null;
            try
            {
                // If the DCM connection cannot be built, the method returns FAILED before changing
                // the item.
                conn = new ConsoleDcmConnection(oConnMngr, null);
            }
            catch (Exception e1)
            {
                log.Error($"Unable to create DCM Connection");
                return MIKResult.FAILED;
            }
            // The item comes from the caller's ConfigurationItemInfo, which must be non-null and
            // hold a configurationItem, typically from GetSpecificConfigurationItemFromBaseline.
            ConfigurationItem existingConfigurationItem = configurationItemInfo.configurationItem;
            System.Collections.ObjectModel.Collection<SimpleSetting> settingList = existingConfigurationItem.Settings.ChildSimpleSettings;
            // These are the item's own live collections, so the clears below empty the item
            // itself, and a failure while rebuilding leaves the in-memory item without settings or
            // rules.
            CustomCollection<Rule> rulesList = existingConfigurationItem.Rules;

            // Clear the rule and setting list for config item
            rulesList.Clear();
            settingList.Clear();

            // Update the operand filters of the setting list for config item
            // also append rules
            try
            {
                // The settings and rules are rebuilt from the plugin's ciPropertiesDictionary in
                // the same way as at creation, with fresh rule IDs and annotation IDs.
                foreach (var settingPair in mikPlugin.ciPropertiesDictionary)
                {
                    CreateSettingAndComplianceRule(ref existingConfigurationItem, settingPair);
                }

                // The changed item is saved with StoreNewItem, the same call used for new items.
                conn.StoreNewItem(existingConfigurationItem);
            }
            catch (Exception e2)
            {
                log.Error($"Exception occurred", e2);
                returnValue = ReturnType.ERROR;
            }
            // Any exception while rebuilding or storing ends up here as FAILED_TO_MODIFY_POLICY.
            if (returnValue == ReturnType.ERROR)
            {
                log.Error("Error occurred while creating Configuration Baseline/Configuration Item");
                return MIKResult.FAILED_TO_MODIFY_POLICY;
            }

            return MIKResult.SUCCESS;

        }

        // To deploy policy
        public MIKResult DeployPolicy(dynamic configurationBaseline, string sCollectionID)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return MIKResult.FAILED_TO_CONNECT_WITH_SCCM_SERVER;
            }
            string configurationBaselineName = null;
            // A properties object is converted to a full baseline by scope and logical name before
            // its name is read.
            if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                string[] args = configurationBaseline.UniqueID.Split(new char[] { '/' });
                string authoringScopeID = args[0];
                string logicalName = args[1];
                configurationBaseline = GetConfigurationItem(authoringScopeID, logicalName, 0);
            }
            // Only the name is needed here; the original object, or the converted one, is passed
            // on to AssignConfigurationBaseline as is.
            if (configurationBaseline.GetType().Name.Equals("String"))
            {
                // Policy name is sent
                configurationBaselineName = configurationBaseline;
            }
            else if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                // SCCM configuration object is sent
                configurationBaselineName = configurationBaseline.Name;
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return MIKResult.INVALID_BASELINE_NAME;
            }

            // Check if baseline is assigned to target collection already
            try
            {
                // Both values are escaped for the quoted WQL literals; the match is on assignment
                // name, which AssignConfigurationBaseline sets to the baseline name.
                string query = string.Format("select * from SMS_BaselineAssignment where AssignmentName = '{0}' and TargetCollectionID = '{1}'", EscapeWqlValue(configurationBaselineName), EscapeWqlValue(sCollectionID));
                IResultObject objs = m_MIKSCCM.RunQuery(query);
                // Any returned row means the collection already has an assignment with this name,
                // so SUCCESS is returned without creating another one.
                foreach (IResultObject baselineAssignment in objs)
                {
                    // Baseline having the same name is already assigned to the target collection 
                    return MIKResult.SUCCESS;
                }
            }
            catch (Exception e1)
            {
                log.Error($"Exception occurred", e1);
                return MIKResult.FAILED;
            }

            // Deploy policy
            MIKResult returnValue = AssignConfigurationBaseline(configurationBaseline, sCollectionID);
            // A failed assignment result is passed to the caller unchanged.
            if (returnValue != MIKResult.SUCCESS)
            {
                log.Error("Error occurred while assigning Configuration Baseline");
                return returnValue;
            }

            return returnValue;

        }

        // To get Configuration Item ID for the configuration item having the given name
        public int GetConfigurationItemID(string configurationItemName)
        {
            // Returns 0 for a missing connection, a failed query or no match; callers treat 0 as
            // "not found".
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return 0;
            }
            IResultObject objs = null;
            try
            {
                // Matches on display name only, so items of any type with that name qualify.
                string query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}'", EscapeWqlValue(configurationItemName));
                objs = m_MIKSCCM.RunQuery(query);
            }
            catch (Exception)
            {
                return 0;
            }
            // Only the first row is used; when several items share the name, the result depends on
            // the order the query returns them.
            foreach (IResultObject configurationItem in objs)
            {
                return configurationItem["CI_ID"].IntegerValue;
            }

            return 0;

        }

        // To get Configuration Item ID for the configuration item having the given name and model name
        public int GetConfigurationItemID(string configurationItemName, string modelName)
        {
            // Same as the overload above, but the ModelName filter keeps same-named items of other
            // models from matching.
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return 0;
            }
            IResultObject objs = null;
            try
            {
                string query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}' and ModelName = '{1}'", EscapeWqlValue(configurationItemName), EscapeWqlValue(modelName));
                objs = m_MIKSCCM.RunQuery(query);
            }
            catch (Exception)
            {
                return 0;
            }
            foreach (IResultObject configurationItem in objs)
            {
                return configurationItem["CI_ID"].IntegerValue;
            }

            return 0;

        }

        // To get Configuration Item as WMI object
        public IResultObject GetConfigurationItemByName(string configurationItemName, bool isBaseline = false)
        {
            // Returns the first matching WMI row, or null when disconnected, when the query fails,
            // or when there is no match.
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return null;
            }
            string query = null;
            // Without isBaseline, the query matches any item type; with it, only rows with
            // CIType_ID = 2, the value GetAllConfigurationBaselines also uses for baselines.
            if (false == isBaseline)
            {
                query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}'", EscapeWqlValue(configurationItemName));
            }
            else
            {
                query = string.Format("select * from SMS_ConfigurationItem where LocalizedDisplayName = '{0}' and CIType_ID = 2", EscapeWqlValue(configurationItemName));
            }
            IResultObject objs = null;
            try
            {
                objs = m_MIKSCCM.RunQuery(query);
            }
            catch (Exception e1)
            {
                return null;
            }
            try
            {
                // Enumeration is wrapped separately because reading the result set can also throw;
                // that case returns null too.
                foreach (IResultObject configurationItem in objs)
                {
                    return configurationItem;
                }
            }
            catch (Exception e2)
            {
                log.Error($"Unable to retrieve the configuration item with name = '{configurationItemName}']");
                return null;
            }
            // Reached only when the query succeeded but matched no rows.
            log.Error($"Unable to retrieve the configuration item with name = '{configurationItemName}']");
            return null;
        }

        // Escapes a value for use inside a quoted WQL string literal
        private static string EscapeWqlValue(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the escape characters added
            // for quotes are not doubled again; "O'Neil\x" becomes "O\'Neil\\x", and null stays
            // null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        // Creates an instance of platform applicability condition rule
        private PlatformApplicabilityConditionRule GeneratePlatformApplicabilityConditionRule()
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            // OneOf with a single platform entry, so the item applies exactly when that one
            // platform rule matches.
            ExpressionOperator expressionOperator = ExpressionOperator.OneOf;
            CustomCollection<RuleExpression> rules = new CustomCollection<RuleExpression>();
            RuleExpression ruleExpression = new RuleExpression("Windows/All_Windows_Client_Server");
            rules.Add(ruleExpression);
            OperatingSystemExpression operatingSystemExpression = new OperatingSystemExpression(expressionOperator, rules);
            PlatformApplicabilityConditionRule platformApplicabilityConditionRule = new PlatformApplicabilityConditionRule(operatingSystemExpression);
            return platformApplicabilityConditionRule;
        }

        // Get all Configuration Item
        public IResultObject GetAllConfigurationItems()
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return null;
            }
            try
            {
                // Unfiltered query over all configuration items; the raw result set is returned
                // for the caller to enumerate.
                string query = "select * from SMS_ConfigurationItem";
                IResultObject objs = m_MIKSCCM.RunQuery(query);
                return objs;
            }
            catch (Exception e1)
            {
                log.Error($"Exception occurred", e1);
                return null;
            }
        }

        // Get all Configuration Baselines
        public IXVEVO.Server.MIK.Common.ReturnType GetAllConfigurationBaselines(out List<BaselineConfigurationItem> configurationBaselineList)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            // The list is created before the connection check, so callers always receive a
            // non-null list, even on error.
            configurationBaselineList = new List<BaselineConfigurationItem>();
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }

            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            IDcmStoreConnection conn = null;
            try
            {
                conn = new ConsoleDcmConnection(oConnMngr, null);
            }
            catch (Exception e1)
            {
                log.Error($"Unable to open connection to DCM");
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }
            IResultObject objs = null;
            try
            {
                // CIType_ID = 2 limits the rows to baselines; each one is then loaded in full
                // through the DCM connection.
                string query = "select * from SMS_ConfigurationItem where CIType_ID = 2";
                objs = m_MIKSCCM.RunQuery(query);
            }
            catch (Exception e1)
            {
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }
            log.Info($"Retrieved ConfigurationItem wmi objects");
            // An exception while loading one baseline is not caught inside this loop and ends the
            // whole call with that exception.
            foreach (IResultObject configurationItem in objs)
            {
                log.Info($"Parsing configuration item wmi object ");
                // Get "CI_UniqueID" property to get the unique id of the configuration baseline
                string ciUniqueId = configurationItem["CI_UniqueID"].StringValue;
                // Split CIUniqueId to get authoring scope ID, logical name and version
                string[] args = ciUniqueId.Split(new char[] { '/' });
                // CI_UniqueID holds scope and logical name separated by '/'; the version comes
                // from the separate CIVersion column.
                string authoringScopeID = args[0];
                string logicalName = args[1];
                int version = configurationItem["CIVersion"].IntegerValue;
                log.Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: Getting configuration item - authoringScope = {authoringScopeID}, Name = {logicalName}, Version = {version}");
                // Get the configuration item from the SCCM server
                ConfigurationItem configurationBaselineItem = conn.GetConfigurationItem(authoringScopeID, logicalName, version);
                // The loaded item is used without a null check, so a null result throws when this
                // log line reads its properties.
                log.Info($"Retrieved ConfigurationItem: Id= {configurationBaselineItem.LogicalName} Name = {configurationBaselineItem.Name} Type={configurationBaselineItem.Type.ToString()} ");
                // Cast the retrieved object to Baseline Configuration Item type
                BaselineConfigurationItem baselineConfigurationItem = null;
                // An exact type comparison: only objects whose runtime type is exactly
                // BaselineConfigurationItem are added.
                if (configurationBaselineItem.GetType() == typeof(BaselineConfigurationItem))
                    baselineConfigurationItem = (BaselineConfigurationItem)configurationBaselineItem;
                else
                {
                    log.Error($"Configuration item type mismatch");
                }
                if (null != baselineConfigurationItem)
                {
                    // Add baseline configuration item to the list
                    configurationBaselineList.Add(baselineConfigurationItem);
                    log.Info($"Added CI to CI list ");
                }
                else
                {
                    log.Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: Unable to get a valid configuration item ");
                }
            }
            log.Info($"{System.Reflection.MethodBase.GetCurrentMethod().Name}: Succcess ({configurationBaselineList.Count} items added)");
            return IXVEVO.Server.MIK.Common.ReturnType.SUCCESS;

        }

        // To retrieve all configuration items from a configuration baseline
        public IXVEVO.Server.MIK.Common.ReturnType GetAllConfigurationItemsFromBaseline(BaselineConfigurationItem configurationBaseline, out ConfigurationBaselineInfo configurationBaselineInfo)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            List<ConfigurationItemInfo> configurationItemList = new List<ConfigurationItemInfo>();
            // A null argument or a non-baseline type returns ERROR with the out value set to null.
            if (null == configurationBaseline || (configurationBaseline.Type != ConfigurationItemType.Baseline))
            {
                configurationBaselineInfo = null;
                log.Error("Invalid Configuration Baseline Received");
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }

            var configurationItemReferences = configurationBaseline.ConfigurationItemReferences;
            foreach (ConfigurationItemReference configurationItemReference in configurationItemReferences)
            {
                // Each referenced item is loaded by its scope, logical name and package version;
                // references that fail to load are skipped.
                ConfigurationItem configurationItem = GetConfigurationItem(configurationItemReference.AuthoringScopeId, configurationItemReference.LogicalName, configurationItemReference.PackageVersion);
                if (null != configurationItem)
                {
                    dynamic featureType;
                    // The feature type is the compliant value of the item's rule named
                    // "FeatureType", or an empty string if no such rule exists.
                    RetrieveConfigurationItemProperty(configurationItem, "FeatureType", out featureType);
                    ConfigurationItemInfo configurationItemInfo = new ConfigurationItemInfo(configurationItem.Name, featureType, configurationItem);
                    configurationItemList.Add(configurationItemInfo);
                }
            }

            configurationBaselineInfo = new ConfigurationBaselineInfo(configurationBaseline, configurationItemList);
            return IXVEVO.Server.MIK.Common.ReturnType.SUCCESS;

        }

        // To retrieve the configuration item from a configuration baseline for the feature type specified by the plugin
        public IXVEVO.Server.MIK.Common.ReturnType GetSpecificConfigurationItemFromBaseline(MIKPlugin mikPlugin, dynamic configurationBaseline, out ConfigurationItemInfo configurationItemInfo)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            string configurationBaselineName = null;
            // Set to null first, so it stays null whenever no matching item is found.
            configurationItemInfo = null;

            // Only the two baseline object types are accepted; a plain name string returns ERROR
            // here.
            if (configurationBaseline.GetType().Name.Equals("BaselineConfigurationItem"))
            {
                configurationBaselineName = configurationBaseline.Name;
            }
            else if (configurationBaseline.GetType().Name.Equals("ConfigurationBaselineProperties"))
            {
                configurationBaselineName = configurationBaseline.Name;
                string[] args = configurationBaseline.UniqueID.Split(new char[] { '/' });
                string authoringScopeID = args[0];
                string logicalName = args[1];
                // The properties object is replaced by the full baseline loaded with version 0; a
                // failed load leaves null, which the next check rejects.
                configurationBaseline = GetConfigurationItem(authoringScopeID, logicalName, 0);
            }
            else
            {
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }

            if (null == configurationBaseline || (configurationBaseline.Type != ConfigurationItemType.Baseline))
            {
                log.Error("Invalid Configuration Baseline Received");
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }

            // References are loaded one by one and their FeatureType rule value is compared with
            // the plugin's feature type.
            foreach (var configurationItemReference in configurationBaseline.ConfigurationItemReferences)
            {
                ConfigurationItem configurationItem = GetConfigurationItem(configurationItemReference.AuthoringScopeId, configurationItemReference.LogicalName, configurationItemReference.PackageVersion);
                if (null != configurationItem)
                {
                    dynamic featureType;
                    RetrieveConfigurationItemProperty(configurationItem, "FeatureType", out featureType);
                    // MIKPlugin.GetPluginType turns the stored value into a plugin type, and the
                    // first item that matches ends the search.
                    if (MIKPlugin.GetPluginType(featureType) == mikPlugin.featureType)
                    {
                        configurationItemInfo = new ConfigurationItemInfo(configurationItem.Name, featureType, configurationItem);
                        break;
                    }
                }
            }
            // SUCCESS is returned whether or not an item was found; callers such as CreatePolicy
            // check configurationItemInfo for null instead.
            return IXVEVO.Server.MIK.Common.ReturnType.SUCCESS;
        }

        // To retrieve an existing configuration item
        public ConfigurationItem GetConfigurationItem(string authoringScopeID, string logicalName, int packageVersion)
        {
            // Returns null when disconnected or when loading throws; callers treat null as "not
            // found".
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return null;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            ConfigurationItem configurationItem = null;
            try
            {
                IDcmStoreConnection conn = new ConsoleDcmConnection(oConnMngr, null);
                // The item is loaded by authoring scope, logical name and version through a DCM
                // connection made for this call.
                configurationItem = conn.GetConfigurationItem(authoringScopeID, logicalName, packageVersion);
                return configurationItem;
            }
            catch (Exception e1)
            {
                log.Error("Unable to retrieve configuration item", e1);
                return null;
            }
        }

        // To get an existing configuration item
        public ConfigurationItem GetConfigurationItem(string configurationItemName)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            if (false == m_MIKSCCM.m_bIsConnected)
            {
                log.Error("Unable to perform action because no connection found to SCCM server");
                return null;
            }
            ConnectionManagerBase oConnMngr = m_MIKSCCM.GetConnectionObject();
            ConfigurationItem configurationItem = null;
            try
            {
                IDcmStoreConnection conn = new ConsoleDcmConnection(oConnMngr, null);
                // The item is found by display name alone, without a type filter, and the first
                // matching row is used.
                IResultObject configurationItemRawObj = GetConfigurationItemByName(configurationItemName);
                if (null == configurationItemRawObj)
                {
                    return null;
                }
                // Get "CI_UniqueID" property to get the unique id of the configuration baseline
                string ciUniqueId = configurationItemRawObj["CI_UniqueID"].StringValue;
                // Split CIUniqueId to get authoring scope ID, logical name and version
                string[] args = ciUniqueId.Split(new char[] { '/' });
                // The scope and logical name come from splitting CI_UniqueID on '/', the same way
                // as in GetAllConfigurationBaselines.
                string authoringScopeID = args[0];
                string logicalName = args[1];
                // The version read from WMI makes sure the item loaded is the same version as the
                // row that was found.
                int version = configurationItemRawObj["CIVersion"].IntegerValue;
                configurationItem = conn.GetConfigurationItem(authoringScopeID, logicalName, version);
            }
            catch (Exception e)
            {
                log.Error($"Exception occurred", e);
                return null;
            }
            return configurationItem;
        }

        // Retrieves a dictionary of properties(configuration item setting pairs)
        public MIKResult RetrieveConfigurationItemProperties(ConfigurationItemInfo configurationItemInfo, out Dictionary<string, object> pluginPropertiesDictionary)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            // The out value is null when the input is null, but a non-null dictionary, possibly
            // only partly filled, after a later exception.
            pluginPropertiesDictionary = null;
            try
            {
                if (null == configurationItemInfo)
                {
                    log.Error("Invalid ConfigurationItemInfo received");
                    return MIKResult.INVALID_POLICY_NAME;
                }
                // The dictionary maps each rule name to its constant compliant value, mirroring
                // how CreateComplianceRule built the rules.
                pluginPropertiesDictionary = new Dictionary<string, object>();
                ConfigurationItem configurationItem = configurationItemInfo.configurationItem;
                CustomCollection<Rule> rulesCollection = configurationItem.Rules;
                foreach (Rule rule in rulesCollection)
                {
                    string propertyName = rule.Name;
                    object expression = rule.SecondOperand;
                    object propertyValue = null;
                    // Only a constant second operand supplies a value; any other expression type
                    // is stored as null.
                    if (expression.GetType().Name.Equals("ConstantValue"))
                    {
                        ConstantValue propertyValueExpression = (ConstantValue)expression;
                        propertyValue = propertyValueExpression.Value;
                    }
                    // A repeated rule name makes Add throw, so the catch below returns FAILED with
                    // the entries read so far.
                    pluginPropertiesDictionary.Add(propertyName, propertyValue);
                }
                return MIKResult.SUCCESS;
            }
            catch (Exception e1)
            {
                log.Error($"Exception occurred", e1);
                return MIKResult.FAILED;
            }
        }

        // To retrieve value of a single property given its name
        public IXVEVO.Server.MIK.Common.ReturnType RetrieveConfigurationItemProperty(ConfigurationItem configurationItem, string propertyName, out object propertyValue)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            // Defaults to an empty string, so a missing rule gives "" rather than null.
            propertyValue = "";
            try
            {
                if (null == configurationItem)
                {
                    log.Error("Invalid ConfigurationItem received");
                    return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
                }
                CustomCollection<Rule> rulesCollection = configurationItem.Rules;
                foreach (Rule rule in rulesCollection)
                {
                    string rulePropertyName = rule.Name;
                    // The match on rule name is exact and case-sensitive.
                    if (!rulePropertyName.Equals(propertyName))
                    {
                        continue;
                    }
                    object expression = rule.SecondOperand;
                    object propertyValue1 = "";
                    if (expression.GetType().Name.Equals("ConstantValue"))
                    {
                        ConstantValue propertyValueExpression = (ConstantValue)expression;
                        propertyValue1 = propertyValueExpression.Value;
                    }
                    // The loop does not stop at the first match, so when several rules share the
                    // name, the last one wins.
                    propertyValue = propertyValue1;
                }
                return IXVEVO.Server.MIK.Common.ReturnType.SUCCESS;
            }
            catch (Exception e1)
            {
                log.Error($"Exception occurred", e1);
                return IXVEVO.Server.MIK.Common.ReturnType.ERROR;
            }
        }

        // To check whether there exists a configuration baseline having the given name
        public bool CheckIfConfigurationBaselineExists(string configurationBaselineName)
        {
            log.Info($"Inside {System.Reflection.MethodBase.GetCurrentMethod().Name} function");
            // Only the input is trimmed; stored names are compared as they are, and a null input
            // throws before any lookup.
            configurationBaselineName = configurationBaselineName.Trim();
            List<BaselineConfigurationItem> configurationBaselineList = null;
            // The return code is ignored; on failure the list is empty, so the method reports
            // false.
            GetAllConfigurationBaselines(out configurationBaselineList);
            foreach (BaselineConfigurationItem configurationBaseline in configurationBaselineList)
            {
                // An exact, case-sensitive comparison against the name of each loaded baseline.
                if (configurationBaseline.Name.Equals(configurationBaselineName))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
