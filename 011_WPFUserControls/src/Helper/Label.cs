/*
 * A label type of the helper namespace. Its users only name it in a using alias
 * (using Label = WPFUserControls.Helper.Label), which keeps "Label" from meaning the WPF or
 * Windows Forms control; no member of it is called.
 */
namespace WPFUserControls.Helper
{
    public class Label
    {
    }
}
