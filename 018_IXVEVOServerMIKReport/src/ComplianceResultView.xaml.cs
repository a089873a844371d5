/*
 * A WPF user control that shows a ComplianceReport's rows in a list, with a free-text filter,
 * grouping by dragging a column header onto a drop panel, CSV export and a details popup per row.
 * Assigning Report rebuilds the list and attaches ResultViewFilter to the default collection view.
 * Typing in the search box refreshes that view, so the filter runs again. Only one grouping is
 * active at a time: a visible clear-groups button marks that a group is set, and clearing it
 * re-enables the drop panel.
 */
using IXVEVO.Server.MIK.Logger;
using IXVEVO.Server.MIK.Report.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WPFUserControls.Helper;

namespace IXVEVO.Server.MIK.Report
{

    public partial class ComplianceResultView : UserControl, IReportView
    {
        #region Data Binding

        /// <summary>
        /// Copies the items bound to the list into a new list; an item of another type becomes a
        /// null entry, and no bound source gives an empty list.
        /// </summary>
        public List<DeviceComplianceInformation> Data
        {
            get
            {
                var retList = new List<DeviceComplianceInformation>();
                if (lstReport.ItemsSource != null)
                {
                    foreach (var data in lstReport.ItemsSource)
                        retList.Add((data as DeviceComplianceInformation));
                }
                return retList;
            }
        }

        /// <summary>
        /// Set for the duration of DoDragDrop, which blocks until the drop ends, so a second
        /// mouse-down during a drag does not start another drag.
        /// </summary>
        bool isDragging = false;
		private ComplianceReport report;

		/// <summary>
		/// Write-only: the value is cast with as to ComplianceReport and the view is rebuilt from
		/// it at once.
		/// </summary>
		public IMIKReport Report
        {
            set
            {
                report = value as ComplianceReport;
                RefreshUIFromReport(report);
            }
        }
        #endregion
        void RefreshUIFromReport(ComplianceReport report)
        {
            var tResults = report.ResultObject as List<DeviceComplianceInformation>;

            foreach (GridViewColumn column in reportGridView.Columns)
            {
                // Pinning an auto-sized column to its actual width and then setting it back to NaN
                // makes WPF measure it again for the new rows instead of keeping the old width.
                if (Double.IsNaN(column.Width))
                    column.Width = column.ActualWidth;

                column.Width = Double.NaN;
            }

            // With no rows the viewer is hidden and the previous ItemsSource stays in place.
            if (tResults == null || tResults.Count == 0)
            {
                complianceReportViewer.Visibility = Visibility.Hidden;
            }
            else
            {
                complianceReportViewer.Visibility = Visibility.Visible;
                if (tResults == null)
                    return;

                lstReport.ItemsSource = tResults;

                // Refresh Groups
                CollectionView cvGroup = (CollectionView)CollectionViewSource.GetDefaultView(lstReport.ItemsSource);
                if (cvGroup != null)
                {
                    // The filter goes on the default view, which is the same view that the search
                    // box refreshes and the drop handler groups.
                    cvGroup.Filter = ResultViewFilter;
                }
            }
        }

        public ComplianceResultView()
        {
            InitializeComponent();
        }

        // Predicate for result list filtering
        private bool ResultViewFilter(object item)
        {
            try
            {
                // Rows that are not DeviceComplianceInformation are hidden. Any exception thrown
                // while matching, such as from a null field in the device data, also hides the
                // row.
                var tItem = (item as DeviceComplianceInformation);
                if (tItem != null)
                {
                    return tItem.IsAllowedInResultView(searchBox.Text);
                }
                return false;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex, "ResultViewFilter");
                return false;
            }
        }

        /// <summary>
        /// Turns the property path dropped on the panel into the clear-groups button label. For
        /// example, IsCompliant gives Status and DeviceInfo.Model gives Model; any other path gives
        /// an empty label.
        /// </summary>
        private string HeaderLabelConverter(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(DeviceComplianceInformation.IsCompliant):
                    return nameof(DeviceComplianceStatus.Status);
                case nameof(DeviceComplianceInformation.DeviceInfo) + "." +
                            nameof(DeviceInformation.Model):
                    return nameof(DeviceInformation.Model);
                default:
                    return "";
            }
        }

        private void GridViewColumnHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !isDragging)
            {
                isDragging = true;
                GridViewColumnHeader header = sender as GridViewColumnHeader;
                LogService.GetInstance().Info($"Dragging column {header} to group");
                // The header's Tag is the drag payload; the drop handler reads it as a string and
                // groups by that property path.
                DragDrop.DoDragDrop(sender as DependencyObject, header.Tag, DragDropEffects.Copy);
                isDragging = false;
            }
        }

        private void panelDropTarget_Drop(object sender, DragEventArgs e)
        {
            //Check if it already groups by some column
            if (this.clearGroupsButtonBorder.Visibility == Visibility.Visible)
                return;

            try
            {
                string strDropped = (e.Data.GetData(typeof(String))) as String;
                if (strDropped == null)
                    return;
                CollectionView cvGroup = (CollectionView)CollectionViewSource.GetDefaultView(lstReport.ItemsSource);
                if (cvGroup == null)
                {
                    return;
                }

                PropertyGroupDescription pgdGroupWith = new PropertyGroupDescription(strDropped);
                if (!cvGroup.GroupDescriptions.Contains(pgdGroupWith))
                {
                    LogService.GetInstance().Info($"Adding {strDropped} to group");
                    cvGroup.GroupDescriptions.Add(pgdGroupWith);
                }
                // Showing the clear button and disabling the drop panel blocks a second grouping
                // until btnClearGroups_Click restores both.
                this.btnClearGroups.Content = HeaderLabelConverter(strDropped);
                this.clearGroupsButtonBorder.Visibility = Visibility.Visible;
                this.txtDropTarget.Visibility = Visibility.Hidden;
                this.panelDropTarget.AllowDrop = false;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex, "panelDropTarget_Drop");
            }
        }

        private void btnClearGroups_Click(object sender, RoutedEventArgs e)
        {
            ((CollectionView)CollectionViewSource.GetDefaultView(lstReport.ItemsSource)).GroupDescriptions.Clear();
            this.clearGroupsButtonBorder.Visibility = Visibility.Hidden;
            this.txtDropTarget.Visibility = Visibility.Visible;
            this.panelDropTarget.AllowDrop = true;
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            if (this.report == null || this.report.ResultObject == null)
            {
                MessageBox.Show(Properties.Resources.ExportReportFailureMessage,
                    Properties.Resources.toolTipExportReport);
                return;
            }
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Title = "Export Report";
            sfd.Filter = "Comma Separated Values |*.csv";
            // The dialog result is not checked; a cancelled dialog leaves FileName empty, which
            // the check below treats as nothing to do.
            sfd.ShowDialog();
            string sFilePath = sfd.FileName;

            if (!sFilePath.Equals(""))
            {
                if (report.Export(sFilePath))
                    MessageBox.Show(Properties.Resources.ExportReportSuccessMessage,
                        Properties.Resources.toolTipExportReport);
                else
                    MessageBox.Show(Properties.Resources.ExportReportFailureMessage,
                        Properties.Resources.toolTipExportReport);
            }
        }

        private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Rebuilding the view runs ResultViewFilter on every row with the new search text;
                // a failure is logged at info level and ignored.
                CollectionViewSource.GetDefaultView(lstReport.ItemsSource).Refresh();
            }
            catch(Exception ex)
            {
                LogService.GetInstance().Info(ex, "searchBox_TextChanged");
            }
        }

        private void btnDetails_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the row it sits in.
            var info = (sender as Button).DataContext as DeviceComplianceInformation;
            if (info != null)
            {
                // Without a status or a model name there is nothing to look up, so a fixed notice
                // is shown instead.
                if (info.ComplianceStatus == null || info.ComplianceStatus.CI_ModelName == null) 
                {
                    MessageBox.Show(Properties.Resources.NoPolicyEvaluated, Properties.Resources.InformationPopupTitle);
                    return;
                }
                var CIName = "Unable to determine/Baseline object might be deleted";
                var ciNameFromModelName = ReportUtils.GetCINameFromModelName(info.ComplianceStatus.CI_ModelName);
                // An empty string from the lookup means no name was found, so the placeholder text
                // is kept.
                if (ciNameFromModelName != "")
                {
                    CIName = ciNameFromModelName;
                }
                MessageBox.Show(String.Format(Properties.Resources.ComplianceStatusMessage, 
                    CIName, info.ComplianceStatus.ComplianceStartTime.ToUniversalTime(),
                    info.IsCompliant?"Compliant":"Non-compliant"), Properties.Resources.InformationPopupTitle);
            }
        }
    }

    /// <summary>
    /// Converter for group headers. A boolean group key, as when grouping by IsCompliant, becomes
    /// Compliant or Non Compliant, and any other value passes through. ConvertBack returns its
    /// input unchanged.
    /// </summary>
    public class ResultViewGroupHeaderTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value.GetType() == typeof(bool))
            {
                if ((bool)value)
                    return "Compliant";
                return "Non Compliant";
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
