/*
 * Code-behind for the WPF result view: assigning Report clears any grouping, rebuilds the grid
 * from the baseline columns captured from XAML plus one column per configured extra property,
 * binds the device list and attaches a search-box filter. Dragging a column header's text onto the
 * drop panel groups the rows by that column, one group at a time, until Clear Groups is pressed.
 * Edit Columns opens a selector dialog whose choices add or remove columns and are recorded in
 * columnsCacheDictionary, which is handed to the report before a CSV export.
 */
using Microsoft.Management.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Interaction logic for TabularReportView.xaml
    /// </summary>
    public partial class HardwareInventoryResultView : System.Windows.Controls.UserControl, IReportView
    {

        /// <summary>
        /// Number of leading grid columns treated as baseline when a rebuild trims the grid.
        /// </summary>
        const int baselineColumnsCount = 8;
        /// <summary>
        /// Columns defined in XAML, captured once in the constructor and restored on every rebuild.
        /// </summary>
        List<GridViewColumn> baselineColumnsCache;
        /// <summary>
        /// Set while DoDragDrop runs, which blocks until the drag ends, so a second MouseDown
        /// during a drag does not start another.
        /// </summary>
        bool isDragging;
        /// <summary>
        /// Every column the view knows, visible or hidden, with its visibility; read by the column
        /// editor and passed to the report for export.
        /// </summary>
        Dictionary<GridViewColumn, bool> columnsCacheDictionary = new Dictionary<GridViewColumn, bool>();
        private HardwareInventoryReport report;

        public HardwareInventoryResultView()
        {
            InitializeComponent();
            // The snapshot follows InitializeComponent so it holds exactly the XAML columns.
            baselineColumnsCache = new List<GridViewColumn>();
            foreach (GridViewColumn column in gridView.Columns)
            {
                baselineColumnsCache.Add(column);
            }
            
        }

        /// <summary>
        /// Row filter for the default view: non-device items and items whose check throws are
        /// hidden, and matching against the search text is left to
        /// DeviceInformation.IsAllowedInResultView.
        /// </summary>
        private bool ResultViewFilter(object item)
        {
            try
            {


                DeviceInformation device = item as DeviceInformation;
                if (device != null)
                {
                    return device.IsAllowedInResultView(searchBox.Text);
                }
                else
                    return false;

            }
            catch (Exception ex)
            {
                Logger.LogService.GetInstance().Error(ex);
                return false;
            }
        }

       
        /// <summary>
        /// Builds a fresh result holding only DeviceInfoList, taken from the full items source
        /// rather than the filtered view; the other result properties stay null and non-device
        /// items become null entries.
        /// </summary>
        public HardwareInventoryReportResult Data
        {
            get
            {
                HardwareInventoryReportResult hwInventoryResult = new HardwareInventoryReportResult();
                List<DeviceInformation> results = new List<DeviceInformation>();

                if (lstReport.ItemsSource != null)
                {
                    foreach (object item in lstReport.ItemsSource)
                    {
                        results.Add(item as DeviceInformation);
                    }
                }

                hwInventoryResult.DeviceInfoList = results;
                return hwInventoryResult;
            }
        }

        public IMIKReport Report
        {
            set
            {
                report = value as HardwareInventoryReport;
                // ClearGroups runs before ItemsSource is cleared because it finds the groups
                // through the current source's default view.
                ClearGroups();
                lstReport.ItemsSource = null;
                // report must be non-null here, since RefreshUIFromReport reads its ResultObject
                // directly.
                RefreshUIFromReport(report);
            }
        }

        /// <summary>
        /// Populates the list with a data set. 
        /// </summary>
        /// <param name="report"></param>
        private void RefreshUIFromReport(HardwareInventoryReport report)
        {
            HardwareInventoryReportResult result = report.ResultObject as HardwareInventoryReportResult;
            // With no result or no devices the viewer is hidden and the list stays unbound.
            if (result == null || result.DeviceInfoList.Count == 0)
            {
                hardwareInventoyResultViewer.Visibility = Visibility.Hidden;
            }
            else
            {
                hardwareInventoyResultViewer.Visibility = Visibility.Visible;
                GenerateDynamicColumns(result.AdditionalColumnVisibilityMap);
                lstReport.ItemsSource = result.DeviceInfoList;
                // Giving each column a concrete width and then NaN makes auto-sized columns
                // measure again against the new rows instead of keeping their old widths.
                foreach (GridViewColumn col in gridView.Columns)
                {
                    if (double.IsNaN(col.Width))
                        col.Width = col.ActualWidth;
                    col.Width = double.NaN;
                }
                CollectionView view = CollectionViewSource.GetDefaultView(lstReport.ItemsSource) as CollectionView;
                if (view != null)
                {
                    // The filter lives on the list's default view, which searchBox_TextChanged
                    // refreshes.
                    view.Filter = new Predicate<object>(ResultViewFilter);
                }
            }
        }

        /// <summary>
        /// Removes every grouping and restores the drop target, re-enabling the drops that
        /// panelDropTarget_Drop disables.
        /// </summary>
        private void ClearGroups()
        {
            CollectionView view = CollectionViewSource.GetDefaultView(lstReport.ItemsSource) as CollectionView;
            if (view != null)
                view.GroupDescriptions.Clear();
            clearGroupsButtonBorder.Visibility = Visibility.Hidden;
            txtDropTarget.Visibility = Visibility.Visible;
            panelDropTarget.AllowDrop = true;
        }

        private void panelDropTarget_Drop(object sender, DragEventArgs e)
        {
            // Only one grouping at a time: drops are ignored while the clear button is showing.
            if (clearGroupsButtonBorder.Visibility == Visibility.Visible)
                return;
            // TextBlock_MouseDown sends the header TextBlock's logical parent, the
            // GridViewColumnHeader, as drag data; it is matched to a column by reference.
            GridViewColumnHeader header = e.Data.GetData(typeof(GridViewColumnHeader)) as GridViewColumnHeader;
            if (header == null)
                return;

            string group = "";
            IValueConverter groupConverter = null;
            foreach (GridViewColumn column in gridView.Columns)
            {
                if (column.Header == header)
                {
                    Binding b = column.DisplayMemberBinding as Binding;
                    // Every dynamic column binds the same path, AdditionalProperties, so its
                    // converter parameter (the column's index) is what tells the groups apart;
                    // columns without a converter group by their path alone.
                    group = b.Path.Path;
                    if (b.Converter == null)
                        break;

                    // The parameter is cast to int, matching the int index GenerateDynamicColumns
                    // stores.
                    groupConverter = new PropertyGroupConverter((int)b.ConverterParameter);
                    break;
                }
            }
            CollectionView view = CollectionViewSource.GetDefaultView(lstReport.ItemsSource) as CollectionView;
            if (view == null)
                return;
            PropertyGroupDescription g = new PropertyGroupDescription(group, groupConverter);
            if (!view.GroupDescriptions.Contains(g))
            {
                Logger.LogService.GetInstance().Info(string.Format("Adding {0} to group", group));
                view.GroupDescriptions.Add(g);
            }
            // The clear button shows the grouped column's header text.
            btnClearGroups.Content = (header.Content as TextBlock).Text;
            clearGroupsButtonBorder.Visibility = Visibility.Visible;
            txtDropTarget.Visibility = Visibility.Hidden;
            panelDropTarget.AllowDrop = false;
        }

        private void btnClearGroups_Click(object sender, RoutedEventArgs e)
        {
            ClearGroups();
        }


        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Export needs a generated result; otherwise the failure message is shown.
            if (report == null || report.ResultObject == null)
            {
                MessageBox.Show(Properties.Resources.ExportReportFailureMessage, Properties.Resources.toolTipExportReport);
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Title = "Export Report";
            dialog.Filter = "Comma Separated Values |*.csv";
            dialog.ShowDialog();
            // The dialog's return value is not checked; a cancelled dialog leaves FileName empty,
            // which skips the export.
            if (dialog.FileName != "")
            {
                // The report receives the current column visibility before writing the file.
                report.SetColumnCacheDictionary(this.columnsCacheDictionary);
                if (report.Export(dialog.FileName))
                    MessageBox.Show(Properties.Resources.ExportReportSuccessMessage, Properties.Resources.toolTipExportReport);
                else
                    MessageBox.Show(Properties.Resources.ExportReportFailureMessage, Properties.Resources.toolTipExportReport);
            }
        }


        /// <summary>
        /// Resets the grid to the baseline columns, then appends one column per map entry; hidden
        /// entries are created and cached but not added to the grid.
        /// </summary>
        private void GenerateDynamicColumns(Dictionary<string, bool> additionalColumnMap)
        {
            for (int i = gridView.Columns.Count - 1; i > (baselineColumnsCount - 1); i--)
            {
                gridView.Columns.RemoveAt(i);
            }
            // Cache and grid are cleared together so both start from the baseline columns, each
            // recorded as visible.
            columnsCacheDictionary.Clear();
            gridView.Columns.Clear();
            foreach (GridViewColumn column in baselineColumnsCache)
            {
                gridView.Columns.Add(column);
                columnsCacheDictionary.Add(column, true);
            }
            // index counts every map entry, hidden ones included, and is the position the
            // converter reads in each device's AdditionalProperties values, so the n-th map key
            // and the n-th stored value must refer to the same property; with map keys A and B,
            // column B reads value 1.
            int index = 0;
            foreach (KeyValuePair<string, bool> property in additionalColumnMap)
            {
                GridViewColumn column = new GridViewColumn();
                column.Header = property.Key;
                column.Width = double.NaN;

                Binding binding = new Binding();
                // The binding passes the whole dictionary; PropertyValueConverter picks the value
                // at ConverterParameter.
                binding.Path = new PropertyPath("AdditionalProperties");
                binding.Converter = new PropertyValueConverter();
                binding.ConverterParameter = index;
                column.DisplayMemberBinding = binding;
                GridViewColumnHeader headerData = new GridViewColumnHeader();
                headerData.Tag = property.Key;
                TextBlock textBlock = new TextBlock();
                textBlock.Text = property.Key;
                // Lets the header text start a drag onto the grouping panel.
                textBlock.MouseDown += TextBlock_MouseDown;
                textBlock.TextAlignment = TextAlignment.Center;
                headerData.Content = textBlock;
                column.Header = headerData;
                bool visibility = property.Value;
                // Visibility comes from the map, which HardwareInventoryPropertyColumns fills with
                // true for every entry.
                columnsCacheDictionary.Add(column, visibility);
                if (visibility)
                    gridView.Columns.Add(column);
                index++;
            }
        }

        /// <summary>
        /// Lists every cached column whose header is a GridViewColumnHeader in a selector dialog
        /// and applies the choices only when selector.Ok is set; columns with plain string headers
        /// are left out, and errors are logged rather than shown.
        /// </summary>
        private void btnEditColumns_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<WPFUserControls.ColumnSelection> columnSelections = new List<WPFUserControls.ColumnSelection>();

                foreach (var pair in columnsCacheDictionary)
                {
                    GridViewColumnHeader gridViewColumnHeader = pair.Key.Header as GridViewColumnHeader;
                    if (gridViewColumnHeader != null)
                    {
                        string label = (gridViewColumnHeader.Content as TextBlock).Text;
                        bool isSelected = pair.Value;
                        // A label splits at its first dot into category and name: "Disk.Size"
                        // gives category Disk and label Size, and a label without a dot falls
                        // under "PC Demographics".
                        string[] categoryColumnSplit = label.Split(new[] { '.' }, 2);

                        WPFUserControls.ColumnSelection columnSelection = categoryColumnSplit.Count() < 2
                            ? new WPFUserControls.ColumnSelection { Label = label, IsEnabled = isSelected, Category = "PC Demographics" }
                            : new WPFUserControls.ColumnSelection { Label = categoryColumnSplit[1], IsEnabled = isSelected, Category = categoryColumnSplit[0] };

                        columnSelections.Add(columnSelection);
                    }
                }
                WPFUserControls.ColumnSelector selector = new WPFUserControls.ColumnSelector();
                selector.ColumnSelections = columnSelections;
                Window window = new Window()
                {
                    Title = "Column Selector",
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    WindowState = WindowState.Normal,
                    WindowStyle = System.Windows.WindowStyle.ToolWindow,
                    Content = selector,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize
                };
                window.ShowDialog();
                if (selector.Ok)
                {
                    foreach (WPFUserControls.ColumnSelection col in selector.ColumnSelections)
                    {
                        string columnLabel = "";
                        // Rebuilds the original header text from category and label so the cached
                        // column can be found again.
                        if (col.Category == "PC Demographics")
                        {
                            columnLabel = col.Label;
                        }
                        else
                        {
                            columnLabel = col.Category + "." + col.Label;
                        }
                        GridViewColumn gridViewColumn = GetCachedColumnFromLabel(columnLabel);
                        if (col.IsEnabled == true)
                        {
                            // A re-enabled column is appended at the end, so its position can
                            // differ from where it was before it was hidden.
                            if (!gridView.Columns.Contains(gridViewColumn))
                                gridView.Columns.Add(gridViewColumn);
                        }
                        else
                        {

                            if (gridView.Columns.Contains(gridViewColumn))
                                gridView.Columns.Remove(gridViewColumn);


                        }
                        // The choice is recorded for export and for the next time the selector
                        // opens.
                        columnsCacheDictionary[gridViewColumn] = col.IsEnabled;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogService.GetInstance().Error(exception);
            }
        }

        /// <summary>
        /// Finds a displayed column whose header content is the given string, or a TextBlock with
        /// that text; returns null if none matches.
        /// </summary>
        private GridViewColumn GetActualColumnFromLabel(string label)
        {
            foreach (GridViewColumn column in gridView.Columns)
            {
                if (column != null)
                {
                    GridViewColumnHeader colHeader = column.Header as GridViewColumnHeader;
                    if (colHeader != null && colHeader.Content.GetType() == typeof(string))
                    {
                        if ((string)colHeader.Content != label)
                        {
                            continue;
                        }
                        else
                            return column;
                    }
                    else if (colHeader != null && colHeader.Content.GetType() == typeof(System.Windows.Controls.TextBlock) && (colHeader.Content as System.Windows.Controls.TextBlock).Text == label)
                    {
                        return column;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same match as GetActualColumnFromLabel but over the cache, so hidden columns are found
        /// too; with duplicate labels the first one enumerated wins.
        /// </summary>
        private GridViewColumn GetCachedColumnFromLabel(string label)
        {
            foreach (GridViewColumn column in columnsCacheDictionary.Keys)
            {
                if (column != null)
                {
                    GridViewColumnHeader colHeader = column.Header as GridViewColumnHeader;
                    if (colHeader != null && colHeader.Content.GetType() == typeof(string))
                    {
                        if ((string)colHeader.Content != label)
                        {
                            continue;
                        }
                        else
                            return column;
                    }
                    else if (colHeader != null && colHeader.Content.GetType() == typeof(System.Windows.Controls.TextBlock) && (colHeader.Content as System.Windows.Controls.TextBlock).Text == label)
                    {
                        return column;
                    }
                }
            }
            return null;
        }

        private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Re-runs ResultViewFilter; before any list is bound the default view is null, and
                // the resulting exception is logged.
                CollectionViewSource.GetDefaultView(lstReport.ItemsSource).Refresh();
            }
            catch (Exception ex)
            {
                Logger.LogService.GetInstance().Info(ex);
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Starts a copy drag with the header as data only on a left press when no drag is
            // already running.
            if (Mouse.LeftButton == MouseButtonState.Pressed && !isDragging)
            {
                isDragging = true;
                var textBlock = sender as TextBlock;
                Logger.LogService.GetInstance().Info(string.Format("Dragging column {0} to group", textBlock));
                DragDrop.DoDragDrop(sender as DependencyObject, textBlock.Parent, DragDropEffects.Copy);
                isDragging = false;
            }

            // Left unhandled so the mouse event keeps routing up to the header.
            e.Handled = false;

        }
    }
}
