/*
 * Exposes a start and a stop DateTime as dependency properties so the XAML layout and outside
 * bindings can share them. The class adds no behaviour beyond InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Interaction logic for TimespanSelector.xaml
    /// </summary>
    public partial class TimespanSelector : UserControl
    {
        /// <summary>
        /// Registered without metadata, so both properties start at DateTime's default value, and
        /// no callback or check ties StopTime to StartTime.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
       DependencyProperty.Register("StartTime", typeof(DateTime), typeof(TimespanSelector));

        public static readonly DependencyProperty StopTimeProperty =
        DependencyProperty.Register("StopTime", typeof(DateTime), typeof(TimespanSelector));

        public DateTime StartTime
        {
            get
            {
                return (DateTime)GetValue(StartTimeProperty);
            }
            set
            {
                SetValue(StartTimeProperty, value);
            }
        }

        public DateTime StopTime
        {
            get
            {
                return (DateTime)GetValue(StopTimeProperty);
            }
            set
            {
                SetValue(StopTimeProperty, value);
            }
        }

        public TimespanSelector()
        {
            InitializeComponent();
        }
    }
}
