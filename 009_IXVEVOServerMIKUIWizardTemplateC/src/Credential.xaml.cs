/*
 * Shows one CredentialTuple held in the bindable Value property, and raises DeleteHandler when its
 * close image gets a left-button release so the host can remove that entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for Credential.xaml
    /// </summary>
    public partial class Credential : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(CredentialTuple), typeof(Credential));
        public event EventHandler DeleteHandler;
        public CredentialTuple Value
        {
            get { return (CredentialTuple)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Credential()
        {
            InitializeComponent();
        }

        private void CloseImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Passes Value rather than this as the sender, so handlers get the CredentialTuple
            // itself, or null if Value was never set; with no subscriber nothing happens.
            DeleteHandler?.Invoke(Value, e);
        }

    }
}
