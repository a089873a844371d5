/*
 * Integer spinner that keeps the text box and the Value dependency property in step. Typed text is
 * filtered to digits, parsed, clamped to MinValue..MaxValue and reported through the bubbling
 * ValueChanged event. The buttons move Value by Step and the Up and Down keys move it by one, each
 * raising IncreaseClicked or DecreaseClicked. Every such change also writes the text box, and its
 * TextChanged handler then parses and clamps again.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown : UserControl
    {
        /// <summary>
        /// Defaults to Int32.MinValue, the same as MinValue's default; the change callback mirrors
        /// each new value into the text box.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(Int32), typeof(NumericUpDown),
                new PropertyMetadata(Int32.MinValue, OnValuePropertyChanged));

        private static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumericUpDown));

        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof (int), typeof (NumericUpDown), new UIPropertyMetadata(1));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof (int), typeof (NumericUpDown), new UIPropertyMetadata(Int32.MinValue));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof (int), typeof (NumericUpDown), new UIPropertyMetadata(Int32.MaxValue));

        private static readonly RoutedEvent IncreaseClickedEvent =
            EventManager.RegisterRoutedEvent("IncreaseClicked",
                RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (NumericUpDown));

        private static readonly RoutedEvent DecreaseClickedEvent =
            EventManager.RegisterRoutedEvent("DecreaseClicked",
                RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (NumericUpDown));

        public NumericUpDown()
        {
            InitializeComponent();
            TbMain.LostFocus += (s, args) => TbMain.Text = Value.ToString();
        }

        /// <summary>
        /// Matches only strings of ASCII digits, including the empty string, so a minus sign can
        /// never be typed and negative values can only arrive through Value.
        /// </summary>
        private const string NumMatch = @"^[0-9]*$";

        /// <summary>
        /// Runs for every change of Value, including changes made through bindings or SetValue that
        /// skip the CLR setter, so the text keeps showing the current number.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var numericUpDown = target as NumericUpDown;
            if (numericUpDown != null)
                numericUpDown.TbMain.Text = e.NewValue.ToString();
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public int Value
        {
            get { return (int) GetValue(ValueProperty); }
            // Both this write and the property callback set the text, and each text change runs
            // TbMain_OnTextChanged, so setting Value re-enters the parsing and clamping.
            set { TbMain.Text = value.ToString(); SetValue(ValueProperty, value); }
        }

        public int Step
        {
            get { return (int) GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public int MinValue
        {
            get { return (int) GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int) GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Only the value before the step is compared with MaxValue, and IncreaseClicked is raised
        /// only when that comparison passes.
        /// </summary>
        private void IncrementButton_Click(object sender, RoutedEventArgs e)
        {
            if (Value < MaxValue)
            {
                Value += Step;
                RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
            }
        }
        public event RoutedEventHandler IncreaseClicked
        {
            add { AddHandler(IncreaseClickedEvent, value); }
            remove { RemoveHandler(IncreaseClickedEvent, value); }
        }
        private void DecrementButton_Click(object sender, RoutedEventArgs e)
        {
            if (Value > MinValue)
            {
                Value -= Step;
                RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
            }
        }

        public event RoutedEventHandler DecreaseClicked
        {
            add { AddHandler(DecreaseClickedEvent, value); }
            remove { RemoveHandler(DecreaseClickedEvent, value); }
        }

        /// <summary>
        /// Builds the text as it would read after inserting the typed characters at the caret, and
        /// cancels the input if that result is not all digits; with "12" and the caret at the end,
        /// typing "a" gives "12a" and is blocked.
        /// </summary>
        private void TbMain_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var tb = (TextBox) sender;
            var result = tb.Text.Insert(tb.CaretIndex, e.Text);
            e.Handled = !Regex.IsMatch(result, NumMatch, RegexOptions.IgnoreCase);
        }

        private void TbMain_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            // Empty text is skipped, so clearing the box leaves Value unchanged.
            if (!string.IsNullOrEmpty(tb.Text) && Regex.IsMatch(tb.Text, NumMatch, RegexOptions.IgnoreCase))
            {
                int parsed;
                // Digit-only text that does not fit in an Int32 is above any MaxValue.
                if (!int.TryParse(tb.Text, out parsed)) parsed = MaxValue;
                // A value below MinValue may be the start of a longer number, so it is not stored yet.
                if (parsed < MinValue) return;
                Value = parsed;
                // With MinValue 0 and MaxValue 100, typing "250" first stores 250 and the next
                // line then stores 100; ValueChanged is raised after the clamping.
                if (Value <= MinValue) Value = MinValue;
                if (Value >= MaxValue) Value = MaxValue;
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
            }
        }

        private void TbMain_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys always step by one, not by Step, and the key is not marked handled, so
            // the TextBox still receives it.
            if (e.IsDown && e.Key == Key.Up && Value < MaxValue)
            {
                Value++;
                RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
            }
            if (e.IsDown && e.Key == Key.Down && Value > MinValue)
            {
                Value--;
                RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
            }
        }

    }
}
