/*
 * Shows one page at a time: setting SelectedItem (a page control) makes it the displayed content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFUserControls
{
    public class WidgetContainer : ContentControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(WidgetContainer),
                new PropertyMetadata(null, (d, e) => ((WidgetContainer)d).Content = e.NewValue));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
    }
}
