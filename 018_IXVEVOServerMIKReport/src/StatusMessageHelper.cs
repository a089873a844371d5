using System.Windows;
using WPFUserControls;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Helper class for printing status message on status panel.
    /// </summary>
    internal static class StatusMessageHelper
    {
        private static StatusPanel statusPanel;

        public static void Initialize(StatusPanel panel)
        {
            if (statusPanel == null)
            {
                statusPanel = panel;
            }
        }

        /// <summary>
        /// Updates texts on status panel. Empty text is used to clear status panel.
        /// </summary>
        /// <param name="message"></param>
        public static void WriteMessage(string message)
        {
            if (statusPanel != null)
            {
                if (message != "")
                {
                    //Status panel is hidden by default. So make it visible.
                    statusPanel.Visibility = Visibility.Visible;
                    statusPanel.Prompt = message;
                }
                else
                {
                    statusPanel.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
