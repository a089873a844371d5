/*
 * Plain data holders for a plugin start page's header image, title and text; the first also
 * carries a navigation node name.
 */
using System;
using System.Drawing;

namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public class PluginStartupPageInfo
    {
        public Image HeaderImage;
        public System.Windows.Media.ImageSource HeaderImageSource;
        public String Title;
        public String NavigationNodeName;
        public String Info;
    }

    public class PluginStartupPageInfo2
    {
        public System.Windows.Media.ImageSource HeaderImageSource;
        public String Title;
        public String Info;
    }
}
