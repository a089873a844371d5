using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace IXVEVO.Server.MIK.UI.ConsoleView
{
    /// <summary>
    ///   Interaction logic for MIKBiosPasswordControl.xaml
    /// </summary>
    public partial class MIKBiosPasswordControl : UserControl
    {
        /// <summary>The Launch link is being clicked event</summary>

        public event EventHandler LaunchButtonClicked;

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
        ///   Initializes a new instance of the <see cref = "MIKBiosPasswordControl" /> class.
        /// </summary>
        public MIKBiosPasswordControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Launch link functionality on click event
        /// </summary>
        private void Launch_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            LaunchButtonClicked(this,e);
        }
    }
}
