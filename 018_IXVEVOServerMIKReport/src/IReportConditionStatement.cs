/*
 * Describes one condition row of a report filter: bracket grouping, selection state, the logical
 * operator that joins it to other rows, display text, and a read-only query string.
 */
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.Report {
    public interface IReportConditionStatement {
        ConditionSelectionGroup SelectionGroup { get; set; }
        bool IsSelected { get; set; }
        LogicalOperator LogicalOperator { get; set; }
        /// <summary>
        /// Has only a getter, so callers can change the list's contents but cannot replace the
        /// list.
        /// </summary>
        List<LogicalOperator> LogicalOperatorList { get; }
        string Text { get; set; }
        bool ShowLogicalOperator { get; set; }
        string Query { get; }
        bool IsPartOfGroup { get; set; }
    }
}
