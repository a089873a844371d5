using System.Resources;
using Microsoft.ConfigurationManagement.AdminConsole.Views.Common;


namespace IXVEVO.Server.MIK.UI.ConsoleView
{
    /// <summary>
    /// Class implements overview base class
    /// </summary>
    public class MIKView:OverviewBase
    {
        /// <summary>
        /// Constructor creates the instance of the view.
        /// </summary>
		public MIKView()
        {
                
        }
    }
}
