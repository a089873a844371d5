/*
 * Declares the enumerations the report code uses: how conditions are joined, which policy a report
 * covers, bracket grouping of conditions, set operations, comparison kinds and property data
 * types. Most members carry a System.ComponentModel Description attribute whose text is the
 * display label, distinct from the member name.
 */
using System.ComponentModel;

namespace IXVEVO.Server.MIK.Report {

    public enum LogicalOperator {
        [Description("And")]
        And,
        [Description("Or")]
        Or,
        [Description("None")]
        None
    }

    public enum ReportType {
        [Description("Sure Start")]
        SURE_START_POLICY = 1,

        [Description("Power Management")]
        POWER_MGMT_POLICY = 3,

        [Description("BIOS Configuration")]
        BCU_POLICY = 8,

        [Description("BIOS Password")]
        BIOS_PASSWORD_POLICY = 9,

        [Description("Security Provisioning")]
        P21_PROVISION_POLICY = 14,

        /// <summary>
        /// Writing -0 is the same as 0, so NONE has value zero, while the other members use
        /// explicit values with gaps (1, 3, 8, 9, 14).
        /// </summary>
        [Description("None")]
        NONE = -0
    }

    public enum ConditionSelectionGroup {
        [Description("(")]
        Start,
        [Description(")")]
        End,
        [Description("None")]
        None
    }

    internal enum OperationType {
        /// <summary>
        /// With UDEFINED set to -1, implicit numbering makes INTERSECTION 0 and UNION 1.
        /// </summary>
        UDEFINED=-1,
        INTERSECTION,
        UNION
    }

    public enum HardwareInventoryCondition {
        [Description("Equal to")]
        Equal,
        [Description("Not Equal to")]
        NotEqual,
        [Description("Contains")]
        Contain,
        [Description("Does not contain")]
        NotContain
    }

    /// <summary>
    /// Unlike the other public enums, these members have no Description attribute.
    /// </summary>
    public enum HardwareInventoryPropertyDataType {
        String,
        Number,
        DateTime
    }
}
