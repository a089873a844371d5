/*
 * Two holders carry the cell templates and the header texts of the four property columns (class,
 * field, condition, input) that ReportConditionStatementEditor adds. Their values are set only in
 * their constructors. The editor rebuilds its columns whenever either holder is assigned, and it
 * uses blank headers when no header holder is set.
 */
using System.Windows;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// The cell templates of the four property columns of ReportConditionStatementEditor.
    /// </summary>
    public class PropertyDataTemplates
    {
        /// <summary>
        /// The argument order matches the column order in the editor: class, field, condition,
        /// input.
        /// </summary>
        public PropertyDataTemplates(DataTemplate classTemplate, DataTemplate fieldTemplate, DataTemplate conditionTemplate, DataTemplate inputTemplate)
        {
            ClassTemplate = classTemplate;
            FieldTemplate = fieldTemplate;
            ConditionTemplate = conditionTemplate;
            InputTemplate = inputTemplate;
        }

        public DataTemplate ClassTemplate { get; private set; }
        public DataTemplate FieldTemplate { get; private set; }
        public DataTemplate ConditionTemplate { get; private set; }
        public DataTemplate InputTemplate { get; private set; }
    }

    /// <summary>
    /// The headers of the four property columns of ReportConditionStatementEditor.
    /// </summary>
    public class PropertyColumnHeaders
    {
        /// <summary>
        /// The argument order matches the template order: class, field, condition, input.
        /// </summary>
        public PropertyColumnHeaders(string classHeader, string fieldHeader, string conditionHeader, string inputHeader)
        {
            ClassHeader = classHeader;
            FieldHeader = fieldHeader;
            ConditionHeader = conditionHeader;
            InputHeader = inputHeader;
        }

        public string ClassHeader { get; private set; }
        public string FieldHeader { get; private set; }
        public string ConditionHeader { get; private set; }
        public string InputHeader { get; private set; }
    }
}
