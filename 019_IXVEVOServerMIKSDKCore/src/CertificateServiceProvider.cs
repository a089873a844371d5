/*
 * Signs byte buffers with RSA over SHA-256, using the private key from a password-protected
 * certificate blob. The key is loaded on the first SignDataBuffer call.
 */
using IXVEVO.Server.MIK.Logger;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.MIK.SDKCore
{
    class CertificateServiceProvider
    {

        byte[] Pkey;
        string Password;
        bool isInit = false;
        public CertificateServiceProvider( byte[] Key, string password)
        {
            Pkey = Key;
            Password = password;
        }

        /// <summary>
        /// Created with its own generated key at construction. InitCertServiceProvider replaces
        /// that key by importing the certificate's private key.
        /// </summary>
        RSACryptoServiceProvider CryptoServiceProvider = new RSACryptoServiceProvider();

        private void InitCertServiceProvider()
        {
            if (!isInit)
            {
                // Exportable is needed so ExportParameters(true) can read the private key. If
                // loading fails, isInit stays false and the next call tries again.
                using (var certificateKey = new X509Certificate2(Pkey, Password, X509KeyStorageFlags.Exportable))
                using (var csp = (RSACryptoServiceProvider)certificateKey.PrivateKey)
                {
                    CryptoServiceProvider.ImportParameters(csp.ExportParameters(true));
                }
                isInit = true;
            }
        }

        public byte[] SignDataBuffer(byte[] dataBuff)
        {
            InitCertServiceProvider();
            // Hash and sign the data with SHA256
            return CryptoServiceProvider.SignData(dataBuff, "SHA256");
        }
    }
}
