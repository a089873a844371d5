using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Plugin.MibeTia.Entities;
using Plugin.MibeTia.Properties;

namespace Plugin.MibeTia.FilterDashboard
{
    /// <summary>
    /// Form that hosts the WPF filter dashboard. Closing it hides it, so the selection stays for the next report.
    /// </summary>
    public class FilterDashboardWpfHolder : Form
    {
        // Kept as a delegate, not as a FilterDashboard field, so that this form's type loads without WPF (under Mono).
        private readonly Func<List<DeviceCollection>> _selectedDeviceCollections;

        public FilterDashboardWpfHolder()
        {
            Text = Resources.FilterDashboard;
            Width = 640;
            Height = 480;
            StartPosition = FormStartPosition.CenterScreen;
            _selectedDeviceCollections = HostFilterDashboard();
            FormClosing += (sender, args) =>
            {
                if (args.CloseReason == CloseReason.UserClosing)
                {
                    args.Cancel = true;
                    Hide();
                }
            };
        }

        /// <summary>Collections applied in the filter dashboard; null while none were applied.</summary>
        public List<DeviceCollection> GetSelectedDeviceCollections()
        {
            return _selectedDeviceCollections();
        }

        private Func<List<DeviceCollection>> HostFilterDashboard()
        {
            var filterDashboard = new FilterDashboard(this);
            Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = filterDashboard });
            return filterDashboard.GetSelectedDeviceCollections;
        }
    }
}
