/*
 * Generates a 2048-bit RSA key pair and keeps its exported parameters so the modulus and the
 * primes P and Q can be read. It also derives a key id as the SHA-256 hash of the modulus.
 */
using System;
using System.Security.Cryptography;

namespace IXVEVO.Server.MIK.SDKCore.Helper.Crypto
{
    internal class AsymmetricKey
    {
        private RSACryptoServiceProvider rsaManaged;

        private RSAParameters rsaParameters;

        private const int RSA_KEY_SIZE = 2048;

        public byte[] KeyId { get; private set; }

        public AsymmetricKey()
        {
        }

        /// <summary>
        /// Must be called before the other members give results: until then Modulus, P, Q and KeyId
        /// are null, and PublicKey throws because rsaManaged is unset. Returns the CSP blob
        /// including private parts; KeyId ends up 32 bytes long.
        /// </summary>
        public byte[] GenerateKey()
        {
            try
            {
                rsaManaged = new RSACryptoServiceProvider(RSA_KEY_SIZE);
                rsaParameters = rsaManaged.ExportParameters(true);
                KeyId=ComputeIntegrityHash(rsaParameters.Modulus);
                return rsaManaged.ExportCspBlob(true);
            }
            catch (Exception innerException)
            {
                throw new Exception("Could not instantiate RSA Managed", innerException);
            }
        }

        public byte[] PublicKey => rsaManaged.ExportCspBlob(includePrivateParameters: false);

        public byte[] Modulus
        {
            get
            {
                return rsaParameters.Modulus;
            }
        }

        /// <summary>
        /// For a 2048-bit key, P and Q are each 128 bytes, big-endian like the 256-byte Modulus.
        /// </summary>
        public byte[] P
        {
            get
            {
                return rsaParameters.P;
            }
        }

        public byte[] Q
        {
            get
            {
                return rsaParameters.Q;
            }
        }

        private byte[] ComputeIntegrityHash(byte[] data)
        {
            byte[] result = null;
            using (SHA256 sha256 = SHA256.Create())
            {
                result = sha256.ComputeHash(data);
            }

            return result;
        }
    }
}
