/*
 * Shows any non-empty text as a fixed mask and keeps a Base64 UTF-8 copy of the last converted
 * text in the instance. ConvertBack returns that copy and ignores the value it is given.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Text;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Converts a normal text to a string which will display as ****.
    /// ConvertBack returns the last converted text.
    /// </summary>
    internal class PlainTextToMaskTextConverter : IValueConverter
    {
        private string _originalEncodedPassword;
        /// <summary>
        /// The mask length is fixed, so the display does not change with the input's length.
        /// </summary>
        private const int MASK_LENGTH = 4;
        public PlainTextToMaskTextConverter()
        {
            _originalEncodedPassword = string.Empty;
        }
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            string plainText = value == null ? string.Empty : value.ToString();
            this._originalEncodedPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
            // Null or "" displays as empty, and "abc" displays as "****".
            return string.IsNullOrEmpty(plainText) ? string.Empty : new string('*', MASK_LENGTH);
        }


        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Before any Convert call, this returns an empty string. Afterwards it returns the
            // last text given to Convert, whatever the UI passes back.
            return Encoding.UTF8.GetString(Convert.FromBase64String(_originalEncodedPassword));
        }


        #endregion
    }
}
