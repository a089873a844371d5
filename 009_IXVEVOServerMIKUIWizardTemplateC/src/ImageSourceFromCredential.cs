using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// This class determines the image to assign to the ContentPresenter
    /// </summary>
    public class ImageSourceFromCredential : IValueConverter
    {
        /// <summary>
        /// Convert method for the class
        /// </summary>
        /// <param name="value">Object value</param>
        /// <param name="targetType">Target type for the object value</param>
        /// <param name="parameter">Additional parameter, if any</param>
        /// <param name="culture">Culture</param>
        /// <returns>Image source</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            ImageSource source = null;

            switch (str)
            {
                case "Bluetooth":
                    source = new BitmapImage(new Uri("Images/CI_Bluetooth.png", UriKind.Relative));
                    break;
                case "Contactless Card":
                    source = new BitmapImage(new Uri("Images/CI_ContactlessCard.png", UriKind.Relative));
                    break;
                case "Fingerprint":
                    source = new BitmapImage(new Uri("Images/CI_Fingerprint.png", UriKind.Relative));
                    break;
                case "Password":
                    source = new BitmapImage(new Uri("Images/CI_Password.png", UriKind.Relative));
                    break;
                case "PIN":
                    source = new BitmapImage(new Uri("Images/CI_PIN.png", UriKind.Relative));
                    break;
                case "Proximity Card":
                    source = new BitmapImage(new Uri("Images/CI_ProximityCard.png", UriKind.Relative));
                    break;
                case "RSA SecureID":
                    source = new BitmapImage(new Uri("Images/CI_RSA.png", UriKind.Relative));
                    break;
                case "Smart Card":
                    source = new BitmapImage(new Uri("Images/CI_Smartcard.png", UriKind.Relative));
                    break;
                case "Virtual Smart Card":
                    source = new BitmapImage(new Uri("Images/CI_VirtualSmartCard.png", UriKind.Relative));
                    break;
                    case "Face":
                    source = new BitmapImage(new Uri("Images/CI_Face.png", UriKind.Relative));
                    break;
                default:
                    return null;
            }
            return source;
        }
        /// <summary>
        /// ConvertBack method for the class
        /// </summary>
        /// <param name="value">Object value</param>
        /// <param name="targetType">Target type for the object value</param>
        /// <param name="parameter">Additional parameter, if any</param>
        /// <param name="culture">Culture</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
