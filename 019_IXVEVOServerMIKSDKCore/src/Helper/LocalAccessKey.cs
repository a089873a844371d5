/*
 * Creates an RSA key for a local access key and turns it into shareable forms: decimal strings of
 * the modulus and primes, a byte blob of modulus plus enrollment data, and a QR image file. The QR
 * payload is JSON built from LocalAccessKeyConfig fields, the key id and the caller's enrollment
 * string. It also carries a private key made by encrypting P followed by Q with AES-256. The AES
 * key comes from PBKDF2 over the passphrase followed by a JSON copy of the same metadata, so
 * decrypting needs that exact JSON text as well as the passphrase.
 */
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
        /// <summary>
        /// Filled by GenerateKey, which is the only way to get an instance, so every getter below
        /// reads generated material.
        /// </summary>
        private AsymmetricKey key;

        /// <summary>
        /// May stay null; string concatenation then treats it as empty, so the AES key depends on
        /// the metadata JSON alone.
        /// </summary>
        private string _passphrase = null;

        private LocalAccessKeyConfig _config;

        private const int Iterations = 100000;

        private const int KeyBytes = 32;

        /// <summary>
        /// Registers default Mapster mappings from each domain type to its JSON and URI contracts,
        /// once, before the type is first used.
        /// </summary>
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

        /// <summary>
        /// The CSP blob returned by AsymmetricKey.GenerateKey is discarded; later calls use only
        /// the parameters and key id kept inside that object. Any failure is wrapped in a generic
        /// exception.
        /// </summary>
        public static LocalAccessKey GenerateKey(LocalAccessKeyConfig config, string passphrase = null)
        {
            try
            {
                LocalAccessKey localAccessKey = new LocalAccessKey
                {
                    _config = config,
                    _passphrase = passphrase
                };
                localAccessKey.key.GenerateKey();
                return localAccessKey;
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

        /// <summary>
        /// RSAParameters hold big-endian unsigned bytes, while BigInteger reads little-endian two's
        /// complement. The bytes are therefore reversed, and one extra zero byte is left at the end
        /// to keep the value positive. Example: {0xFF} becomes {0xFF, 0x00} and reads as 255 rather
        /// than -1; {0x01, 0x00} becomes {0x00, 0x01, 0x00} and reads as 256.
        /// </summary>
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
            // This check sits outside the try, so the exception reaches the caller unwrapped.
            if (!Directory.Exists(folderPath))
            {
                throw new DirectoryNotFoundException();
            }

            try
            {
                // This contract carries the encrypted private key in PvtKey, and its JsonProperty
                // order fixes the field order in the QR text.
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
                // The image is named after KeyName with a .jpeg extension.
                string fileName = _config.KeyName + ".jpeg";
                string filePath = Path.Combine(folderPath, fileName);
                if (zXingQR.SaveAsJpeg(filePath))
                {
                    return filePath;
                }
            }
            catch (Exception innerException)
            {
                throw new Exception("Could not Save QR FIle.", innerException);
            }

            return null;
        }

        /// <summary>
        /// Builds the same metadata as SaveQRFile, but on DeepLinkObject with PvtKey left null,
        /// which Newtonsoft writes as null by default; the password JSON therefore holds no
        /// ciphertext. For a 2048-bit key, P followed by Q is 256 bytes. The result is the Base64
        /// form of salt, IV and ciphertext together.
        /// </summary>
        public string GeneratePrivateKey(string keyEnrollmentData)
        {
            byte[] p = key.P;
            byte[] q = key.Q;
            byte[] pAndQ = new byte[p.Length + q.Length];
            Buffer.BlockCopy(p, 0, pAndQ, 0, p.Length);
            Buffer.BlockCopy(q, 0, pAndQ, p.Length, q.Length);
            DeepLinkObject deepLinkObject = new DeepLinkObject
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
            // Each call draws a fresh salt and IV, so repeated calls give different strings for
            // the same key and metadata.
            byte[] bytes = ComputeEncryptedPnQ(_passphrase + JsonConvert.SerializeObject(deepLinkObject), pAndQ);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// The output is laid out as salt (8 bytes), then IV (16 bytes), then ciphertext. PKCS7
        /// always adds padding, so 256 bytes of P and Q encrypt to 272, making 296 bytes in all, or
        /// 396 Base64 characters.
        /// </summary>
        private byte[] ComputeEncryptedPnQ(string passphraseAndMetdata, byte[] pAndQ)
        {
            byte[] saltIvAndCipherText = null;
            AesManaged aesManaged = new AesManaged
            {
                Padding = PaddingMode.PKCS7,
                Mode = CipherMode.CBC,
                KeySize = 256
            };
            byte[] iv = GenerateIV();
            aesManaged.IV = iv;
            byte[] salt = GenerateSalt();
            aesManaged.Key = GetPbkdf2Bytes(passphraseAndMetdata, salt, Iterations, KeyBytes);
            using MemoryStream memoryStream = new MemoryStream();
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesManaged.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cryptoStream.Write(pAndQ, 0, pAndQ.Length);
                // FlushFinalBlock writes the padded last block; memoryStream.ToArray still works
                // after the crypto stream's Close has closed it.
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
            }

            byte[] cipherText = memoryStream.ToArray();
            saltIvAndCipherText = new byte[salt.Length + iv.Length + cipherText.Length];
            Buffer.BlockCopy(salt, 0, saltIvAndCipherText, 0, salt.Length);
            Buffer.BlockCopy(iv, 0, saltIvAndCipherText, salt.Length, iv.Length);
            Buffer.BlockCopy(cipherText, 0, saltIvAndCipherText, salt.Length + iv.Length, cipherText.Length);
            return saltIvAndCipherText;
        }

        private byte[] GenerateSalt()
        {
            byte[] salt = new byte[8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            return salt;
        }

        /// <summary>
        /// IV bytes 0 to 5 stay zero, bytes 6 to 9 hold the current Unix time in seconds in
        /// BitConverter's machine byte order, and bytes 10 to 15 are random.
        /// </summary>
        private byte[] GenerateIV()
        {
            byte[] randomBytes = new byte[6];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(randomBytes);
            }
            int value = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            byte[] timeBytes = BitConverter.GetBytes(value);
            byte[] iv = new byte[16];
            Buffer.BlockCopy(timeBytes, 0, iv, 6, 4);
            Buffer.BlockCopy(randomBytes, 0, iv, 10, 6);
            return iv;
        }

        /// <summary>
        /// Rfc2898DeriveBytes with this constructor uses HMAC-SHA1; here it runs 100000 iterations
        /// to produce the 32-byte AES-256 key.
        /// </summary>
        private byte[] GetPbkdf2Bytes(string passphrase, byte[] salt, int iterations, int outputBytes)
        {
            Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passphrase, salt)
            {
                IterationCount = iterations
            };
            return rfc2898DeriveBytes.GetBytes(outputBytes);
        }

        /// <summary>
        /// Returns the raw modulus followed by UTF-16LE JSON of the group and file names, so a
        /// 2048-bit key gives 256 bytes plus the JSON. Encoding.Unicode takes two bytes per
        /// character, so the 300-byte limit allows 150 characters.
        /// {"ADGroupName":"g","KeyFileName":"f"} is 37 characters, or 74 bytes, so the two names
        /// together may hold up to 115 unescaped characters.
        /// </summary>
        public byte[] KeyEnrollmentModulus(string aDGroupName, string keyFileName)
        {
            try
            {
                byte[] modulus = GetModulusByte();
                KeyEnrollmentData keyEnrollmentData = new KeyEnrollmentData
                {
                    ADGroupName = aDGroupName,
                    KeyFileName = keyFileName
                };
                KeyEnrollmentDataJsonContract keyEnrollmentDataJsonContract = keyEnrollmentData.Adapt<KeyEnrollmentDataJsonContract>();
                string json = keyEnrollmentDataJsonContract.ToJson();
                byte[] bytes = System.Text.Encoding.Unicode.GetBytes(json);
                if (bytes.Length > 300)
                {
                    // The length is checked after encoding, and this exception is itself wrapped
                    // by the catch below.
                    throw new ArgumentException("String too long");
                }

                byte[] modulusAndData = new byte[modulus.Length + bytes.Length];
                Buffer.BlockCopy(modulus, 0, modulusAndData, 0, modulus.Length);
                Buffer.BlockCopy(bytes, 0, modulusAndData, modulus.Length, bytes.Length);
                return modulusAndData;
            }
            catch (Exception innerException)
            {
                throw new Exception("Error generating KeyEnrollmentModulus.", innerException);
            }
        }
    }
}
