/*
 * Reads the RSA modulus from binary certificate bytes that are held from construction.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Server.MIK.SDKCore
{
    internal class PublicKeyFromCertBin : IRsaKey
    {
        private byte[] content = null;

        public PublicKeyFromCertBin(byte[] content)
        {
            this.content = content;
        }

        /// <summary>
        /// Returns the modulus bytes. Returns null when the certificate cannot be parsed, with the
        /// error logged and not thrown, or when its public key is not an RSACryptoServiceProvider.
        /// </summary>
        public byte[] modulus()
        {
            byte[] modulus = null;

            try
            {
                byte[] publicKey;
                X509Certificate2 certificate = new X509Certificate2(this.content);
                publicKey = certificate.GetPublicKey();

                var cert2RSA = certificate.PublicKey.Key as RSACryptoServiceProvider;
                if (cert2RSA != null)
                {
                    // Passing false exports only the public parameters, which is all the modulus
                    // needs.
                    RSAParameters rp = cert2RSA.ExportParameters(false);
                    byte[] ModulusValue = rp.Modulus;

                    return ModulusValue;
                }
            }
            catch (Exception e)
            {
                LogService.GetInstance().Error(e.Message);
            }
            return modulus;
        }
    }
}
