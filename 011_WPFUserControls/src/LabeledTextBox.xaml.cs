/*
 * Wraps a single TextBox, exposing its text through Text and passing its TextChanged notifications
 * on to at most one subscriber, with this control as the sender. PromptText is a dependency
 * property so it can be bound or styled, and the constructor sets it to "Default" after the XAML
 * has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for LabeledTextBox.xaml
    /// </summary>
    public partial class LabeledTextBox : UserControl
    {
        public static readonly DependencyProperty PromptTextProperty =
            DependencyProperty.Register("PromptText", typeof(string), typeof(LabeledTextBox));

        /// <summary>
        /// Reads and writes the inner TextField directly, so it is not a dependency property and
        /// cannot be the target of a binding.
        /// </summary>
        public string Text
        {
            get { return TextField.Text; }
            set
            {
                TextField.Text = value;
            }
        }

        public delegate void TextChangedDelegate(object sender, TextChangedEventArgs e);

        public event TextChangedDelegate TextChanged
        {
            // Only the first handler is stored; further adds are ignored while one is attached.
            add { if (OnTextChanged == null) OnTextChanged += value; }
            remove { if (OnTextChanged != null) OnTextChanged -= value; }
        }

        protected event TextChangedDelegate OnTextChanged;

        public LabeledTextBox()
        {
            InitializeComponent();
            SetCurrentValue(PromptTextProperty, "Default");
        }

        public string PromptText
        {
            get { return (string)GetValue(PromptTextProperty); }
            set { SetValue(PromptTextProperty, value); }
        }

        private void TextField_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (OnTextChanged != null)
            {
                // Once the event has been passed on, the routed event is marked handled so it
                // stops bubbling beyond this control.
                OnTextChanged(this, e);
                e.Handled = true;
            }
        }

        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TextArea_TextChanged(object sender, TextChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
