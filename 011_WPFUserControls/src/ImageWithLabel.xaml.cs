/*
 * A small image followed by a text line; the text is ImageText.
 */
using System.Windows;
using System.Windows.Controls;

namespace WPFUserControls
{
    /// <summary>
    /// Interaction logic for ImageWithLabel.xaml
    /// </summary>
    public partial class ImageWithLabel : UserControl
    {
        public static readonly DependencyProperty ImageTextProperty =
            DependencyProperty.Register("ImageText", typeof(string), typeof(ImageWithLabel));

        public ImageWithLabel()
        {
            InitializeComponent();
        }

        public string ImageText
        {
            get { return (string)GetValue(ImageTextProperty); }
            set { SetValue(ImageTextProperty, value); }
        }
    }
}
