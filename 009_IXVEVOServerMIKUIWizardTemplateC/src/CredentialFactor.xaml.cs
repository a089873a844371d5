/*
 * Wraps the inner toggle button, exposing a bindable CredentialText and re-raising its Click as
 * ClickedEvent.
 */
#pragma warning disable 1591

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity {
    public partial class CredentialFactor : System.Windows.Controls.UserControl {
        /// <summary>
        /// Registered without metadata, so CredentialText is null until set or bound.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CredentialTextProperty = System.Windows.DependencyProperty.Register("CredentialText", typeof(string), typeof(CredentialFactor));
        public string CredentialText {
            get {
                return (string)GetValue(CredentialTextProperty);
            }
            set {
                SetValue(CredentialTextProperty, value);
            }
        }

        public event System.Windows.RoutedEventHandler ClickedEvent;

        public CredentialFactor() {
            InitializeComponent();
        }
        private void tgbtn_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Handlers receive the inner toggle button as sender, not this control.
            ClickedEvent?.Invoke(sender, e);
        }
    }
}
