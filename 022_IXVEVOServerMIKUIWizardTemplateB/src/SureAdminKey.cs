/*
 * Creates the Sure Admin local access key for each export type of EnhancedBIOSAuthMode: a QR key file in a
 * folder, an upload to a group's cloud drive, or an upload to the key management service at the URL the page
 * is given. It holds no WPF type, so the page hands in what its controls hold and keeps the returned modulus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Server.MIK.SDKCore.Helper;
using IXVEVO.Server.MIK.SDKCore.Helper.Azure;
using IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin.Entities;
using Newtonsoft.Json;

namespace IXVEVO.Server.MIK.UIWizardTemplate.BiosPasswordPlugin
{
    internal static class SureAdminKey
    {
        /// <summary>Creates the key, writes its QR file into exportPath and returns the Base64 modulus.</summary>
        internal static string SaveTolocalDrive(LocalAccessKeyConfig keyConfig, string passphrase, string exportPath)
        {
            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(keyConfig, passphrase);
            string modulus = Convert.ToBase64String(accessKey.GetModulusByte());
            accessKey.SaveQRFile(exportPath, null);
            return modulus;
        }

        /// <summary>Creates the key, uploads its QR file to the group's drive and returns the modulus with the enrollment data.</summary>
        internal static async Task<string> SaveToOneDriveAsync(ActiveDirectory activeDirectory, LocalAccessKeyConfig keyConfig, string passphrase, string folder, string keyName, Dictionary<string, string> selected)
        {
            string filePath;
            if (!string.IsNullOrEmpty(folder))
            {
                filePath = folder + "/" + keyName + ".jpg";
            }
            else
            {
                filePath = keyName + ".jpg";
            }

            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(keyConfig, passphrase);
            string modulus = Convert.ToBase64String(accessKey.GetModulusByte());

            modulus += GetKeyEnrollmentData(filePath, selected["Name"]);

            string path = Path.GetTempPath();
            path = accessKey.SaveQRFile(path, "1?" + filePath + "?" + selected["Name"]);

            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                await activeDirectory.UploadFileAsync(filePath, fileStream, selected["ID"]);
            }
            return modulus;
        }

        /// <summary>Creates the key, posts it as an AzureKms entity to kmsUrl/uploadkey and returns the modulus with the enrollment data.</summary>
        internal static string SaveToKms(ActiveDirectory activeDirectory, LocalAccessKeyConfig localAccessKeyConfig, string passphrase, string kmsUrl)
        {
            Uri pathUri = new Uri((kmsUrl.EndsWith("/") ? kmsUrl.Substring(0, kmsUrl.Length - 1) : kmsUrl) + "/uploadkey");
            string content = "2?{\"V\": \"1\",\"KMS\": {\"URL\": \"" + kmsUrl + "\"}}";

            LocalAccessKey accessKey = LocalAccessKey.GenerateKey(localAccessKeyConfig, passphrase);
            string modulus = Convert.ToBase64String(accessKey.GetModulusByte());
            modulus += Convert.ToBase64String(Encoding.ASCII.GetBytes(content));

            AzureKms azureKms = new AzureKms
            {
                AADRevocation = localAccessKeyConfig.AADRevocation,
                CanExport = localAccessKeyConfig.CanExport,
                CanModKeyBkup = localAccessKeyConfig.CanModKeyBkup,
                KeyAlgo = localAccessKeyConfig.KeyAlgo,
                KeyBkupEn = localAccessKeyConfig.KeyBkupEn,
                KeyName = localAccessKeyConfig.KeyName,
                KeyExp = localAccessKeyConfig.KeyExp,
                KeyEnrollmentData = content,
                KeyId = Convert.ToBase64String(accessKey.GetKeyId()),
                PvtKey = accessKey.GeneratePrivateKey(content),
                Type = localAccessKeyConfig.Type,
                Ver = localAccessKeyConfig.Version
            };
            activeDirectory.PostToKms(pathUri, JsonConvert.SerializeObject(azureKms));
            return modulus;
        }

        private static string GetKeyEnrollmentData(string fullFilePath, string groupName)
        {
            string unencryptedPayload = "1?" + fullFilePath + "?" + groupName;
            byte[] unencryptedBytes = Encoding.ASCII.GetBytes(unencryptedPayload);

            if (unencryptedBytes.Length > 300)
            {
                throw new ArgumentException("String too long");
            }
            else
            {
                // fits ok return this for QR
                return Convert.ToBase64String(unencryptedBytes);
            }
        }
    }
}
