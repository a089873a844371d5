using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// The rules of the criteria list that ReportConditionStatementEditor edits: the first criterion has no logical
    /// operator, and a group "( ... )" spans the selected criteria, from the first to the last, outside any other group.
    /// </summary>
    internal static class ConditionStatementGroups
    {
        internal static void RefreshOperators(IList<IReportConditionStatement> statements)
        {
            for (int i = 0; i < statements.Count; i++)
            {
                statements[i].ShowLogicalOperator = i > 0;
            }
        }

        /// <summary>Groups the selected criteria; false when fewer than two are selected or one is part of another group.</summary>
        internal static bool GroupSelected(IList<IReportConditionStatement> statements)
        {
            var selected = statements.Where(s => s.IsSelected).ToList();
            if (selected.Count < 2)
            {
                return false;
            }
            int first = statements.IndexOf(selected[0]);
            int last = statements.IndexOf(selected[selected.Count - 1]);
            if (statements.Skip(first).Take(last - first + 1).Any(s => s.IsPartOfGroup))
            {
                return false;
            }
            for (int i = first; i <= last; i++)
            {
                statements[i].IsPartOfGroup = true;
                statements[i].IsSelected = false;
                statements[i].SelectionGroup = ConditionSelectionGroup.None;
            }
            statements[first].SelectionGroup = ConditionSelectionGroup.Start;
            statements[last].SelectionGroup = ConditionSelectionGroup.End;
            return true;
        }

        internal static void ClearGroups(IList<IReportConditionStatement> statements)
        {
            foreach (var statement in statements)
            {
                statement.SelectionGroup = ConditionSelectionGroup.None;
                statement.IsPartOfGroup = false;
                statement.IsSelected = false;
            }
        }

        /// <summary>Removes the selected criteria (at least one stays); the groups are cleared, as they may have lost an end.</summary>
        internal static void RemoveSelected(IList<IReportConditionStatement> statements)
        {
            foreach (var statement in statements.Where(s => s.IsSelected).ToList())
            {
                if (statements.Count > 1)
                {
                    statements.Remove(statement);
                }
            }
            ClearGroups(statements);
            RefreshOperators(statements);
        }
    }
}
