/*
 * Panel shown after a policy is saved, holding two message lines and a Deploy button whose click
 * raises DeployPolicy for a single subscriber. HideDeployButton shows or hides all three together,
 * and ContainerForm carries a Windows Forms form reference for the host.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for PolicySaveCompletionWindow.xaml
    /// </summary>
    public partial class PolicySaveCompletionWindow : UserControl
    {
        public delegate void DeployDelegate();
        public event DeployDelegate DeployPolicy
        {
            // Only the first handler is kept; further adds are ignored while one is attached.
            add { if (DeployEvent == null) DeployEvent += value; }
            remove { if (DeployEvent != null) DeployEvent -= value; }
        }
        protected event DeployDelegate DeployEvent;

        /// <summary>
        /// Only stored here; it is null from construction until the host assigns it.
        /// </summary>
        private System.Windows.Forms.Form parentForm;
        public System.Windows.Forms.Form ContainerForm
        {
            get { return parentForm; }
            set { parentForm = value; }
        }
        public PolicySaveCompletionWindow()
        {
            InitializeComponent();
            parentForm = null;
        }


        public bool HideDeployButton
        {
            set 
            {
                // Passing false hides the button and both messages, and passing true shows them;
                // Hidden keeps their layout space.
                if (value == false)
                {
                    btnDeploy.Visibility = System.Windows.Visibility.Hidden;
                    savePolicyMsg1.Visibility = System.Windows.Visibility.Hidden;
                    savePolicyMsg2.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    btnDeploy.Visibility = System.Windows.Visibility.Visible;
                    savePolicyMsg1.Visibility = System.Windows.Visibility.Visible;
                    savePolicyMsg2.Visibility = System.Windows.Visibility.Visible;
                }
                
            }
            
        }

        private void btnDeploy_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing if no handler is attached.
            if (DeployEvent != null)
                DeployEvent();
            
        }
    }
}
