/*
 * Combines two inner sliders, LowerSlider and UpperSlider, into one range picker and paints
 * borderTrackBar over the span between them. Value-changed handlers, hooked once the control has
 * loaded, stop the two thumbs from meeting by pushing the other thumb one step away. A shared
 * dependency property callback pulls the sliders back into order and redraws the highlighted span
 * whenever Minimum, Maximum, LowerValue or UpperValue changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Interaction logic for RangeSlider.xaml
    /// </summary>
    public partial class RangeSlider : UserControl
    {
        public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0d,
            new PropertyChangedCallback(PropertyChanged)));

        public static readonly DependencyProperty LowerValueProperty =
        DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0d, new PropertyChangedCallback(PropertyChanged)));

        public static readonly DependencyProperty UpperValueProperty =
        DependencyProperty.Register("UpperValue", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(0.0d, new PropertyChangedCallback(PropertyChanged)));

        /// <summary>
        /// Defaults to 1.0 while Minimum defaults to 0.0, so the range width used in
        /// SetProgressBorder starts at 1.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider), new UIPropertyMetadata(1.0d,
            new PropertyChangedCallback(PropertyChanged)));

        public RangeSlider()
        {
            InitializeComponent();
            this.Loaded += Slider_Loaded;
        }
     

        /// <summary>
        /// The handlers are attached here rather than in the constructor, so values applied during
        /// initialization do not pass through the thumb rules. By Loaded, layout has measured
        /// ActualWidth, so the first border drawing uses the real width.
        /// </summary>
        private void Slider_Loaded(object sender, RoutedEventArgs e)
        {
            // hook events
            LowerSlider.ValueChanged += LowerSlider_ValueChanged;
            UpperSlider.ValueChanged += UpperSlider_ValueChanged;

            SetProgressBorder();
        }
        /// <summary>
        /// Maps both values from the Minimum..Maximum range onto the control width and uses them as
        /// the left and right margins. With width 240, range 0..24, lower 6 and upper 18, the left
        /// margin is 240*6/24 = 60 and the right margin is 240 - 180 = 60.
        /// </summary>
        private void SetProgressBorder()
        {
            // set selection range border
            double lowerThumVal = (this.ActualWidth * (LowerValue - Minimum) / (Maximum - Minimum));
            double higherThumbVal = (this.ActualWidth * (UpperValue - Minimum) / (Maximum - Minimum));
            higherThumbVal = this.ActualWidth - higherThumbVal;

            System.Drawing.Color clr = System.Drawing.ColorTranslator.FromHtml("#017DBB");

            borderTrackBar.Fill = new SolidColorBrush(Color.FromRgb(clr.R, clr.G, clr.B));
            borderTrackBar.Margin = new Thickness(lowerThumVal, 0, higherThumbVal, 0); //defining border margins
        }

        /// <summary>
        /// Setting Value here raises ValueChanged again, so the rules run once more on the new
        /// value. A lower thumb at 24 is moved back to 23. A lower thumb landing on the upper one,
        /// for example both at 10, pushes the upper thumb to 11.
        /// </summary>
        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (LowerSlider.Value == 24)
              LowerSlider.Value= 23;
            else if (LowerSlider.Value == UpperSlider.Value)
                UpperSlider.Value++;
        }

        /// <summary>
        /// Mirrors the lower rule: an upper thumb at 0 is moved to 1. An upper thumb landing on the
        /// lower one, for example both at 5, pushes the lower thumb to 4.
        /// </summary>
        private void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (UpperSlider.Value == 0)
                UpperSlider.Value = 1;
            else if (UpperSlider.Value == LowerSlider.Value)
                LowerSlider.Value--;
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set
            {

                SetValue(MinimumProperty, value);
            }
        }

        public double LowerValue
        {
            get { return (double)GetValue(LowerValueProperty); }
            set
            {
                SetValue(LowerValueProperty, value);
            }
        }

        public double UpperValue
        {
            get { return (double)GetValue(UpperValueProperty); }
            set
            {

                SetValue(UpperValueProperty, value);
            }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set
            {


                SetValue(MaximumProperty, value);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1801:ReviewUnusedParameters", MessageId = "e")]
        [SuppressMessage("Microsoft.Performance", "CA1801:ReviewUnusedParameters", MessageId = "d")]
        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Compares the inner sliders' current values rather than the changed property's new
            // value. It redraws the border for every one of the four properties.
            RangeSlider rs = (RangeSlider)d;

            if (e.Property == RangeSlider.LowerValueProperty)
            {
                //update upper slider range based in lower value
                rs.UpperSlider.Value = Math.Max(rs.UpperSlider.Value, rs.LowerSlider.Value);
            }
            else if (e.Property == RangeSlider.UpperValueProperty)
            {
                rs.LowerSlider.Value = Math.Min(rs.LowerSlider.Value, rs.UpperSlider.Value);
            }

            rs.SetProgressBorder();
        }
    }
}
