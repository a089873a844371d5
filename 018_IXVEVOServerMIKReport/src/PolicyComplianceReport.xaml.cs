/*
 * Editor for choosing a collection and a report type; its Generate button passes both selections
 * to the owning ComplianceReportContainer. CollectionName and ReportType read and write the combo
 * boxes' selected values, which lets the container push a loaded report back into the editor. When
 * the collection list's binding updates, the first collection is selected and the box is widened
 * to fit its longest entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXVEVO.Server.MIK.Report
{
    /// <summary>
    /// Interaction logic for PolicyComplianceReport.xaml
    /// </summary>
    public partial class PolicyComplianceReport : UserControl
    {
        public static readonly DependencyProperty CollectionListProperty =
            DependencyProperty.Register("CollectionList",
                                        typeof(ObservableCollection<string>),
                                        typeof(PolicyComplianceReport));
        /// <summary>
        /// Set by the container's constructor; UpdateReport needs it to be set already.
        /// </summary>
        ComplianceReportContainer container;
        public ComplianceReportContainer ContainerControl {
            get { return container; }
            set
            {
                // Only the first non-null value is kept; later assignments are ignored.
                if (container == null)
                {
                    container = value;
                }
            }
        }

        public PolicyComplianceReport()
        {
            InitializeComponent();

        }


        public ObservableCollection<string> CollectionList
        {
            get
            {
                return (ObservableCollection<string>)GetValue(CollectionListProperty);
            }
            set
            {
                SetValue(CollectionListProperty, value);
            }
        }

        public string CollectionName {
            get
            {
                // Returns null when nothing is selected or when the selected value is not a
                // string.
                return cboCollections.SelectedValue as string;
            }

            set
            {
                cboCollections.SelectedValue = value;
            }
        }

        public ReportType ReportType
        {
            get
            {
                // This unboxes the selected value, so a selection must exist when it is read.
                return (ReportType)cboPolicy.SelectedValue;
            }

            set
            {
                cboPolicy.SelectedValue = value;
            }
        }

        void UpdateReport()
        {
            // A ReportType of NONE makes the container mark the report invalid and skip
            // generation.
            ContainerControl.GenerateReport(cboCollections.SelectedItem as string, (ReportType)cboPolicy.SelectedItem);
        }

        private void btnGenerateReport_Click(object sender, RoutedEventArgs e)
        {
            UpdateReport();
        }

        private void cboCollections_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Selects the first entry whenever the bound source changes, replacing any previous
            // selection.
            cboCollections.SelectedIndex = 0;
            //Here we measure the width of each item by calculating the dimensions of a FormattedText item:
            double maxWidth = 0;
            // PixelsPerDip lets FormattedText measure text at the current monitor's scale.
            DpiScale dpiInfo = VisualTreeHelper.GetDpi(this);
            var dpi = dpiInfo.PixelsPerDip;
            foreach (string item in cboCollections.Items)
            {
                // Each entry is measured with the first typeface of the box's font family at its
                // font size, and the widest width is kept.
                FormattedText ft = new FormattedText(
                  item,
                  System.Globalization.CultureInfo.CurrentCulture,
                  FlowDirection.LeftToRight,
                  cboCollections.FontFamily.GetTypefaces().ElementAt(0),
                  cboCollections.FontSize,
                  cboCollections.Foreground,
                  dpi);
                if (ft.Width > maxWidth)
                    maxWidth = ft.Width;
            }

            //Resize the ComboBox:
            cboCollections.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            // Measuring with infinite space gives the box's natural width, and the widest text is
            // added to it; for example, 40 plus 120 gives a width of 160.
            cboCollections.Width = (cboCollections.DesiredSize.Width + maxWidth);
        }

    }
}
