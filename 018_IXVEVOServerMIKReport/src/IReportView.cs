/*
 * Declares an internal view that is handed its report through a set-only property.
 */
namespace IXVEVO.Server.MIK.Report {
    internal interface IReportView {
        IMIKReport Report { set; }
    }
}
