/*
 * Pairs a display label with a separate value; ToString yields only the label.
 */
namespace Plugin.MibeTia.Entities
{
    public class ComboBoxItem
    {
        public string Label { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Label;
        }
    }
}
