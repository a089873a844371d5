using System;
using System.IO;
using System.Security.Cryptography;
using IXVEVO.Server.MIK.SDKCore.Helper.Crypto;
using IXVEVO.Server.MIK.SDKCore.Helper.QR;
using Mapster;
using Newtonsoft.Json;

namespace IXVEVO.Server.MIK.SDKCore.Helper
{
    public class LocalAccessKey : ILocalAccessKey
    {
        private AsymmetricKey key;

        private string _passphrase = null;

        private LocalAccessKeyConfig _config;

        private const int Iterations = 100000;

        private const int KeyBytes = 32;

        static LocalAccessKey()
        {
            TypeAdapterConfig<DeepLinkObject, DeepLinkObjectJsonContract>.NewConfig();
            TypeAdapterConfig<DeepLinkObject, DeepLinkObjectUriContract>.NewConfig();
            TypeAdapterConfig<KeyEnrollmentData, KeyEnrollmentDataJsonContract>.NewConfig();
            TypeAdapterConfig<KeyEnrollmentData, KeyEnrollmentDataUriContract>.NewConfig();
        }

        private LocalAccessKey()
        {
            key = new AsymmetricKey();
        }

        public static LocalAccessKey GenerateKey(LocalAccessKeyConfig config, string passphrase = null)
        {
            try
            {
                LocalAccessKey obj = new LocalAccessKey
                {
                    _config = config,
                    _passphrase = passphrase
                };
                obj.key.GenerateKey();
                return obj;
            }
            catch (Exception innerException)
            {
                throw new Exception("Key Generation Failed", innerException);
            }
        }

        public string GetModulus()
        {
            return ToUnsignedDecimal(key.Modulus);
        }

        private static string ToUnsignedDecimal(byte[] bigEndian)
        {
            byte[] little = new byte[bigEndian.Length + 1];
            for (int i = 0; i < bigEndian.Length; i++)
            {
                little[i] = bigEndian[bigEndian.Length - 1 - i];
            }
            return new System.Numerics.BigInteger(little).ToString();
        }

        public byte[] GetModulusByte()
        {
            return key.Modulus;
        }

        public string GetP()
        {
            return ToUnsignedDecimal(key.P);
        }

        public byte[] GetPByte()
        {
            return key.P;
        }

        public byte[] GetKeyId()
        {
            return key.KeyId;
        }

        public string GetQ()
        {
            return ToUnsignedDecimal(key.Q);
        }

        public byte[] GetQByte()
        {
            return key.Q;
        }

        public string SaveQRFile(string folderPath, string keyEnrollmentData)
        {
            if (!Directory.Exists(folderPath))
            {
                throw new DirectoryNotFoundException();
            }

            try
            {
                DeepLinkObjectJsonContract deepLinkObject = new DeepLinkObjectJsonContract
                {
                    Ver = _config.Version,
                    Type = _config.Type,
                    KeyExp = _config.KeyExp,
                    KeyBkupEn = _config.KeyBkupEn,
                    CanModKeyBkup = _config.CanModKeyBkup,
                    CanExport = _config.CanExport,
                    KeyAlgo = _config.KeyAlgo,
                    KeyId = Convert.ToBase64String(key.KeyId),
                    AADRevocation = _config.AADRevocation,
                    KeyName = _config.KeyName,
                    KeyEnrollmentData = keyEnrollmentData,
                    PvtKey = GeneratePrivateKey(keyEnrollmentData),
                };
                string data = JsonConvert.SerializeObject(deepLinkObject);
                ZXingQR zXingQR = new ZXingQR(data);
                string text = _config.KeyName + ".jpeg";
                string text2 = Path.Combine(folderPath, text);
                if (zXingQR.SaveAsJpeg(text2))
                {
                    return text2;
                }
            }
            catch (Exception innerException)
            {
                throw new Exception("Could not Save QR FIle.", innerException);
            }

            return null;
        }

        public string GeneratePrivateKey(string keyEnrollmentData)
        {
            byte[] p = key.P;
            byte[] q = key.Q;
            byte[] array = new byte[p.Length + q.Length];
            Buffer.BlockCopy(p, 0, array, 0, p.Length);
            Buffer.BlockCopy(q, 0, array, p.Length, q.Length);
            DeepLinkObject obj = new DeepLinkObject
            {
                Ver = _config.Version,
                Type = _config.Type,
                KeyExp = _config.KeyExp,
                KeyBkupEn = _config.KeyBkupEn,
                CanModKeyBkup = _config.CanModKeyBkup,
                CanExport = _config.CanExport,
                KeyAlgo = _config.KeyAlgo,
                KeyId = Convert.ToBase64String(key.KeyId),
                AADRevocation = _config.AADRevocation,
                KeyName = _config.KeyName,
                KeyEnrollmentData = keyEnrollmentData
            };
            byte[] bytes = ComputeEncryptedPnQ(_passphrase + JsonConvert.SerializeObject(obj), array);
            return Convert.ToBase64String(bytes);
        }

        private byte[] ComputeEncryptedPnQ(string passphraseAndMetdata, byte[] pAndQ)
        {
            byte[] array = null;
            AesManaged aesManaged = new AesManaged
            {
                Padding = PaddingMode.PKCS7,
                Mode = CipherMode.CBC,
                KeySize = 256
            };
            byte[] array2 = GenerateIV();
            aesManaged.IV = array2;
            byte[] array3 = GenerateSalt();
            aesManaged.Key = GetPbkdf2Bytes(passphraseAndMetdata, array3, Iterations, KeyBytes);
            using MemoryStream memoryStream = new MemoryStream();
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesManaged.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cryptoStream.Write(pAndQ, 0, pAndQ.Length);
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
            }

            byte[] array5 = memoryStream.ToArray();
            array = new byte[array3.Length + array2.Length + array5.Length];
            Buffer.BlockCopy(array3, 0, array, 0, array3.Length);
            Buffer.BlockCopy(array2, 0, array, array3.Length, array2.Length);
            Buffer.BlockCopy(array5, 0, array, array3.Length + array2.Length, array5.Length);
            return array;
        }

        private byte[] GenerateSalt()
        {
            byte[] array = new byte[8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(array);
            }
            return array;
        }

        private byte[] GenerateIV()
        {
            byte[] array = new byte[6];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(array);
            }
            int value = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            byte[] array2 = BitConverter.GetBytes(value);
            byte[] array3 = new byte[16];
            Buffer.BlockCopy(array2, 0, array3, 6, 4);
            Buffer.BlockCopy(array, 0, array3, 10, 6);
            return array3;
        }

        private byte[] GetPbkdf2Bytes(string passphrase, byte[] salt, int iterations, int outputBytes)
        {
            Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passphrase, salt)
            {
                IterationCount = iterations
            };
            return rfc2898DeriveBytes.GetBytes(outputBytes);
        }

        public byte[] KeyEnrollmentModulus(string aDGroupName, string keyFileName)
        {
            try
            {
                byte[] array = GetModulusByte();
                KeyEnrollmentData keyEnrollmentData = new KeyEnrollmentData
                {
                    ADGroupName = aDGroupName,
                    KeyFileName = keyFileName
                };
                KeyEnrollmentDataJsonContract keyEnrollmentDataJsonContract = keyEnrollmentData.Adapt<KeyEnrollmentDataJsonContract>();
                string text = keyEnrollmentDataJsonContract.ToJson();
                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
                if (bytes.Length > 300)
                {
                    throw new ArgumentException("String too long");
                }

                byte[] array2 = new byte[array.Length + bytes.Length];
                Buffer.BlockCopy(array, 0, array2, 0, array.Length);
                Buffer.BlockCopy(bytes, 0, array2, array.Length, bytes.Length);
                return array2;
            }
            catch (Exception innerException)
            {
                throw new Exception("Error generating KeyEnrollmentModulus.", innerException);
            }
        }
    }
}
