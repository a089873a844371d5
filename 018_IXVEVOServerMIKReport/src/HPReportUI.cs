/*
 * Builds the reports plugin's navigation tree and connects its pages. A start node holds the
 * hardware inventory, compliance and saved reports pages as children. Saving on either report page
 * hands the report to the saved reports page. Asking to view saved reports refreshes that list and
 * selects its node. Running or editing a saved report goes back through OpenReport to the page of
 * that report's type, which is then selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using IXVEVO.Server.MIK.UI.Templates.Interfaces;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// The reports as a plugin of the wizard template that ReportWizard hosts: a start node with the hardware
    /// inventory, policy compliance and saved report pages under it, wired to each other.
    /// </summary>
    public class HPReportUI : TabbedPluginUIBase2
    {
        private readonly HardwareReport hardwareReport = new HardwareReport();
        private readonly ComplianceReportContainer complianceReport = new ComplianceReportContainer();
        private readonly SavedReport savedReport = new SavedReport();
        private readonly NavigationNode2 hardwareNode;
        private readonly NavigationNode2 complianceNode;
        private readonly NavigationNode2 savedReportsNode;

        public HPReportUI()
        {
            // Both report pages share this one list of collection names, which is read from the
            // site once, when the plugin is built.
            var collections = new ObservableCollection<string>(ReportUtils.GetAllCollectionNames());
            hardwareReport.CollectionList = collections;
            PolicyComplianceReport policyPage = complianceReport.complianceReportControl;
            policyPage.CollectionList = collections;
            // The policy box offers every ReportType except NONE, in declaration order, and index
            // 0 preselects the first of them.
            policyPage.cboPolicy.ItemsSource = Enum.GetValues(typeof(ReportType)).Cast<ReportType>().Where(t => t != ReportType.NONE).ToList();
            policyPage.cboPolicy.SelectedIndex = 0;

            hardwareNode = new NavigationNode2() { Title = NodeName.Hardware, PageControl = hardwareReport };
            complianceNode = new NavigationNode2() { Title = NodeName.Compliance, PageControl = complianceReport };
            savedReportsNode = new NavigationNode2() { Title = NodeName.SavedReports, PageControl = savedReport };
            var startNode = new NavigationNode2() { Title = NodeName.StartPage, PageControl = new StartPage() };
            startNode.Children = new ObservableCollection<NavigationNode2>() { hardwareNode, complianceNode, savedReportsNode };
            foreach (var child in startNode.Children)
            {
                child.Parent = startNode;
            }
            navController = new NavigationController2();
            navController.Nodes.Add(startNode);

            // Both report pages save through the same handler, so saved reports of either kind
            // land on the one saved reports page.
            hardwareReport.SaveReport += savedReport.ReportSavedEventHandler;
            complianceReport.SaveReport += savedReport.ReportSavedEventHandler;
            hardwareReport.ViewSavedReport += ShowSavedReports;
            complianceReport.ViewSavedReport += ShowSavedReports;
            // The flag tells OpenReport whether to run the saved report (true) or load it for
            // editing (false).
            savedReport.RunReport += report => OpenReport(report, true);
            savedReport.EditReport += report => OpenReport(report, false);
        }

        private void ShowSavedReports()
        {
            // The list is reloaded before the node is selected, so the page shows reports saved
            // since it was last filled.
            savedReport.RefreshReportsList();
            navController.SelectedNode = savedReportsNode;
        }

        private void OpenReport(IMIKReport report, bool run)
        {
            // The report's type picks the page. A report that is neither HardwareInventoryReport
            // nor ComplianceReport is ignored, and the selection stays where it is.
            if (report is HardwareInventoryReport)
            {
                if (run) hardwareReport.RunReport(report); else hardwareReport.EditReport(report);
                navController.SelectedNode = hardwareNode;
            }
            else if (report is ComplianceReport)
            {
                if (run) complianceReport.RunReport(report); else complianceReport.EditReport(report);
                navController.SelectedNode = complianceNode;
            }
        }

        public override string PluginTitle => Properties.Resources.MIKReportsTitle;

        public override Image PluginImage => Properties.Resources.HPReportPolicyIcon;

        /// <summary>
        /// NavigationNodeName uses the same NodeName as the start node's Title.
        /// </summary>
        public override PluginStartupPageInfo StartPageInfo => new PluginStartupPageInfo()
        {
            Title = Properties.Resources.MIKReportsTitle,
            Info = Properties.Resources.MIKReportsDescription,
            NavigationNodeName = NodeName.StartPage,
        };

        public override bool BiosPasswordRequired => false;

        /// <summary>
        /// Each read returns a new, empty dictionary.
        /// </summary>
        public override Dictionary<string, object> SummaryDataDictionary => new Dictionary<string, object>();
    }
}
