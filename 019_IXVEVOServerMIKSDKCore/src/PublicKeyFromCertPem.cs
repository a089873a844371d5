/*
 * Gets the RSA modulus from a PEM certificate held as text. The base64 body between the
 * certificate markers is decoded and parsed as an X.509 certificate, and its public RSA parameters
 * are read.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.MIK.SDKCore
{
    internal class PublicKeyFromCertPem : IRsaKey
    {
        public static readonly string certHeader = "-----BEGIN CERTIFICATE-----";
        public static readonly string certFooter = "-----END CERTIFICATE-----";

        private string content;

        public PublicKeyFromCertPem(string content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            byte[] modulus = null;

            int startPos = content.IndexOf(certHeader);
            int endPos = content.IndexOf(certFooter);

            // Both markers must be present with the header first, or null is returned. Only the
            // first occurrence of each marker is used.
            if (startPos != -1 && endPos != -1 && startPos < endPos)
            {
                // The body runs from the end of the header to the footer. With the header at 0 and
                // the footer at 100, the start is 27 and the length is 73, and whitespace is then
                // trimmed at both ends.
                string publicKey = content.Substring(startPos + certHeader.Length, endPos - startPos - certHeader.Length).Trim();
                // parse base64 to bytes
                byte[] publicKeyBytes = Convert.FromBase64String(publicKey);
                // Invalid base64 throws from the line above, outside this try, so that error
                // reaches the caller. Certificate parsing errors are only logged and give null.
                try
                {
                    var certificate = new X509Certificate2(publicKeyBytes);
                    byte []publicKeyFromCert = certificate.GetPublicKey();
                    var cert2RSA = certificate.PublicKey.Key as RSACryptoServiceProvider;
                    if (cert2RSA != null)
                    {
                        RSAParameters rp = cert2RSA.ExportParameters(false);
                        byte[] ModulusValue = rp.Modulus;

                        return ModulusValue;
                    }
                }
                catch(Exception e)
                {
                    LogService.GetInstance().Error(e.Message);
                }
            }

            return modulus;
        }
    }
}
