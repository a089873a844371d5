/*
 * Accepts a file only when the platform trust provider verifies its embedded signature and the
 * organisation in the signer certificate starts with VendorOrganization. The public check first
 * rejects an empty or missing path. It then calls IsTrusted, which marshals a file-info structure
 * and a trust-data structure into unmanaged memory and calls WinVerifyTrust with the generic
 * verify action. Only after that succeeds is the signer certificate read and its subject searched
 * for an O= field. Any exception along the way ends in false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Common.Utilities.DigitalSignature
{
	/// <summary>
	/// Checks the signature embedded in a signed file (executable or cabinet): the host's trust
	/// provider must accept it, and the signer's organisation must be the vendor's.
	/// Where the host has no trust provider (wintrust.dll), no file is accepted.
	/// </summary>
	public class PeEmbeddedSignature
	{
		private const string VendorOrganization = "IXVEVO";

		public bool ValidSignedByHp(string filePath, bool checkRevocation)
		{
			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
			{
				return false;
			}

			try
			{
				// Trust must be checked first, because CreateFromSignedFile only extracts the
				// certificate and does not verify the signature.
				if (!IsTrusted(Path.GetFullPath(filePath), checkRevocation))
				{
					return false;
				}

				X509Certificate2 signer = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath));
				// With UseNewLines, the subject is decoded one attribute per line. The first O=
				// line decides the result, and a subject with no such line ends in false.
				foreach (string part in signer.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines).Split('\n'))
				{
					string field = part.Trim();
					if (field.StartsWith("O=", StringComparison.OrdinalIgnoreCase))
					{
						// Quotes and spaces are trimmed before a case-insensitive prefix test. For
						// example, O="X, Y" gives X, Y.
						return field.Substring(2).Trim('"', ' ').StartsWith(VendorOrganization, StringComparison.OrdinalIgnoreCase);
					}
				}
			}
			catch (Exception)
			{
				// unsigned file, or no trust provider on this host
			}

			return false;
		}

		private static bool IsTrusted(string filePath, bool checkRevocation)
		{
			WinTrustFileInfo fileInfo = new WinTrustFileInfo
			{
				cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)),
				pcwszFilePath = filePath
			};

			// Both blocks are freed in finally, so they are released even when the native call
			// throws.
			IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
			IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustData)));
			try
			{
				// fileInfo must be copied into pFile before data, which points at it, is
				// marshalled.
				Marshal.StructureToPtr(fileInfo, pFile, false);
				WinTrustData data = new WinTrustData
				{
					cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)),
					dwUIChoice = WtdUiNone,
					fdwRevocationChecks = checkRevocation ? WtdRevokeWholeChain : WtdRevokeNone,
					dwUnionChoice = WtdChoiceFile,
					pFile = pFile
				};
				Marshal.StructureToPtr(data, pData, false);

				Guid action = WinTrustActionGenericVerifyV2;
				// WinVerifyTrust returns zero only when the signature is verified; any other code
				// means the file is not trusted.
				return WinVerifyTrust(new IntPtr(-1), ref action, pData) == 0;
			}
			finally
			{
				Marshal.FreeHGlobal(pData);
				Marshal.FreeHGlobal(pFile);
			}
		}

		private const uint WtdUiNone = 2;
		private const uint WtdRevokeNone = 0;
		private const uint WtdRevokeWholeChain = 1;
		private const uint WtdChoiceFile = 1;
		private static readonly Guid WinTrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

		[DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
		private static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, IntPtr pWVTData);

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct WinTrustFileInfo
		{
			public uint cbStruct;
			public string pcwszFilePath;
			public IntPtr hFile;
			public IntPtr pgKnownSubject;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct WinTrustData
		{
			public uint cbStruct;
			public IntPtr pPolicyCallbackData;
			public IntPtr pSIPClientData;
			public uint dwUIChoice;
			public uint fdwRevocationChecks;
			public uint dwUnionChoice;
			public IntPtr pFile;
			public uint dwStateAction;
			public IntPtr hWVTStateData;
			public IntPtr pwszURLReference;
			public uint dwProvFlags;
			public uint dwUIContext;
		}
	}
}
