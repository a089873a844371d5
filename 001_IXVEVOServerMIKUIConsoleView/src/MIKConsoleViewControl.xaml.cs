using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace IXVEVO.Server.MIK.UI.ConsoleView
{
    /// <summary>
    ///   Interaction logic for MIKConsoleViewControl.xaml
    /// </summary>
    public partial class MIKConsoleViewControl : UserControl
    {
        /// <summary>The CreatePolicyButton is being clicked event</summary>

        public event EventHandler CreatePolicyButtonClicked;
        public event EventHandler EditPolicyButtonClicked;

        /// <summary>
        ///   Gets or sets the plugin name.
        /// </summary>
        /// <value>The plugin name.</value>
        public string PluginName
        {
            get { return tbkPluginName.Text; }
            set { tbkPluginName.Text = value; }
        }

        /// <summary>
        ///   Gets or sets the plugin description.
        /// </summary>
        /// <value>The plugin description.</value>
        public string PluginDescription
        {
            get { return tbkDescription.Text; }
            set
            {
                tbkDescription.Text = value;
            }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "MIKConsoleViewControl" /> class.
        /// </summary>
        public MIKConsoleViewControl()
        {
            InitializeComponent();
        }

        private void Create_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            CreatePolicyButtonClicked(this,e);            
        }

        private void Edit_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            EditPolicyButtonClicked(this,e);            
        }
    }
}
