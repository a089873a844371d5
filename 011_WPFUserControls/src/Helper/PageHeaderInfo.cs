/*
 * The icon, title and info text of a page header. A start page takes one as the DataContext of
 * its PageHeader2.
 */
using System.Windows.Media;

namespace WPFUserControls.Helper
{
    public class PageHeaderInfo
    {
        public PageHeaderInfo(ImageSource imageSource, string title, string info)
        {
            ImageSource = imageSource;
            Title = title;
            Info = info;
        }

        public ImageSource ImageSource { get; set; }
        public string Title { get; set; }
        public string Info { get; set; }
    }
}
