/*
 * Hosts the compliance report editor and its result view around one shared ComplianceReport
 * instance. A generate request copies the chosen collection and report type into that instance,
 * runs ComplianceReport.Generate on a worker thread, and then shows the results on the second tab.
 * Saving reads the editor's current selection into the same instance, validates it, asks for a
 * name if it has none, saves it and raises SaveReport. RunReport and EditReport load a saved
 * report by name into the shared instance and then either generate it or only fill the editor.
 * Each path overwrites the instance's fields, so the last action decides its contents.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Interaction logic for ComplianceReportContainer.xaml
    /// </summary>
    public partial class ComplianceReportContainer : UserControl
    {
        /// <summary>
        /// Bindable flag with a default of false; GenerateReport sets it to false when
        /// ReportType.NONE is requested and to true before generation starts.
        /// </summary>
        public static readonly DependencyProperty IsReportValidProperty =
           DependencyProperty.Register("IsReportValid",
                                       typeof(bool),
                                       typeof(ComplianceReportContainer), new PropertyMetadata(false));

        /// <summary>
        /// This one object is reused by generate, save, run and edit; none of them creates a new
        /// report.
        /// </summary>
        private ComplianceReport complianceReport = new ComplianceReport();

        public ComplianceReportContainer()
        {
            InitializeComponent();
            // Gives the editor a back-reference so its Generate button can call GenerateReport
            // here; the editor keeps only the first non-null container it is given.
            complianceReportControl.ContainerControl = this;
        }

        public bool IsReportValid
        {
            get
            {
                return (bool)GetValue(IsReportValidProperty);

            }
            set
            {
                SetValue(IsReportValidProperty, value);
            }
        }

        public void GenerateReport(string collectionName, ReportType reportType)
        {
            // NONE returns before the shared report is touched, so its earlier collection and type
            // stay as they were.
            if (reportType == ReportType.NONE)
            {
                IsReportValid = false;
                return;
            }
            complianceReport.CollectionName = collectionName;
            complianceReport.ReportType = reportType;
            IsReportValid = true;
            GenerateReport();
        }

        /// <summary>
        /// Because this is async void, callers return at the first await and cannot observe
        /// failures, so exceptions from Generate are handled by the catch below.
        /// </summary>
        private async void GenerateReport()
        {
            StatusMessageHelper.WriteMessage("Generating report ...");
            List<DeviceComplianceInformation> compliantDevices = null;
            try
            {
                // Generate runs on a thread-pool thread so the UI stays responsive; the
                // continuation resumes on the captured WPF UI context, which allows the control
                // updates that follow.
                var task = await Task.Run(() =>
                        {
                            return complianceReport.Generate();
                        });

               // The 'as' cast gives null if Generate returns anything other than a
               // List<DeviceComplianceInformation>, and null is then treated like an empty result.
               compliantDevices = task as List<DeviceComplianceInformation>;

            }
            catch (Exception e)
            {
                IXVEVO.Server.MIK.Logger.LogService.GetInstance().Error(e);
                // On failure the status is cleared, but the result view and the selected tab are
                // left as they were.
                StatusMessageHelper.WriteMessage("");
                MessageBox.Show(e.Message, MIK.Report.Properties.Resources.ErrorMessageTitle);
                return;
            }
            StatusMessageHelper.WriteMessage("");

            // The result view receives the whole report object, not the device list.
            resultView.Report = complianceReport;

            if (compliantDevices == null || compliantDevices.Count == 0)
            {
                txtNoResult.Visibility = Visibility.Visible;
            }
            else
            {
                txtNoResult.Visibility = Visibility.Hidden;
            }
            // Switches to the second tab (index 1) only after the results and the no-result text
            // are set.
            tbcReportTab.SelectedIndex = 1;
        }


        private void createCollection_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// These custom accessors forward to a private event field, which is raised only after a
        /// successful save, with the saved name.
        /// </summary>
        public event SaveReportEventHandler SaveReport
        {
            add { saveReportEvent += value; }
            remove { saveReportEvent -= value; }
        }

        internal event ViewSavedReportsHandler ViewSavedReport
        {
            add { viewSavedReportEvent += value; }
            remove { viewSavedReportEvent -= value; }
        }

        private event SaveReportEventHandler saveReportEvent;
        private event ViewSavedReportsHandler viewSavedReportEvent;

        private void btnViewSavedReports_Click(object sender, RoutedEventArgs e)
        {
            // A null delegate means no one is subscribed, so the click does nothing.
            if (viewSavedReportEvent != null)
                viewSavedReportEvent();
        }

        private void btnSaveReport_Click(object sender, RoutedEventArgs e)
        {
            if (complianceReport == null)
                return;

            {
                // Uses the editor's current selection rather than the last generated settings, so
                // a report can be saved without running it first.
                var collectionName = complianceReportControl.CollectionName;
                complianceReport.CollectionName = collectionName;
                complianceReport.ReportType = complianceReportControl.ReportType;
                if (!complianceReport.IsValid)
                {
                    MessageBox.Show(MIK.Report.Properties.Resources.InvalidReportMessage, MIK.Report.Properties.Resources.ErrorMessageTitle);
                    return;
                }
            }

            // A report that already has a Name, such as one loaded by RunReport or EditReport, is
            // saved under that name without a prompt; only unnamed reports ask through an
            // InputBox.
            string name = complianceReport.Name;
            if (string.IsNullOrEmpty(name))
                name = Microsoft.VisualBasic.Interaction.InputBox("Enter report name\n\nReport name should not be empty", "Save Report");

            // InputBox returns an empty string on Cancel, so cancelling aborts the save.
            if (string.IsNullOrEmpty(name))
                return;

            // Subscribers are notified only when Save returns true; false shows the failure
            // message instead.
            if (complianceReport.Save(name))
            {
                MessageBox.Show(MIK.Report.Properties.Resources.ReportSaveSuccessMessage, MIK.Report.Properties.Resources.SuccessMessageTitle);
                if (saveReportEvent != null)
                    saveReportEvent(name);
                return;
            }
            MessageBox.Show(MIK.Report.Properties.Resources.ReportSaveFailMessage, MIK.Report.Properties.Resources.ErrorMessageTitle);
        }

        public void RunReport(IMIKReport report)
        {
            // Requires an exact type match, so subclasses of ComplianceReport are ignored; the
            // report is reloaded by name into the shared instance instead of using the passed
            // object.
            if (report.GetType() == typeof(ComplianceReport))
            {
                complianceReport.Load(report.Name);
                complianceReportControl.CollectionName = complianceReport.CollectionName;
                complianceReportControl.ReportType = complianceReport.ReportType;
                // Calls the private overload, which skips the NONE check and leaves IsReportValid
                // unchanged.
                GenerateReport();
            }
        }

        public void EditReport(IMIKReport report)
        {
            if (report.GetType() == typeof(ComplianceReport))
            {
                // Loads the report the same way as RunReport but does not generate; it selects the
                // edit tab and hides the no-result text.
                complianceReport.Load(report.Name);
                complianceReportControl.CollectionName = complianceReport.CollectionName;
                complianceReportControl.ReportType = complianceReport.ReportType;
                editTab.IsSelected = true;
                txtNoResult.Visibility = Visibility.Hidden;
            }
        }
    }
}
