/*
 * Declares the wimgapi.dll entry points and the two flag values that the compression code passes
 * to them when it creates a WIM file, captures a directory into it, and mounts or unmounts an
 * image. Handles are carried as nint. Each import sets SetLastError, so the Win32 error code can
 * be read after a failed call.
 */
using System.Runtime.InteropServices;

namespace IXVEVO.Manageability.Compression.Interop
{
    /// <summary>
    /// Only the access value passed as desiredAccess to WimCreateFile is defined.
    /// </summary>
    public enum WimFileAccess : uint
    {
        WimGenericWrite = 0x40000000
    }

    /// <summary>
    /// Only the disposition value passed as creationDisposition to WimCreateFile is defined.
    /// </summary>
    public enum WimCreationDisposition : uint
    {
        CreateAlways = 2
    }

    //===============================================================================
    /// <summary>
    /// The Windows imaging API (wimgapi.dll) calls CompressionStreamWim makes
    /// </summary>
    //===============================================================================
    internal static class WimApi
    {
        private const string WimgApi = "wimgapi.dll";

        [DllImport(WimgApi, EntryPoint = "WIMCreateFile", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern nint WimCreateFile(string wimPath, uint desiredAccess, uint creationDisposition,
            uint flagsAndAttributes, uint compressionType, out uint creationResult);

        [DllImport(WimgApi, EntryPoint = "WIMCaptureImage", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern nint WimCaptureImage(nint wimHandle, string path, uint captureFlags);

        [DllImport(WimgApi, EntryPoint = "WIMCloseHandle", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WimCloseHandle(nint handle);

        [DllImport(WimgApi, EntryPoint = "WIMMountImage", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WimMountImage(string mountPath, string wimFileName, uint imageIndex, string tempPath);

        [DllImport(WimgApi, EntryPoint = "WIMUnmountImage", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WimUnmountImage(string mountPath, string wimFileName, uint imageIndex,
            [MarshalAs(UnmanagedType.Bool)] bool commitChanges);
    }
}
