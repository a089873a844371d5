// Stand-in for the Configuration Manager SDK's desired configuration management object model
// (Microsoft.ConfigurationManagement.DesiredConfigurationManagement, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.*,
// Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement): configuration items, baselines, settings,
// rules and expressions as plain objects, kept by version in the in-memory site (SiteStore) and shown as SMS_ConfigurationItem rows.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators
{
    public enum ExpressionOperator { IsEquals, OneOf }
}
namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Rules { internal class NamespaceMarker { } }
namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Settings { internal class NamespaceMarker { } }
namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Operations { internal class NamespaceMarker { } }
namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ValidationRules { internal class NamespaceMarker { } }
namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.Expressions { internal class NamespaceMarker { } }
namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionProcessor { internal class NamespaceMarker { } }

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions
{
    public sealed class DataType
    {
        public static readonly DataType String = new DataType();
        public static readonly DataType Int64 = new DataType();

        private DataType() { }
    }

    public abstract class ExpressionBase
    {
        internal virtual ExpressionBase Copy() => (ExpressionBase)MemberwiseClone();
    }

    public class ConstantValue : ExpressionBase
    {
        public ConstantValue(DataType dataType) : this(null, dataType) { }

        public ConstantValue(string value, DataType dataType)
        {
            Value = value;
            DataType = dataType;
        }

        public string Value { get; set; }
        internal DataType DataType { get; }
    }

    public class SettingReference : ExpressionBase
    {
        public SettingReference(string authoringScopeId, string logicalName, int version, string settingLogicalName,
            DataType dataType, ConfigurationItemSettingSourceType sourceType, bool b)
        {
            AuthoringScopeId = authoringScopeId;
            LogicalName = logicalName;
            Version = version;
            SettingLogicalName = settingLogicalName;
            DataType = dataType;
            SourceType = sourceType;
        }

        public ConfigurationItemSettingMethodType MethodType { get; set; }
        internal string AuthoringScopeId { get; }
        internal string LogicalName { get; }
        internal int Version { get; }
        internal string SettingLogicalName { get; }
        internal DataType DataType { get; }
        internal ConfigurationItemSettingSourceType SourceType { get; }
    }

    public class Expression : ExpressionBase
    {
        public Expression(ExpressionOperator op, CustomCollection<ExpressionBase> operands)
        {
            Operator = op;
            Operands = operands ?? new CustomCollection<ExpressionBase>();
        }

        internal ExpressionOperator Operator { get; }
        internal CustomCollection<ExpressionBase> Operands { get; private set; }

        internal override ExpressionBase Copy()
        {
            var copy = (Expression)MemberwiseClone();
            copy.Operands = new CustomCollection<ExpressionBase>();
            foreach (var operand in Operands)
            {
                copy.Operands.Add(operand?.Copy());
            }
            return copy;
        }
    }
}

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules
{
    public class Annotation
    {
        public Annotation(string displayName, string description)
        {
            DisplayName = displayName;
            Description = description;
        }

        internal string DisplayName { get; }
        internal string Description { get; }
    }
}

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement
{
    public class CustomCollection<T> : Collection<T> { }

    public enum ConfigurationItemType { Baseline = 2, Application = 5 }
    public enum NoncomplianceSeverity { None, Warning }
    public enum ConfigurationItemSettingSourceType { WqlQuery, Script, Registry }
    public enum ConfigurationItemSettingMethodType { Value }
    public enum ScriptingLanguage { PowerShell }
    public enum RegistryRootKey { LocalMachine }

    public interface IDcmStoreConnection
    {
        void StoreNewItem(ConfigurationItem item);
        ConfigurationItem GetConfigurationItem(string authoringScopeId, string logicalName, int version);
    }

    public class ConfigurationItemSettings
    {
        public Collection<SimpleSetting> ChildSimpleSettings { get; internal set; } = new Collection<SimpleSetting>();
    }

    public class ConfigurationItem
    {
        internal SiteStore Site;

        public static ConfigurationItem CreateNew(IDcmStoreConnection store, ConfigurationItemType type)
        {
            SiteStore site = (store as Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement.ConsoleDcmConnection)?.Site;
            ConfigurationItem item = type == ConfigurationItemType.Baseline ? new BaselineConfigurationItem() : new ConfigurationItem();
            item.Site = site;
            item.Type = type;
            item.AuthoringScopeId = site?.AuthoringScopeId ?? "ScopeId_Local";
            item.LogicalName = type + "_" + Guid.NewGuid().ToString("D");
            item.Version = 1;
            return item;
        }

        public string Name { get; set; }
        public string AuthoringScopeId { get; internal set; }
        public string LogicalName { get; internal set; }
        public int Version { get; internal set; }
        public string ModelName => AuthoringScopeId + "/" + LogicalName;
        public ConfigurationItemType Type { get; internal set; }
        public ConfigurationItemSettings Settings { get; private set; } = new ConfigurationItemSettings();
        public CustomCollection<Rule> Rules { get; private set; } = new CustomCollection<Rule>();
        public PlatformApplicabilityConditionRule PlatformApplicabilityCondition { get; set; }

        /// <summary>A deep copy, so that what is stored does not change with the caller's object.</summary>
        internal virtual ConfigurationItem Copy()
        {
            var copy = (ConfigurationItem)MemberwiseClone();
            copy.Settings = new ConfigurationItemSettings();
            foreach (var setting in Settings.ChildSimpleSettings)
            {
                copy.Settings.ChildSimpleSettings.Add(setting.Copy());
            }
            copy.Rules = new CustomCollection<Rule>();
            foreach (var rule in Rules)
            {
                copy.Rules.Add(rule.Copy());
            }
            return copy;
        }
    }

    public class BaselineConfigurationItem : ConfigurationItem
    {
        public bool ApplicableOnAllOperatingSystems { get; set; }
        public string UniqueID => ModelName + "/" + Version;
        public CustomCollection<ConfigurationItemReference> RequiredItems { get; private set; } = new CustomCollection<ConfigurationItemReference>();
        public IEnumerable<ConfigurationItemReference> ConfigurationItemReferences => RequiredItems;

        /// <summary>The deployments of this baseline: SMS_BaselineAssignment rows whose AssignedCIs hold its CI_ID.</summary>
        public IEnumerable<BaselineAssignment> Assignments => Site == null ? new BaselineAssignment[0] : Site.AssignmentsOf(this);

        internal override ConfigurationItem Copy()
        {
            var copy = (BaselineConfigurationItem)base.Copy();
            copy.RequiredItems = new CustomCollection<ConfigurationItemReference>();
            foreach (var reference in RequiredItems)
            {
                copy.RequiredItems.Add(reference);
            }
            return copy;
        }
    }

    public class BaselineAssignment
    {
        internal BaselineAssignment(string collectionName)
        {
            CollectionName = collectionName;
        }

        public string CollectionName { get; }
    }

    public class ConfigurationItemReference
    {
        public ConfigurationItemReference(string authoringScopeId, string logicalName, int version, ConfigurationItemType type)
        {
            AuthoringScopeId = authoringScopeId;
            LogicalName = logicalName;
            PackageVersion = version;
            Type = type;
        }

        public string AuthoringScopeId { get; }
        public string LogicalName { get; }
        public int PackageVersion { get; }
        internal ConfigurationItemType Type { get; }

        /// <summary>A reference names an item by scope and logical name; version 0 stands for the latest.</summary>
        public override bool Equals(object obj)
        {
            return obj is ConfigurationItemReference other && other.AuthoringScopeId == AuthoringScopeId && other.LogicalName == LogicalName
                && (other.PackageVersion == PackageVersion || other.PackageVersion == 0 || PackageVersion == 0);
        }

        public override int GetHashCode() => (AuthoringScopeId + "/" + LogicalName).GetHashCode();
    }

    public abstract class SimpleSetting
    {
        protected SimpleSetting(ConfigurationItem parent, ConfigurationItemSettingSourceType sourceType)
        {
            SourceType = sourceType;
            LogicalName = sourceType + "_" + Guid.NewGuid().ToString("D");
        }

        public string Name { get; set; }
        public string LogicalName { get; }
        public DataType SettingDataType { get; set; }
        public ConfigurationItemSettingSourceType SourceType { get; }

        internal virtual SimpleSetting Copy() => (SimpleSetting)MemberwiseClone();
    }

    public class WqlQuerySetting : SimpleSetting
    {
        public WqlQuerySetting(ConfigurationItem parent) : base(parent, ConfigurationItemSettingSourceType.WqlQuery) { }
        public string WqlClass { get; set; }
        public string WqlNamespace { get; set; }
        public string WqlProperty { get; set; }
    }

    public class ScriptDefinition
    {
        public ScriptingLanguage ScriptLanguage { get; set; }
        public string Script { get; set; }
    }

    public class ScriptSetting : SimpleSetting
    {
        public ScriptSetting(ConfigurationItem parent) : base(parent, ConfigurationItemSettingSourceType.Script) { }
        public ScriptDefinition DiscoveryScript { get; set; }
        public ScriptDefinition RemediationScript { get; set; }
    }

    public class RegistrySetting : SimpleSetting
    {
        public RegistrySetting(ConfigurationItem parent) : base(parent, ConfigurationItemSettingSourceType.Registry) { }
        public RegistryRootKey RootKey { get; set; }
        public string Key { get; set; }
        public bool Is64Bit { get; set; }
        public string ValueName { get; set; }
        public bool CreateMissingPath { get; set; }
    }

    public class Rule
    {
        private Expression expression;

        public Rule(string id, NoncomplianceSeverity severity, Annotation annotation, Expression expression)
        {
            Name = id;
            Severity = severity;
            Annotation = annotation;
            this.expression = expression;
        }

        public string Name { get; set; }
        public bool MarkRuleNonCompliantWhenSettingIsMissing { get; set; }
        internal NoncomplianceSeverity Severity { get; }
        internal Annotation Annotation { get; }

        /// <summary>The second operand of the rule's expression (the value a setting is compared with).</summary>
        public ExpressionBase SecondOperand => expression != null && expression.Operands.Count > 1 ? expression.Operands[1] : null;

        internal Rule Copy()
        {
            var copy = (Rule)MemberwiseClone();
            copy.expression = (Expression)expression?.Copy();
            return copy;
        }
    }

    public class RuleExpression
    {
        public RuleExpression(string platformRuleId)
        {
            PlatformRuleId = platformRuleId;
        }

        internal string PlatformRuleId { get; }
    }

    public class OperatingSystemExpression
    {
        public OperatingSystemExpression(ExpressionOperator op, CustomCollection<RuleExpression> rules)
        {
            Operator = op;
            Rules = rules;
        }

        internal ExpressionOperator Operator { get; }
        internal CustomCollection<RuleExpression> Rules { get; }
    }

    public class PlatformApplicabilityConditionRule
    {
        public PlatformApplicabilityConditionRule(OperatingSystemExpression expression)
        {
            Expression = expression;
        }

        internal OperatingSystemExpression Expression { get; }
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement
{
    /// <summary>The DCM store of the site a connection is open to.</summary>
    public class ConsoleDcmConnection : IDcmStoreConnection
    {
        private readonly ConnectionManagerBase connection;

        public ConsoleDcmConnection(ConnectionManagerBase connection, IResultObject context)
        {
            this.connection = connection;
        }

        internal SiteStore Site => (connection as WqlConnectionManager)?.Store;

        private SiteStore OpenSite()
        {
            return Site ?? throw new SmsException("The connection to the site is not open.");
        }

        /// <summary>
        /// Unlike the real console connection, which saves configuration items on the site server
        /// through the SMS Provider, this stub keeps them only in the in-process SiteStore, so they
        /// last only as long as the process.
        /// </summary>
        public void StoreNewItem(ConfigurationItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            OpenSite().StoreItem(item);
        }

        public ConfigurationItem GetConfigurationItem(string authoringScopeId, string logicalName, int version)
        {
            return OpenSite().LoadItem(authoringScopeId, logicalName, version);
        }
    }
}

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    internal partial class SiteStore
    {
        private readonly Dictionary<string, List<ConfigurationItem>> items = new Dictionary<string, List<ConfigurationItem>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> itemIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private int lastItemId = 16777216;

        internal string AuthoringScopeId => "ScopeId_" + SiteCode;

        internal int NextItemId()
        {
            lock (rows)
            {
                return ++lastItemId;
            }
        }

        /// <summary>Keeps a copy of the item as a new version and shows it as its SMS_ConfigurationItem row.</summary>
        internal void StoreItem(ConfigurationItem item)
        {
            string modelName = item.ModelName;
            lock (rows)
            {
                if (!items.TryGetValue(modelName, out List<ConfigurationItem> versions))
                {
                    versions = new List<ConfigurationItem>();
                    items[modelName] = versions;
                    itemIds[modelName] = ++lastItemId;
                }
                item.Version = versions.Count == 0 ? Math.Max(item.Version, 1) : versions.Last().Version + 1;
                item.Site = this;
                versions.Add(item.Copy());
            }
            // The stub keeps one SMS_ConfigurationItem row per model name and rewrites it on each
            // save, so only the newest version is shown. Configuration Manager keeps a row for
            // each version and marks only the newest with IsLatest.
            var row = Rows("SMS_ConfigurationItem", r => r["ModelName"].StringValue == modelName).FirstOrDefault();
            var view = row == null ? new WqlResultObject(null, "SMS_ConfigurationItem", false) : row.Clone(null);
            view["CI_ID"].IntegerValue = itemIds[modelName];
            view["CI_UniqueID"].StringValue = modelName + "/" + item.Version;
            view["CIVersion"].IntegerValue = item.Version;
            view["ModelName"].StringValue = modelName;
            view["LocalizedDisplayName"].StringValue = item.Name;
            view["CIType_ID"].IntegerValue = (int)item.Type;
            view["IsLatest"].BooleanValue = true;
            view["IsBuiltIn"].BooleanValue = false;
            Put(view);
        }

        /// <summary>A copy of the stored item; version 0 asks for the latest.</summary>
        internal ConfigurationItem LoadItem(string authoringScopeId, string logicalName, int version)
        {
            lock (rows)
            {
                items.TryGetValue(authoringScopeId + "/" + logicalName, out List<ConfigurationItem> versions);
                ConfigurationItem found = version == 0 ? versions?.LastOrDefault() : versions?.FirstOrDefault(v => v.Version == version);
                if (found == null)
                {
                    throw new SmsException("The configuration item " + authoringScopeId + "/" + logicalName + " version " + version + " is not on the site.");
                }
                return found.Copy();
            }
        }

        internal IEnumerable<BaselineAssignment> AssignmentsOf(ConfigurationItem item)
        {
            int ciId;
            lock (rows)
            {
                if (!itemIds.TryGetValue(item.ModelName, out ciId))
                {
                    return new BaselineAssignment[0];
                }
            }
            return Rows("SMS_BaselineAssignment", r => (r["AssignedCIs"].IntegerArrayValue ?? new int[0]).Contains(ciId))
                .Select(r =>
                {
                    string collectionId = r["TargetCollectionID"].StringValue;
                    var collection = Rows("SMS_Collection", c => c["CollectionID"].StringValue == collectionId).FirstOrDefault();
                    return new BaselineAssignment(collection?["Name"].StringValue);
                })
                .ToList();
        }
    }
}
