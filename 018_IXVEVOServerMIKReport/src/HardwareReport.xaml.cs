/*
 * Code-behind for a WPF user control that edits, runs and saves hardware inventory reports and can
 * turn a report's results into a device collection. The constructor sets up reportEditor with the
 * four dynamically built column templates, the column headers and one blank starting condition. A
 * single HardwareInventoryReport in hinvReport is the shared state. Before validation, generation
 * or saving, the editor's conditions and the selected collection are copied into it; loading a
 * saved report copies its values back into the editor and the collection box. Generation runs on a
 * worker task, then fills resultView; host code learns of saves, new collections and requests to
 * view saved reports through events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using IXVEVO.Server.MIK.Logger;
using System.Windows.Markup;
using System.Threading.Tasks;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Interaction logic for HardwareReport.xaml
    /// </summary>
    public partial class HardwareReport : UserControl
    {
        /// <summary>
        /// Registered without default metadata, so the property is null until a host sets it.
        /// </summary>
        public static readonly DependencyProperty CollectionListProperty = DependencyProperty.Register("CollectionList", typeof(ObservableCollection<String>), typeof(HardwareReport));

        public ObservableCollection<String> CollectionList
        {
            get { return (ObservableCollection<String>)GetValue(CollectionListProperty); }
            set { SetValue(CollectionListProperty, value); }
        }

        private HardwareInventoryReport hinvReport = new HardwareInventoryReport();

        public HardwareReport()
        {
            InitializeComponent();
            // The templates are passed in Class, Field, Operator, Value order to match the headers
            // on the next line; a template that failed to parse arrives here as null.
            reportEditor.PropertyTemplates =
                new PropertyDataTemplates(HWIDataTemplateHelper.GetClassDataTemplate(), HWIDataTemplateHelper.GetFieldsDataTemplate(),
                                          HWIDataTemplateHelper.GetConditionTemplate(), HWIDataTemplateHelper.GetInputValueTemplate());
            reportEditor.PropertyHeaders = new PropertyColumnHeaders("Class", "Field", "Operator", "Value");
            // The editor opens with one blank row: no group, And, an empty class, a null field,
            // Equal and an empty value.
            reportEditor.ConditionStatements = new List<IReportConditionStatement>() {
                new HardwareInventoryConditionStatement(ConditionSelectionGroup.None, LogicalOperator.And, "", null, HardwareInventoryCondition.Equal, "")
            };
        }


        /// <summary>
        /// Does nothing when there are no conditions. Being async void, it cannot be awaited by
        /// callers, so any failure inside it is handled by its own catch block.
        /// </summary>
        async void GenerateReport()
        {
            if (reportEditor.ConditionStatements == null || reportEditor.ConditionStatements.Count == 0)
                return;
            try
            {
                // The editor and collection box are copied into the report before validation, just
                // as the save handler does.
                string collectionName = cboCollection.SelectedItem as string;
                hinvReport.CollectionName = collectionName;
                hinvReport.CriteriaList = reportEditor.ConditionStatements;
                // An invalid report only shows a message; the button state and the selected tab
                // are left unchanged.
                if (!hinvReport.IsValid)
                {
                    MessageBox.Show(Properties.Resources.InvalidReportMessage, Properties.Resources.ErrorMessageTitle);
                    return;
                }
                btnBuildNewReport.IsEnabled = false;
                StatusMessageHelper.WriteMessage("Generating report ...");
                // Generate runs on a thread-pool thread so the UI stays responsive; the await
                // resumes on the UI thread, where the controls below are updated.
                var task = Task.Run(() => {
                    return hinvReport.Generate();
                });
                HardwareInventoryReportResult result = await task as HardwareInventoryReportResult;

                StatusMessageHelper.WriteMessage("");
                resultView.Report = hinvReport;
                // The no-result text is shown only when the generated device list is empty.
                if (result.DeviceInfoList.Count == 0)
                    txtNoResult.Visibility = Visibility.Visible;
                else
                    txtNoResult.Visibility = Visibility.Hidden;
                StatusMessageHelper.WriteMessage("");

            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
                StatusMessageHelper.WriteMessage("");
                // On failure the button is re-enabled and the tab is left where it was.
                btnBuildNewReport.IsEnabled = true;
                MessageBox.Show(ex.Message, Properties.Resources.ErrorMessageTitle);
                return;
            }

            // Only a successful run switches to the tab at index 1 and re-enables the Build New
            // Report button.
            tbcReportTab.SelectedIndex = 1;
            btnBuildNewReport.IsEnabled = true;
        }

        void btnGenerateReport_Click(object sender, RoutedEventArgs args)
        {
            GenerateReport();

        }

        internal delegate void CollectionAdded();

        internal event CollectionAdded OnCollectionAdded;

        /// <summary>
        /// The getter returns the working report. The setter accepts only an exact
        /// HardwareInventoryReport, because GetType is compared, so a subclass or any other report
        /// is ignored without notice.
        /// </summary>
        public IMIKReport Report
        {
            //need to pass hardware inventory report only
            get { return hinvReport; }
            set
            {
                if (value.GetType() == typeof(HardwareInventoryReport))
                {
                    hinvReport = value as HardwareInventoryReport;
                    reportEditor.ConditionStatements = hinvReport.CriteriaList;
                    cboCollection.SelectedItem = hinvReport.CollectionName;
                }
            }
        }

        /// <summary>
        /// Only the passed report's type and Name are used: the report is reloaded by name into the
        /// existing hinvReport, copied into the editor, and then generated.
        /// </summary>
        public void RunReport(IMIKReport report)
        {
            if (report.GetType() == typeof(HardwareInventoryReport))
            {
                hinvReport.Load(report.Name);
                reportEditor.ConditionStatements = hinvReport.CriteriaList;
                cboCollection.SelectedItem = hinvReport.CollectionName;
                GenerateReport();
            }
        }

        /// <summary>
        /// Loads the report the same way as RunReport but does not generate it; instead it selects
        /// the edit tab and hides the no-result text.
        /// </summary>
        public void EditReport(IMIKReport report)
        {
            if (report.GetType() == typeof(HardwareInventoryReport))
            {
                hinvReport.Load(report.Name);
                reportEditor.ConditionStatements = hinvReport.CriteriaList;
                cboCollection.SelectedItem = hinvReport.CollectionName;
                editTab.IsSelected = true;
                txtNoResult.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Exposes the private event; it is raised with the chosen name after a successful save.
        /// </summary>
        public event SaveReportEventHandler SaveReport
        {
            add { saveReportEvent += value; }
            remove { saveReportEvent -= value; }
        }

        private event SaveReportEventHandler saveReportEvent;


        internal event ViewSavedReportsHandler ViewSavedReport
        {
            add { viewSavedReportEvent += value; }
            remove { viewSavedReportEvent -= value; }
        }

        private event ViewSavedReportsHandler viewSavedReportEvent;

        /// <summary>
        /// Collects device ids from the results currently shown. It then prompts for a collection
        /// name until the user cancels, enters an empty name, or enters a name that is not already
        /// present. OnCollectionAdded is raised only when creation succeeds.
        /// </summary>
        void btnCreateCollection_Click(object sender, RoutedEventArgs e)
        {
            var deviceList = resultView.Data.DeviceInfoList;
            if (deviceList.Count == 0)
                return;

            List<string> deviceIdList = new List<string>();
            foreach (var item in deviceList)
            {
                deviceIdList.Add(item.DeviceId);
            }
            string userInput = "";
            do
            {
                // InputBox returns an empty string on cancel, so cancelling and entering nothing
                // both leave the handler.
                userInput = Microsoft.VisualBasic.Interaction.InputBox("Enter device collection name\n\nDevice collection name should not be empty", "Create Device Collection", "");
                if (String.IsNullOrEmpty(userInput))
                    return;
                if (!ReportUtils.IsCollectionPresent(userInput))
                    break;
                else
                    MessageBox.Show(Properties.Resources.CollectionAlreadyExists, Properties.Resources.DeviceCollectionCreationFailMessage);
            }
            while (true);

            if (ReportUtils.CreateCollection(deviceIdList, userInput))
            {
                if (OnCollectionAdded != null)
                    OnCollectionAdded();
                MessageBox.Show(Properties.Resources.DeviceCollectionCreatedMessage, Properties.Resources.SuccessMessageTitle);
            }
            else
                MessageBox.Show(Properties.Resources.DeviceCollectionCreationFailMessage, Properties.Resources.ErrorMessageTitle);
        }

        void btnSaveReport_Click(object sender, RoutedEventArgs e)
        {
            if (Report == null)
                return;
            {
                string collectionName = cboCollection.SelectedItem as string;
                hinvReport.CollectionName = collectionName;
                hinvReport.CriteriaList = reportEditor.ConditionStatements;
                if (!hinvReport.IsValid)
                {
                    MessageBox.Show(Properties.Resources.InvalidReportMessage, Properties.Resources.ErrorMessageTitle);
                    return;
                }
            }
            // A name already held by the report is reused without prompting; the prompt appears
            // only when the name is empty.
            string userInput = Report.Name;
            if (String.IsNullOrEmpty(userInput))
                userInput = Microsoft.VisualBasic.Interaction.InputBox("Enter report name\n\nReport name should not be empty", "Save Report", "");
            if (String.IsNullOrEmpty(userInput))
                return;

            if (Report.Save(userInput))
            {
                MessageBox.Show(Properties.Resources.ReportSaveSuccessMessage, Properties.Resources.SuccessMessageTitle);
                if (saveReportEvent != null)
                    saveReportEvent(userInput);
            }
            else
                MessageBox.Show(Properties.Resources.ReportSaveFailMessage, Properties.Resources.ErrorMessageTitle);
        }

        void btnViewSavedReports_Click(object sender, RoutedEventArgs e)
        {
            if (viewSavedReportEvent != null)
                viewSavedReportEvent();
        }

        void btnBuildNewReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After the reset, the result view is pointed at the same report object and the
                // no-result text is hidden.
                ResetReport();
                resultView.Report = hinvReport;
                txtNoResult.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
        }
        void ResetReport()
        {
            reportEditor.Reset();
            // The criteria are reassigned after Reset so the report holds the editor's current
            // condition list; the report's name is then reset through ResetName.
            hinvReport.CriteriaList = reportEditor.ConditionStatements;
            hinvReport.ResetName();
            txtNoResult.Visibility = Visibility.Hidden;
        }
    }
}
