/*
 * Shows the saved reports: the constructor loads every saved file through ReportIOUtils into a
 * list bound to reportExplorer. Run and Edit buttons raise events with their row's report, and
 * Delete removes the file first and then the row. Reloading is lazy: ReportSavedEventHandler only
 * sets a flag, and RefreshReportsList reloads from disk only when that flag is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Interaction logic for SavedReport.xaml
    /// </summary>
    public partial class SavedReport : UserControl
    {
        /// <summary>
        /// The same list instance stays the ItemsSource and is refilled in place; List raises no
        /// change notifications, so Items.Refresh is called after changes.
        /// </summary>
        List<IMIKReport> reports = new List<IMIKReport>();
        private event ReportEventHandler runReportEvent;
        private event ReportEventHandler editReportEvent;

        public SavedReport()
        {
            InitializeComponent();
            InitialiseReportsList();
            reportExplorer.ItemsSource = reports;
        }

        private void InitialiseReportsList()
        {
            List<string> reportFiles = ReportIOUtils.GetSavedHardwareReportFileNames();
            reports.Clear();
            foreach (var report in reportFiles)
            {
                var loadReport = ReportIOUtils.LoadReport(report);
                // Files that fail to load come back as null and are left out of the list without
                // any message.
                if(loadReport != null)
                { 
                    reports.Add(loadReport);
                }
            }
            refreshNeeded = false;
        }

        public void ReportSavedEventHandler(string reportName)
        {
            // A save only marks the list as stale; the disk reload waits until RefreshReportsList
            // is called.
            refreshNeeded = true;
        }

        public event ReportEventHandler RunReport
        {
            add { runReportEvent += value; }
            remove { runReportEvent -= value; }
        }

        public event ReportEventHandler EditReport
        {
            add { editReportEvent += value; }
            remove { editReportEvent -= value; }
        }

        public List<IMIKReport> Reports { get { return reports; } }

        private bool refreshNeeded = false;


        public void RefreshReportsList()
        {
            if (refreshNeeded)
            {
                InitialiseReportsList();
                reportExplorer.Items.Refresh();
            }
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button has that row's report as its DataContext.
            var report = (sender as Button).DataContext as IMIKReport;
            if (runReportEvent != null)
                runReportEvent(report);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            var report = (sender as Button).DataContext as IMIKReport;
            if (editReportEvent != null)
                editReportEvent(report);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var report = (sender as Button).DataContext as IMIKReport;
            // Deletes by report Name, which must match the file name; the row is removed only if
            // the delete reports success.
            if (ReportIOUtils.DeleteReport(report.Name))
            {
                reports.Remove(report);
                reportExplorer.Items.Refresh();
                return;
            }
            MessageBox.Show(MIK.Report.Properties.Resources.DeleteReportFailedReport, MIK.Report.Properties.Resources.ErrorMessageTitle);
        }
    }
}
