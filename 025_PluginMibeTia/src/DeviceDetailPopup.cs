/*
 * Opens a centered window, titled with the device name, whose browser shows the embedded
 * DeviceDetail.html page and gives its script a communicator for this device and hardware
 * inventory.
 */
using System.Windows.Forms;
using IXVEVO.Manageability.ConfigurationManager.Interfaces;
using Plugin.MibeTia.PluginDashboard;
using Plugin.MibeTia.Properties;

namespace Plugin.MibeTia
{
    /// <summary>
    /// Window with the device detail page; the page reads its data from a DeviceDetailScriptCommunicator.
    /// </summary>
    public class DeviceDetailPopup : Form
    {
        public DeviceDetailPopup(string deviceName, string deviceId, IHardwareInventory hardwareInventory)
        {
            Text = Resources.MibeTia + " - " + deviceName;
            Width = 1000;
            Height = 700;
            StartPosition = FormStartPosition.CenterScreen;
            // The initializer sets ObjectForScripting before DocumentText, so the object is in
            // place when the page loads.
            Controls.Add(new WebBrowser
            {
                Dock = DockStyle.Fill,
                ObjectForScripting = new DeviceDetailScriptCommunicator(deviceName, deviceId, hardwareInventory),
                DocumentText = DashboardController.ReadPage("DeviceDetail.html")
            });
        }
    }
}
