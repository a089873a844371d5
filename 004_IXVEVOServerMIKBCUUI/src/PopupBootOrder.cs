/*
 * Boot-order dialog: the shared reorderable-list window, given boot device names, with its title
 * and help texts set from boot-order resource strings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace IXVEVO.Server.MIK.BCU.UI
{
    public class PopupBootOrder : PopupOrderedList
    {
        public PopupBootOrder(List<string> bootDevices) : base(bootDevices)
        {
            this.Title = Properties.Resources.lblBootOrder;
            this.TbHelpText.Text = Properties.Resources.lblBootOrderHelpText;
            this.TbSkipHelpText.Text = Properties.Resources.lblDeviceSkipHelpText;
        }
    }
}
