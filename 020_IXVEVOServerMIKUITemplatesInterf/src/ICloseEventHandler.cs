using System.Linq;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    /// <summary>
    /// Interface used for triggering close policy from user control in Deployment plugin
    /// </summary>
    public interface ICloseEventHandler
    {
        /// <summary>
        /// Method called to close plugin UI
        /// </summary>
        void CloseTab();
    }
}
