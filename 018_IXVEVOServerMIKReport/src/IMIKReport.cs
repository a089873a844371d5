/*
 * Defines the report contract and the delegates that carry a report, a saved report name, or no
 * argument for a saved-reports notification.
 */
namespace IXVEVO.Server.MIK.Report {

    public delegate void ReportEventHandler(IMIKReport report);
    public delegate void SaveReportEventHandler(string reportName);

    internal delegate void ViewSavedReportsHandler();

    public interface IMIKReport {
        /// <summary>
        /// Generate and ResultObject are both typed as object, so callers must cast to the concrete
        /// result.
        /// </summary>
        object Generate();
        object ResultObject {
            get;
        }
        bool Load(string sFilePath);
        bool Save(string sFilePath);
        bool Export(string sFilePath);
        string QueryString { get; }
        string Name { get; }
        System.DateTime LastUpdatedTime { get; }
        bool IsValid { get; }
    }
}
