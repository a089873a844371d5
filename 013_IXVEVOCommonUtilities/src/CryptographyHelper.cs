/*
 * Computes file digests. GetSHA256Hash streams a file through SHA-256 and returns lowercase hex.
 * The MD5 and SHA-1 entry points are marked obsolete with the error flag, so compiled calls to
 * them are rejected, and each body throws if it is reached.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IXVEVO.Common.Utilities
{
	public class CryptographyHelper
	{
		[Obsolete("MD5 is deprecated, please use SHA256 instead.", true)]
		public static byte[] GetMD5Hash(string filePath)
		{
			// An existing file throws, while a missing path returns an empty array.
			if (File.Exists(filePath))
			{
				throw new Exception("MD5 is deprecated, please use SHA256 instead.");
			}

			return new byte[0];
		}

		[Obsolete("MD5 is deprecated, please use SHA256 instead.", true)]
		public static string GetMD5HashHex(string filePath)
		{
			throw new Exception("MD5 is deprecated, please use SHA256 instead.");
		}

		[Obsolete("MD5 is deprecated, please use SHA256 instead.", true)]
		public static string GetFolderMD5Hash(string packagePath)
		{
			throw new Exception("MD5 is deprecated, please use SHA256 instead.");
		}

		public static string GetSHA256Hash(string filePath)
		{
			// A missing path yields string.Empty rather than an exception, so callers must check
			// for an empty result.
			if (File.Exists(filePath))
			{
				// The file is opened read-only, and other open or read errors still propagate to
				// the caller.
				using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					byte[] hash;
					using (SHA256 sha256 = SHA256.Create())
					{
						hash = sha256.ComputeHash(stream);
					}
					StringBuilder hashString = new StringBuilder();
					for (int i = 0; i < hash.Length; i++)
					{
						// "x2" gives two lowercase hex digits per byte, so the 32-byte digest
						// becomes a 64-character string.
						hashString.Append(hash[i].ToString("x2"));
					}

					return hashString.ToString();
				}
			}

			return string.Empty;
		}
		[Obsolete("SHA1 is deprecated, please use SHA256 instead.", true)]
		public static byte[] GetSHA1Hash(string filePath)
		{
			throw new Exception("SHA1 is deprecated, please use SHA256 instead.");
		}

		[Obsolete("SHA1 is deprecated, please use SHA256 instead.", true)]
		public static string GetBase64SHA1Hash(string filePath)
		{
			throw new Exception("SHA1 is deprecated, please use SHA256 instead.");
		}

		[Obsolete("SHA1 is deprecated, please use SHA256 instead.", true)]
		public static string GetSHA1HashHex(string filePath)
		{
			throw new Exception("SHA1 is deprecated, please use SHA256 instead.");
		}

		private static string ConvertToHex(byte[] hash)
		{
			StringBuilder hex = new StringBuilder();

			for (int i = 0; i < hash.Length; i++)
			{
				hex.Append(hash[i].ToString("X2"));
			}

			return hex.ToString();
		}
	}
}
