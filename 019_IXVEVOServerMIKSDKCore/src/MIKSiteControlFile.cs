/*
 * Keeps certificates and string properties in the store behind an MIKSCCM instance and turns its
 * outcomes into MIKResult codes. A PFX file is loaded, re-exported as PKCS#12 and saved as a
 * Base64 string. Retrieval decodes that string back into raw bytes. Plain properties are stored
 * and read as strings, and UpdatePropertyInSCCM reads a property, parses it as an integer, adds
 * one and writes it back.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Security;

namespace IXVEVO.Server.MIK.SDKCore
{
    public class MIKSiteControlFile
    {
        /// <summary>
        /// Static, so every instance shares one logger, and each constructor assigns it again.
        /// </summary>
        private static ILogger log;

        private MIKSCCM m_MIKSCCM;

        public MIKSiteControlFile(MIKSCCM mikSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = mikSCCM;
        }

        public MIKResult StorePfxCertificateInSCCM(string propertyKey, string pfxPath, SecureString password)
        {
            try
            {
                // Exportable is what lets the Export call below include the private key. A wrong
                // path or password throws here and ends in the catch, which returns
                // FAILED_TO_STORE_CERTIFICATE.
                var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfxPath, password,
                    System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.MachineKeySet |
                    System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable |
                    System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.PersistKeySet);

                // PKCS#12 (empty password) keeps the private key like the Windows-only SerializedCert form and loads back on every
                // platform through new X509Certificate2(bytes) (P21Utils, CertificateServiceProvider).
                byte[] certificateByteData = certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pkcs12, "");
                // Base64 turns the binary PKCS#12 blob into the string form that
                // StorePropertyInSiteControlFile accepts.
                string certificateString = Convert.ToBase64String(certificateByteData);

                if (m_MIKSCCM.StorePropertyInSiteControlFile(propertyKey, certificateString) != MIKResult.SUCCESS)
                    return MIKResult.FAILED_TO_STORE_CERTIFICATE;

                return MIKResult.SUCCESS;
            }
            catch (Exception ex)
            {
                // This catch covers loading, exporting and any exception from the store call.
                log.Error("Exception occurred while retrieving the private key from pfx file", ex);
                return MIKResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        public MIKResult RetrievePfxCertificateFromSCCM(string key, out byte[] certBytes)
        {
            string certBase64 = string.Empty;
            certBytes = null;
            MIKResult result = m_MIKSCCM.RetrievePropertyInSiteControlFile(key, ref certBase64);

            // A failure code from the store is passed through unchanged, and certBytes stays null.
            if (result != MIKResult.SUCCESS)
            {
                return result;
            }
            // A property that is missing or empty but still reported as read gives FAILED with
            // null bytes.
            if (string.IsNullOrEmpty(certBase64))
            {
                return MIKResult.FAILED;
            }
            try
            {
                // Text that is not valid Base64 throws a FormatException, which the catch turns
                // into FAILED.
                certBytes = Convert.FromBase64String(certBase64);
            }
            catch (Exception ex)
            {
                certBytes = null;
                log.Error("Exception occurred", ex);
                return MIKResult.FAILED;
            }
            // Only SUCCESS can reach here, and in that case certBytes is non-null.
            return result;
        }

        public MIKResult StorePropertyInSCCM(string propertyKey, string propertyValue)
        {
            if (m_MIKSCCM.StorePropertyInSiteControlFile(propertyKey, propertyValue) != MIKResult.SUCCESS)
                return MIKResult.FAILED_TO_STORE_PROPERTY;

            return MIKResult.SUCCESS;
        }

        public MIKResult UpdatePropertyInSCCM(string propertyKey)
        {
            string propertyValue;
            // The retrieval result is ignored, and a failed read leaves the value as the empty
            // string set in RetrievePropertyFromSCCM. That empty value then counts as zero, so the
            // stored value becomes "1".
            RetrievePropertyFromSCCM(propertyKey, out propertyValue);
            if (propertyValue.Equals(""))
            {
                propertyValue = "0";
            }
            int value = 0;
            try
            {
                // Text that is not numeric or is outside the int range throws, and the count
                // restarts from 0. For example, "41" is stored back as "42", and "x7" is stored
                // back as "1".
                value = Convert.ToInt32(propertyValue);
            }
            catch (Exception)
            {
                value = 0;
            }
            value++;
            if (m_MIKSCCM.StorePropertyInSiteControlFile(propertyKey, value.ToString()) != MIKResult.SUCCESS)
                return MIKResult.FAILED_TO_STORE_PROPERTY;

            return MIKResult.SUCCESS;
        }

        public MIKResult RetrievePropertyFromSCCM(string propertyKey, out string propertyValue)
        {
            // The empty string is also what UpdatePropertyInSCCM treats as a count of zero.
            propertyValue = ""; // must initialize
            return m_MIKSCCM.RetrievePropertyInSiteControlFile(propertyKey, ref propertyValue);
        }
    }
}
