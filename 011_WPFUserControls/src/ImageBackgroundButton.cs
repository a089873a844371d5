/*
 * The button of the report views (Run, Edit, Delete, Export, Details); it is used through the
 * ordinary Button members Content, ToolTip and Click.
 */
using System.Windows.Controls;

namespace WPFUserControls
{
    public class ImageBackgroundButton : Button
    {
    }
}
