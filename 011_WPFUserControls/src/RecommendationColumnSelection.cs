/*
 * One column-chooser row: column name, tick state and the Category used for grouping and sorting;
 * it raises no change notifications.
 */
namespace WPFUserControls
{
    public class RecommendationColumnSelection
    {
        /// <summary>
        /// The name of the gridView column
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// Is the checkBox selected or not
        /// </summary>
        public bool IsChecked { get; set; }
        /// <summary>
        /// The category the GridViewColumn belongs to
        /// </summary>
        public string Category { get; set; }
    }
}
