/*
 * Data types behind the report results and their conditions. DeviceInformation,
 * DeviceComplianceStatus and DeviceComplianceInformation describe a device and its compliance,
 * BulletinInformation a bulletin, ComputerProduct a model, and HardwareInventoryCriteria one
 * hardware condition. Several of these override Equals and GetHashCode on a key field and offer
 * IsAllowedInResultView, the case-insensitive text match that the result views use as a filter.
 * ReportConditionFactory builds blank default condition statements, and
 * HardwareInventoryOperatorList lists the comparisons each kind of value allows.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WPFUserControls.Helper;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Two instances are equal when their DeviceId matches, whatever their other fields hold, so
    /// hash-based sets and LINQ set operations treat them as one device.
    /// </summary>
    [Serializable]
    public class DeviceInformation
    {
        public DeviceInformation()
        {
            // Starts with an empty dictionary so the search loop does not meet a null
            // AdditionalProperties unless a caller assigns one.
            AdditionalProperties = new Dictionary<string, HardwareInventoryPropertyValue>();
        }

        // Common hardware properties
        public string DeviceId { get; set; }

        public string Model { get; set; }

        public string DeviceName { get; set; }

        public string Processor { get; set; }

        public string SerialNumber { get; set; }

        public string OSName { get; set; }

        public string OSVersion { get; set; }

        public string PhysicalMemorySize { get; set; }

        public override bool Equals(object obj)
        {
            var p = obj as DeviceInformation;
            if (p == null)
                return false;
            return p.DeviceId == DeviceId;
        }

        public override int GetHashCode()
        {
#pragma warning disable RECS0025 // Non-readonly field referenced in 'GetHashCode()'
            // A null DeviceId makes this throw NullReferenceException.
            return DeviceId.GetHashCode();
#pragma warning restore RECS0025 // Non-readonly field referenced in 'GetHashCode()'
        }

        // All other hardware properties additional to above
        public Dictionary<string, HardwareInventoryPropertyValue> AdditionalProperties { get; set; }

        public bool IsAllowedInResultView(string matchstring)
        {
            // An empty or null search text matches every device.
            if (string.IsNullOrEmpty(matchstring))
                return true;

            // Case-insensitive substring test on DeviceId, Model, DeviceName, Processor and
            // SerialNumber; OSName, OSVersion and PhysicalMemorySize are not searched. A null
            // field among those tested throws. For example, Model "Desk 400" matches "400" or
            // "DESK".
            if (DeviceId.Contains(matchstring,StringComparison.OrdinalIgnoreCase) ||
                Model.Contains(matchstring, StringComparison.OrdinalIgnoreCase) ||
                DeviceName.Contains(matchstring, StringComparison.OrdinalIgnoreCase) ||
                Processor.Contains(matchstring, StringComparison.OrdinalIgnoreCase) ||
                DeviceId.Contains(matchstring, StringComparison.OrdinalIgnoreCase) ||
                SerialNumber.Contains(matchstring, StringComparison.OrdinalIgnoreCase))
                return true;

            foreach (var pair in AdditionalProperties)
            {
                // Additional values that are null are skipped, and the first match ends the
                // search.
                if (pair.Value.Value!=null && pair.Value.Value.Contains(matchstring, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Name and value of one hardware property beyond the fixed fields of DeviceInformation.
    /// </summary>
    public class HardwareInventoryPropertyValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
    [Serializable]
    public class DeviceComplianceStatus
    {
        public bool Status { get; set; }
        public string CI_ModelName { get; set; }
        public DateTime ComplianceStartTime { get; set; }
    }
    [Serializable]
    public class DeviceComplianceInformation
    {
        public DeviceInformation DeviceInfo { get; set; }
        public DeviceComplianceStatus ComplianceStatus { get; set; }
        public bool IsCompliant 
        { 
            // No status counts as not compliant, and the private setter does nothing when there is
            // no status.
            get => ComplianceStatus != null && ComplianceStatus.Status;
            private set 
            {
                if (ComplianceStatus != null)
                    ComplianceStatus.Status = value;
            }
        }

        public bool IsAllowedInResultView(string matchText)
        {
            // Empty text matches even without DeviceInfo; otherwise matching is passed to the
            // device fields.
            if (string.IsNullOrEmpty(matchText))
                return true;
            if (DeviceInfo == null)
                return false;
            return DeviceInfo.IsAllowedInResultView(matchText);
        }
    }

    [Serializable]
    public class BulletinInformation
    {
        public string Types { get; set; }
        public int ProductCount { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string Title { get; set; }
        public string Softpaqs { get; set; } // Softpaq IDs

        public bool IsAllowedInResultView(string matchstring)
        {
            if (string.IsNullOrEmpty(matchstring))
                return true;

            // Searches only Title, Softpaqs and Types, ignoring case; a null field among them
            // throws.
            if (Title.Contains(matchstring, StringComparison.OrdinalIgnoreCase) ||
                Softpaqs.Contains(matchstring, StringComparison.OrdinalIgnoreCase) ||
                Types.Contains(matchstring, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        public override bool Equals(object obj)
        {
            try
            {
                // Equality is by Title alone. A null or non-bulletin argument leaves p null, and
                // the exception that follows is logged and gives false.
                BulletinInformation p = obj as BulletinInformation;
                if (Title == p.Title)
                    return true;
            }
            catch(Exception ex)
            {
                LogService.GetInstance().Error(ex, "Equals");
            }
            return false;
        }

        public override int GetHashCode()
        {
#pragma warning disable RECS0025 // Non-readonly field referenced in 'GetHashCode()'
            // Uses the same key as Equals; a null Title throws.
            return Title.GetHashCode();
#pragma warning restore RECS0025 // Non-readonly field referenced in 'GetHashCode()'
        }

    }



    [Serializable]
    public class ComputerProduct
    {
        private string modelName = "";
        private string productId = "";

        public ComputerProduct(string baseBoardProductId, string modelName)
        {
            productId = baseBoardProductId;
            this.modelName = modelName;
        }

        public string BaseboardProductId
        {
            get
            {
                return productId;
            }
        }

        public string ModelName
        {
            get
            {
                return modelName;
            }
        }

        public string ProductName
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Falls back to "Product &lt;id&gt;" when there is no model name; ProductName returns the
        /// same text.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(modelName))
                return string.Format("Product {0}", productId);
            return modelName;
        }

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                ComputerProduct product = (ComputerProduct)obj;
                return this.modelName == product.modelName
                    && this.productId == product.productId;
            }
        }

        public override int GetHashCode()
        {
            // Computes (17 * 23 + hash of productId) * 31 + hash of modelName, built from the same
            // two fields that Equals compares.
            int hash = 17;
            hash = hash * 23 + productId.GetHashCode();
            return (hash * 31 + modelName.GetHashCode());
        }
    }
    [Serializable]
    public class HardwareInventoryCriteria
    {
        string className;
        string fieldName;
        string inputValue;
        HardwareInventoryCondition condition;

        public HardwareInventoryCriteria(string className, string fieldName, HardwareInventoryCondition condition, string value, bool showCondition = true)
        {
            ShowCondition = showCondition;
            this.className = className;
            this.fieldName = fieldName;
            inputValue = value;
            this.condition = condition;
        }

        public string Query { get; set; }

        public string Description
        {
            // Built from the constructor values; for example, class Bios, field Version, condition
            // Equal and value 1.2 give "Bios.Version Equal 1.2". Query and Condition are set
            // separately.
            get => String.Format("{0}.{1} {2} {3}", className, fieldName, condition, inputValue);
        }

        public LogicalOperator Condition {get; set;}

        public bool ShowCondition { get; set; }
    }
    
    public static class ReportConditionFactory
    {
        public static IReportConditionStatement CreateDefaultConditionStatement(Type conditionType)
        {
            // Each known type gets a statement with no selection group, the And operator, empty
            // strings and a null argument. They differ only in the default comparison: Equal for
            // hardware inventory and Contain for bulletins.
            if (conditionType == typeof(HardwareInventoryConditionStatement))
            {
                return new HardwareInventoryConditionStatement(ConditionSelectionGroup.None,
                    LogicalOperator.And, "", null, 
                    HardwareInventoryCondition.Equal, "");
            }
            else if (conditionType == typeof(BulletinConditionStatement))
            {
                return new BulletinConditionStatement(ConditionSelectionGroup.None,
                    LogicalOperator.And, "", null,
                    BulletinCondition.Contain, "");
            }

            // Any other type is logged and yields null, so callers must check the result.
            LogService.GetInstance().Error("Invalid report condition. Type is {0}", conditionType.ToString());
            return null;
        }
    }
    public static class HardwareInventoryOperatorList
    {
        /// <summary>
        /// String values allow substring and equality tests, while date-time and number values
        /// allow only Equal and NotEqual.
        /// </summary>
        public static readonly List<HardwareInventoryCondition> conditionsForStringType = new List<HardwareInventoryCondition>()
        {
            HardwareInventoryCondition.Contain,
            HardwareInventoryCondition.NotContain,
            HardwareInventoryCondition.Equal,
            HardwareInventoryCondition.NotEqual
        };

        public static readonly List<HardwareInventoryCondition> conditionsForDateTimeType = new List<HardwareInventoryCondition>()
        {
            HardwareInventoryCondition.Equal,
            HardwareInventoryCondition.NotEqual,
        };

        public static readonly List<HardwareInventoryCondition> conditionsForNumberType = new List<HardwareInventoryCondition>()
        {
            HardwareInventoryCondition.Equal,
            HardwareInventoryCondition.NotEqual
        };
    }
}
