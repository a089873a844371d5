/*
 * One column-chooser row of ColumnSelector: column label, tick state and the Category used for
 * grouping and sorting.
 */
namespace WPFUserControls
{
    public class ColumnSelection
    {
        /// <summary>
        /// The label of the gridView column
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Is the column shown or not
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// The category the GridViewColumn belongs to
        /// </summary>
        public string Category { get; set; }
    }
}
