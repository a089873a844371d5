/*
 * Console controller that, on EndInit, creates a Launcher, passes it the console's
 * ConnectionManager and makes it the view's Content. Any exception is reported in a detailed
 * dialog, logged, and followed by a generic error dialog, and the content is not assigned.
 */
using Microsoft.ConfigurationManagement.AdminConsole.Views.Common;
using System;
using System.Windows;

namespace IXVEVO.Server.MIK.Report
{
    public class ReportController : OverviewControllerBase
    {
        public ReportController()
        {
        }

        public override void BeginInit()
        {
            base.BeginInit();
        }

        public string DisplayName { get; set; }
        public string DisplayDescription { get; set; }
        public override void EndInit()
        {
            base.EndInit();
            try
            {
                //// Creating an instance of Launcher control
                Launcher launcher = new Launcher();

                // Passing ConnectionManager to UX control
                launcher.ConnectionManager = this.ConnectionManager;

                // Setting launcher control as content of console's client area
                Content = launcher;
            }
            catch (Exception e)
            {
                // Builds the first dialog from the message and stack trace, plus those of the
                // inner exception when there is one; empty strings stand in when it is missing.
                string message = e.Message;
                string stackTrace = e.StackTrace;
                string innMessage = "";
                string innStackTrace = "";
                if (e.InnerException != null)
                {
                    innMessage = e.InnerException.Message;
                    innStackTrace = e.InnerException.StackTrace;
                }
                MessageBox.Show(String.Format("Excecption: {0}\n{1}\nInner Exception: {2}\n{3}", message, stackTrace, innMessage, innStackTrace), Properties.Resources.ErrorMessageTitle);
                IXVEVO.Server.MIK.Logger.LogService.GetInstance().Error(e);
                MessageBox.Show(Properties.Resources.GeneralError, Properties.Resources.ErrorMessageTitle);

            }
        }
    }
}
