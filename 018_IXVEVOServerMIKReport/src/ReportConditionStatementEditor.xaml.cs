/*
 * Keeps the criteria in an observable list bound to the list view. Whenever templates or headers
 * are assigned, it rebuilds the four property columns after the fixed XAML columns. Removing,
 * grouping and clearing groups act on that list through ConditionStatementGroups, and loading or
 * adding a row refreshes the rows' logical operators. New rows take the statement type of the
 * first row, or HardwareInventoryConditionStatement when there is none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Edits the criteria of a report: one row per condition statement, with its logical operator, its group
    /// marks and the four property columns whose templates and headers the report page hands in.
    /// </summary>
    public partial class ReportConditionStatementEditor : UserControl
    {
        private readonly ObservableCollection<IReportConditionStatement> statements = new ObservableCollection<IReportConditionStatement>();
        /// <summary>
        /// This is the number of columns declared in XAML, counted right after InitializeComponent.
        /// BuildPropertyColumns keeps these columns and replaces only the ones after them.
        /// </summary>
        private readonly int fixedColumnCount;
        private PropertyDataTemplates propertyTemplates;
        private PropertyColumnHeaders propertyHeaders;

        public ReportConditionStatementEditor()
        {
            InitializeComponent();
            fixedColumnCount = gridConditions.Columns.Count;
            lstConditions.ItemsSource = statements;
        }

        public PropertyDataTemplates PropertyTemplates
        {
            get { return propertyTemplates; }
            // Setting either templates or headers rebuilds the columns, so they may be set in any
            // order. If headers come first, no property columns appear until templates arrive.
            set { propertyTemplates = value; BuildPropertyColumns(); }
        }

        public PropertyColumnHeaders PropertyHeaders
        {
            get { return propertyHeaders; }
            set { propertyHeaders = value; BuildPropertyColumns(); }
        }

        public List<IReportConditionStatement> ConditionStatements
        {
            // The getter returns a copy, so changing the returned list does not change the rows.
            get { return statements.ToList(); }
            set
            {
                statements.Clear();
                // A null list loads as no rows, and RefreshOperators then runs on whatever was
                // loaded.
                foreach (var statement in value ?? new List<IReportConditionStatement>())
                {
                    statements.Add(statement);
                }
                ConditionStatementGroups.RefreshOperators(statements);
            }
        }

        /// <summary>Starts again with one empty criterion of the kind being edited.</summary>
        public void Reset()
        {
            // Keeps the type of the first row, so a reset only switches the statement type when
            // the list was empty.
            Type kind = statements.Count > 0 ? statements[0].GetType() : typeof(HardwareInventoryConditionStatement);
            ConditionStatements = new List<IReportConditionStatement>() { ReportConditionFactory.CreateDefaultConditionStatement(kind) };
        }

        private void BuildPropertyColumns()
        {
            // Repeated removal at fixedColumnCount strips the property columns added earlier. For
            // example, with 3 fixed and 7 total columns, it removes index 3 four times.
            while (gridConditions.Columns.Count > fixedColumnCount)
            {
                gridConditions.Columns.RemoveAt(fixedColumnCount);
            }
            // Without templates, the grid keeps only the fixed columns.
            if (propertyTemplates == null)
            {
                return;
            }
            // Missing headers give blank header text rather than no columns.
            var headers = propertyHeaders ?? new PropertyColumnHeaders("", "", "", "");
            AddColumn(headers.ClassHeader, propertyTemplates.ClassTemplate);
            AddColumn(headers.FieldHeader, propertyTemplates.FieldTemplate);
            AddColumn(headers.ConditionHeader, propertyTemplates.ConditionTemplate);
            AddColumn(headers.InputHeader, propertyTemplates.InputTemplate);
        }

        private void AddColumn(string header, DataTemplate template)
        {
            // Each property column gets a fixed width of 180.
            gridConditions.Columns.Add(new GridViewColumn() { Header = header, CellTemplate = template, Width = 180 });
        }

        private void btnAddCriteria_Click(object sender, RoutedEventArgs e)
        {
            // The new row copies the type of the first row, not of the selected row.
            Type kind = statements.Count > 0 ? statements[0].GetType() : typeof(HardwareInventoryConditionStatement);
            statements.Add(ReportConditionFactory.CreateDefaultConditionStatement(kind));
            ConditionStatementGroups.RefreshOperators(statements);
        }

        private void btnDeleteCriteria_Click(object sender, RoutedEventArgs e)
        {
            ConditionStatementGroups.RemoveSelected(statements);
        }

        private void btnGroupSelected_Click(object sender, RoutedEventArgs e)
        {
            // A false result from GroupSelected is only reported with the
            // ConditionsPartOfAnotherGroup message; nothing else is done here.
            if (!ConditionStatementGroups.GroupSelected(statements))
            {
                MessageBox.Show(Properties.Resources.ConditionsPartOfAnotherGroup, Properties.Resources.GroupSelected);
            }
        }

        private void btnClearGroups_Click(object sender, RoutedEventArgs e)
        {
            ConditionStatementGroups.ClearGroups(statements);
        }
    }
}
