/*
 * Carries out RSA work with a certificate kept in the MIKSCCM property store: storing a PFX,
 * reading it back, extracting the public modulus and signing data with SHA-256. It also keeps a
 * numeric command counter under P21Data.sP21CommandCounterKey. Each method builds a fresh
 * MIKSiteControlFile over the shared m_MIKSCCM, so that instance and the static logger are the
 * only shared state. Modulus and signature bytes are reversed before they are returned. Most
 * exceptions are logged and mapped to MIKResult codes, but SignP21Data throws when it receives
 * null bytes together with success.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Permissions;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class P21Utils
    {
        protected static ILogger log;
        private MIKSCCM m_MIKSCCM;

        public P21Utils(MIKSCCM mikSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = mikSCCM;
        }

        public MIKResult StoreP21Certificate(string propertyKey, string filePath, System.Security.SecureString password)
        {
            MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(m_MIKSCCM);
            try
            {

                // StorePfxCertificateInSCCM already catches its own exceptions, so this outer
                // catch only sees failures outside it.
                return mikSiteControlFile.StorePfxCertificateInSCCM(propertyKey, filePath, password);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        public MIKResult RetrieveP21Certificate(string propertyKey, out byte[] storedCertificateBytes)
        {
            storedCertificateBytes = null;
            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(m_MIKSCCM);
                return mikSiteControlFile.RetrievePfxCertificateFromSCCM(propertyKey, out storedCertificateBytes);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED;
            }
        }

        public MIKResult GetPublicKeyModulus(string propertyKey, out byte[] modulus)
        {
            modulus = null;

            try
            {
                byte[] storedCertificateBytes;
                MIKResult result = RetrieveP21Certificate(propertyKey, out storedCertificateBytes);

                if (result != MIKResult.SUCCESS)
                {
                    return result;
                }

                // The bytes are the PKCS#12 blob written by StorePfxCertificateInSCCM.
                X509Certificate2 storedCertificate = new X509Certificate2(storedCertificateBytes);

                byte[] publicKey = storedCertificate.GetPublicKey();

                // Only a key whose runtime type is RSACryptoServiceProvider is accepted. Any other
                // key type returns FAILED with modulus still null.
                RSACryptoServiceProvider rsaPublicKey =
                storedCertificate.PublicKey.Key as RSACryptoServiceProvider;

                if (rsaPublicKey != null)
                {
                    // Obtain public key parameters
                    RSAParameters publicKeyParams = rsaPublicKey.ExportParameters(false);

                    // Obtain modulus
                    modulus = publicKeyParams.Modulus;
                }
                else
                {
                    return MIKResult.FAILED;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED;
            }

            // RSAParameters holds the modulus most significant byte first, so after the reversal
            // the least significant byte comes first. For example, {0x01,0x02,0x03} becomes
            // {0x03,0x02,0x01}.
            ReverseByteArray(ref modulus);
            return MIKResult.SUCCESS;
        }

        public MIKResult SignP21Data(string propertyKey, byte[] inputData, out byte[] signature)
        {
            signature = null;
            byte[] storedCertificateBytes;
            MIKResult result = RetrieveP21Certificate(propertyKey, out storedCertificateBytes);

            if (result != MIKResult.SUCCESS)
            {
                return result;
            }

            // This throw sits outside the try, so it reaches the caller instead of becoming a
            // result code.
            if (storedCertificateBytes == null)
            {
                throw new MIKCertificateFetchException();
            }

            try
            {

                // No password is passed, because the blob was exported with an empty one.
                // Exportable lets ToXmlString below read the private parameters.
                X509Certificate2 storedCertificate = new X509Certificate2(storedCertificateBytes, (string)null, X509KeyStorageFlags.Exportable);
                try
                {
                    using (AsymmetricAlgorithm privateKey = storedCertificate.PrivateKey)
                    using (var rsaCSP = new RSACryptoServiceProvider())
                    {
                        // The private parameters are copied through XML into a new
                        // RSACryptoServiceProvider, whose SignData with an OID hashes the input
                        // with SHA-256 and uses PKCS#1 v1.5 padding.
                        rsaCSP.FromXmlString(privateKey.ToXmlString(true));
                        signature = rsaCSP.SignData(inputData, CryptoConfig.MapNameToOID("SHA256"));
                    }
                }
                finally
                {
                    // Reset releases the certificate's resources even when signing throws.
                    storedCertificate.Reset();
                }
                // The signature is reversed the same way as the modulus, so its least significant
                // byte comes first.
                ReverseByteArray(ref signature);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED;
            }

            return MIKResult.SUCCESS;
        }

        public MIKResult StoreP21CommandCounter(string p21CommandCounter)
        {
            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(m_MIKSCCM);

                // The counter is overwritten with the given text as is, with no numeric check, and
                // UpdateP21CommandCounter later resets any non-numeric value to 1.
                return mikSiteControlFile.StorePropertyInSCCM(P21Data.sP21CommandCounterKey, p21CommandCounter);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        /// <summary>
        /// The counter is incremented first and then read back, so the output is the new value. For
        /// example, "41" gives "42". The output stays "0" when the update fails or anything throws.
        /// </summary>
        public MIKResult UpdateP21CommandCounter(out string p21CommandCounter)
        {
            p21CommandCounter = "0";
            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(m_MIKSCCM);
                MIKResult result = mikSiteControlFile.UpdatePropertyInSCCM(P21Data.sP21CommandCounterKey);
                if (result != MIKResult.SUCCESS)
                {
                    return result;
                }
                return mikSiteControlFile.RetrievePropertyFromSCCM(P21Data.sP21CommandCounterKey, out p21CommandCounter);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        public MIKResult RetrieveP21CommandCounter(out string p21CommandCounter)
        {
            try
            {
                MIKSiteControlFile mikSiteControlFile = new MIKSiteControlFile(m_MIKSCCM);
                return mikSiteControlFile.RetrievePropertyFromSCCM(P21Data.sP21CommandCounterKey, out p21CommandCounter);
            }
            catch (Exception ex)
            {
                // The out value has to be assigned on the exception path, because the throw can
                // happen before RetrievePropertyFromSCCM sets it.
                p21CommandCounter = "0";
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }

        /// <summary>
        /// Reverses the array in place by swapping from both ends toward the middle. An array of
        /// length 0 or 1 is left unchanged, and a null array throws.
        /// </summary>
        private void ReverseByteArray(ref byte[] data)
        {
            int left = 0;
            int right = data.Length - 1;

            while (left < right)
            {
                // Swap bytes
                byte temporary = data[left];
                data[left] = data[right];
                data[right] = temporary;

                // Move towards the middle
                left++;
                // For length 4, this swaps 0↔3 and then 1↔2, and stops when left is 2 and right is
                // 1. With an odd length, the middle byte stays where it is.
                right--;
            }
        }
    }
}
