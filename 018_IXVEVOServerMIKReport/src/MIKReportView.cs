/*
 * Console view that adds nothing to OverviewBase except a parameterless constructor.
 */
using Microsoft.ConfigurationManagement.AdminConsole.Views.Common;

namespace IXVEVO.Server.MIK.Report
{
    public class MIKReportView : OverviewBase
    {
        public MIKReportView()
        {
        }
    }
}
