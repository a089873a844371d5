/*
 * Picks an IRsaKey reader for a key or certificate file. The choice depends on the file's
 * lower-cased extension and, for .pem files, on the marker text the file contains.
 */
using IXVEVO.Server.MIK.Logger;
using System.IO;
using System.Text;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class RsaKeyHelper
    {
        public static IRsaKey keyFactory(string filePath)
        {
            IRsaKey instance = null;
            byte[] content = null;
            string extension = null;

            try
            {
                content = File.ReadAllBytes(filePath);
                extension = Path.GetExtension(filePath).ToLower();
            }
            catch (System.Exception ex)
            {
                // On a read error, extension stays null. Null matches no case, so null is
                // returned.
                IXVEVO.Server.MIK.Logger.LogService.GetInstance().Error(ex.Message);
            }

            // Any other extension, or a .pem file with none of the three markers, leaves instance
            // null.
            switch (extension)
            {
                case ".pem":

                    string strText = Encoding.ASCII.GetString(content);
                    // The markers are checked in this order and the first one found wins. A file
                    // holding several kinds of block is read as the earliest kind in this list.
                    if (strText.Contains(PublicKeyFromPKCS1Pem.keyHeader))
                    {
                        instance = new PublicKeyFromPKCS1Pem(strText);

                    }
                    else if (strText.Contains(PublicKeyFromX509Pem.keyHeader))
                    {
                        instance = new PublicKeyFromX509Pem(strText);
                    }
                    else if (strText.Contains(PublicKeyFromCertPem.certHeader))
                    {
                        instance = new PublicKeyFromCertPem(strText);
                    }
                    else
                    {
                        break;
                    }
                    break;

                // .pfx shares the binary certificate reader, which opens the bytes without a
                // password.
                case ".crt":
                case ".cer":
                case ".pfx":
                    instance = new PublicKeyFromCertBin(content);
                    break;

            }

            return instance;
        }
    }
}
