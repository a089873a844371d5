using IXVEVO.Server.MIK.Logger;
using System;
using System.Linq;
using System.Security.Cryptography;
using static IXVEVO.Server.MIK.SDKCore.PublicKeyFromCertPem;

namespace IXVEVO.Server.MIK.SDKCore
{
    internal class PublicKeyFromX509Pem : IRsaKey
    {
        public static readonly string keyHeader = "-----BEGIN PUBLIC KEY-----";
        public static readonly string keyFooter = "-----END PUBLIC KEY-----";

        private string content;

        public PublicKeyFromX509Pem(string content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            byte[] modulus = null;

            int startPos = content.IndexOf(keyHeader);
            int endPos = content.IndexOf(keyFooter);

            if (startPos != -1 && endPos != -1 && startPos < endPos)
            {
                string publicKey = content.Substring(startPos + keyHeader.Length, endPos - startPos - keyHeader.Length).Trim();

                try
                {
                    RSACryptoServiceProvider publicKeyCSP = ParsePublicKey(publicKey);
                    if (publicKeyCSP != null)
                    {
                        modulus = publicKeyCSP.ExportParameters(false).Modulus;
                    }
                }
                catch (Exception e)
                {
                    LogService.GetInstance().Error(e.Message);
                }
            }

            return modulus;
        }

        private RSACryptoServiceProvider ParsePublicKey(string publicKey)
        {
            byte[] modulus = new byte[256];
            byte[] exponent = new byte[3];
            int pos = 0; // position

            // X509 Identifier '0x30 0x82 0x01 0x22 0x30 0x0D 06 09' used in Public key blob
            byte[] publicKeyElement1 =
            {
              48, 130, 1, 34, 48, 13, 6, 9, 42, 134, 72, 134, 247, 13, 1, 1, 1, 5, 0,
              3, 130, 1, 15, 0, 48, 130, 1, 10, 2, 130, 1, 1, 0
            };

            // X509 Identifier '0x02 0x03' used for Public Key of type 0x01
            byte[] publicKeyElement2 = { 2, 3 };
            // parse base64 to bytes
            byte[] buffer = Convert.FromBase64String(publicKey);
            if (buffer.Length != 294)
            {
                throw new ArgumentException("Public key length is not 294 bytes");
            }

            // extract X509 header from buffer
            byte[] x509PubKey = new byte[publicKeyElement1.Length];
            Buffer.BlockCopy(buffer, pos, x509PubKey, 0, x509PubKey.Length);
            pos += x509PubKey.Length;

            // check X509 identifier
            // '0x30 0x82 0x01 0x22 0x30 0x0D 06 09', used in BEAM signature public key from pfx file
            if (!publicKeyElement1.SequenceEqual(x509PubKey))
            {
                throw new ArgumentException("Unexpected public key format");
            }

            // copy modulus from buffer
            Buffer.BlockCopy(buffer, pos, modulus, 0, modulus.Length);
            pos += modulus.Length;

            byte[] intIdentifier = new byte[publicKeyElement2.Length];
            // extract integer identifier
            Buffer.BlockCopy(buffer, pos, intIdentifier, 0, publicKeyElement2.Length);
            pos += publicKeyElement2.Length;

            // check identifier
            if (!publicKeyElement2.SequenceEqual(intIdentifier))
            {
                throw new ArgumentException("Unexpected public key format.");
            }

            // fetch exponent (0x010001) from buffer
            Buffer.BlockCopy(buffer, pos, exponent, 0, exponent.Length);
            // create RSA crypto provider and import modulus and exponent parameter

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
            RSAParameters publicKeys = new RSAParameters();
            publicKeys.Modulus = modulus;
            publicKeys.Exponent = exponent; // = { 1, 0, 1 }
            rsa.ImportParameters(publicKeys);

            return rsa;
        }
    }
}
