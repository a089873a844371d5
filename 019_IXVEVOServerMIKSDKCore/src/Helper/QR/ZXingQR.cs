/*
 * Encodes a string as a 500 by 500 pixel QR code bitmap with the UTF-8 character set, rendering it
 * once in the constructor. It can then return that bitmap or save it as a JPEG.
 */
using System;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace IXVEVO.Server.MIK.SDKCore.Helper.QR
{
    public class ZXingQR
    {
        private BarcodeWriter qr;

        private Bitmap _qr;

        public ZXingQR(string data)
        {
            // Null is rejected before the try, so callers see ArgumentNullException rather than
            // the wrapped exception.
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                qr = new BarcodeWriter
                {
                    Format = BarcodeFormat.QR_CODE,
                    Options = new QrCodeEncodingOptions
                    {
                        Height = 500,
                        Width = 500,
                        CharacterSet = "UTF-8"
                    }
                };
                _qr = qr.Write(data);
            }
            catch (Exception innerException)
            {
                throw new Exception("QR Can't be initialized", innerException);
            }
        }

        public Bitmap GetBitMap()
        {
            return _qr;
        }

        /// <summary>
        /// Returns true or throws; any save error is wrapped with the original kept as the inner
        /// exception.
        /// </summary>
        public bool SaveAsJpeg(string path)
        {
            try
            {
                _qr.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
                return true;
            }
            catch (Exception innerException)
            {
                throw new Exception("Could Not Save QR", innerException);
            }
        }
    }
}
