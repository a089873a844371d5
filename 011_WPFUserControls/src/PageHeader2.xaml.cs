/*
 * Holds the title, info text and icon of a plugin page as dependency properties, so a host page
 * can set or bind them; the control adds no behaviour beyond storing the values.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for PageHeader2.xaml
    /// </summary>
    public partial class PageHeader2 : UserControl
    {
        /// <summary>
        /// Registered without metadata, so each property stays null until it is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(PageHeader2));

        public static readonly DependencyProperty InfoProperty =
            DependencyProperty.Register("Info", typeof(string), typeof(PageHeader2));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(PageHeader2));

        public PageHeader2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Description and Category attributes only affect how the property is listed in a
        /// designer's property grid.
        /// </summary>
        [Description("Plugin page title"), Category("Appearance")]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        [Description("Plugin page title"), Category("Appearance")]
        public string Info
        {
            get { return (string)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }
        /// <summary>
        /// Browsable and EditorBrowsable keep the icon visible in the designer and in code
        /// completion, with null declared as its default.
        /// </summary>
        [Description("Plugin page icon"), Category("Appearance"), DefaultValue(typeof(ImageSource), "null"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
