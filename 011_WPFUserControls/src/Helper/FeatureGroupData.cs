/*
 * The label texts of one feature group on a plugin page (a heading and up to two lines of
 * description); TextBlockUserCotrol shows them when it is given one as its DataContext.
 */
namespace WPFUserControls.Helper
{
    public class FeatureGroupData
    {
        public FeatureGroupData(string label1, string label2) : this(label1, label2, "")
        {
        }

        public FeatureGroupData(string label1, string label2, string label3)
        {
            Label1 = label1;
            Label2 = label2;
            Label3 = label3;
        }

        public string Label1 { get; set; }
        public string Label2 { get; set; }
        public string Label3 { get; set; }
    }
}
