/*
 * Works with WIM images through native WimApi calls. Packing creates the file with CreateAlways
 * and captures a directory tree as an image. Reading mounts image Index (default 1) into a random
 * temp folder, copies or lists files from there, and unmounts. The handle and mount state live in
 * properties, and Dispose unmounts if still mounted and closes the handle. Failed native calls
 * store LastError and throw Win32Exception.
 */
using IXVEVO.Manageability.Compression.Interfaces; using IXVEVO.Manageability.Compression.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStreamWim : CompressionStream, ICompressionUnpackStream, ICompressionPackStream
    {
        public const string Extension = ".wim";

        /// <summary>
        /// Set only by Create during packing; stays zero for objects made by Unpack.
        /// </summary>
        public nint FileHandle { get; private set; }

        public string FilePath { get; }

        /// <summary>
        /// Win32 error code from the most recent failed native call.
        /// </summary>
        public int LastError { get; private set; }

        public uint Index { get; }

        public bool IsMounted { get; private set; }


        /// <summary>
        /// Set on each new mount and left as is after unmount.
        /// </summary>
        public string MountFolder { get; private set; } = null;

        public string MountTempFolder { get; private set; } = null;


        /// <summary>
        /// The base gets a null stream, so no engine is set and every format operation is
        /// overridden here.
        /// </summary>
        private CompressionStreamWim(string filePath, uint index = 1) : base(null, null)
        {
            FilePath = filePath;
            Index = index;
        }

        private void Create()
        {
            FileHandle = Interop.WimApi.WimCreateFile(FilePath,
                         (uint)WimFileAccess.WimGenericWrite,
                         (uint)WimCreationDisposition.CreateAlways,
                         0, 0, out _);

            // A zero handle means failure; the error code is read right after the call.
            if (FileHandle == IntPtr.Zero)
            {
                LastError = Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
        }

        private void Capture(string srcDirectory)
        {
            // The image handle is closed at once; only the capture into the file is needed.
            var handleMount = Interop.WimApi.WimCaptureImage(FileHandle, srcDirectory, 0);

            if (handleMount == IntPtr.Zero)
            {
                LastError = Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
            Interop.WimApi.WimCloseHandle(handleMount);
        }

        private void Mount()
        {
            // Mounting is idempotent; each new mount uses two fresh random folders under the temp
            // path, one for the image and one for scratch.
            if (IsMounted)
            {
                return;
            }

            MountFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            MountTempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Directory.CreateDirectory(MountFolder);
            Directory.CreateDirectory(MountTempFolder);


            if (!Interop.WimApi.WimMountImage(MountFolder, FilePath, Index, MountTempFolder))
            {
                LastError = Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
            IsMounted = true;
        }

        private void Unmount()
        {
            if (!IsMounted)
            {
                return;
            }

            // Unmounts without committing changes; the folders are deleted only on success, and
            // Directory.Delete without recursion requires them to be empty.
            if (Interop.WimApi.WimUnmountImage(MountFolder, FilePath, Index, false))
            {
                IsMounted = false;
                Directory.Delete(MountFolder);
                Directory.Delete(MountTempFolder);
            }
            else
            {
                LastError = Marshal.GetLastWin32Error();
                throw new Win32Exception(LastError);
            }
        }

        public new static ICompressionUnpackStream Unpack(string archivePath)
        {
            // The file is not checked here; problems surface at the first Mount.
            return new CompressionStreamWim(archivePath);
        }

        public new static ICompressionPackStream Pack(string archivePath)
        {
            return new CompressionStreamWim(archivePath);
        }

        public override void PackFiles(string srcDirectory, string pattern = null, bool recursive = true)
        {
            // Only a full-tree capture is supported, so a pattern or a non-recursive request
            // throws before the file is created.
            if (!string.IsNullOrEmpty(pattern))
            {
                throw new NotSupportedException("pattern parameter must be null");
            }
            if (!recursive)
            {
                throw new NotSupportedException("recursive parameter must be true");
            }
            Create();
            Capture(srcDirectory);
        }

        public override void PackFiles(string srcDirectory, Predicate<string> filter)
        {
            if (filter != null)
            {
                throw new NotSupportedException("filter parameter must be null");
            }
            PackFiles(srcDirectory);
        }

        private static void CopyAll(DirectoryInfo source, DirectoryInfo destination, Predicate<string> filter = null)
        {
            // The filter gets paths relative to the top source: each recursion level adds its
            // folder name, so "c.txt" under "a\b" is tested as "a\b\c.txt". Subfolders are created
            // even when no file passes.
            Directory.CreateDirectory(destination.FullName);
            foreach (var fileInfo in source.GetFiles())
            {
                if (filter == null || filter.Invoke(fileInfo.FullName.Substring(source.FullName.Length + 1)))
                {
                    fileInfo.CopyTo(Path.Combine(destination.FullName, fileInfo.Name), true);
                }
            }

            // Copy subdirectories by recursively calling this method
            foreach (var directorySourceInfo in source.GetDirectories())
            {
                var nextTargetSubDir = destination.CreateSubdirectory(directorySourceInfo.Name);
                CopyAll(directorySourceInfo, nextTargetSubDir, filter == null ? null : p => filter(Path.Combine(directorySourceInfo.Name, p)));
            }
        }

        public override void ExtractFiles(string destDirectory, Predicate<string> filter)
        {
            // Mount and unmount bracket each extraction; if copying throws, the image stays
            // mounted until Dispose.
            Mount();
            CopyAll(new DirectoryInfo(MountFolder), new DirectoryInfo(destDirectory), filter);
            Unmount();
        }

        public override bool Contains(Predicate<string> filter)
        {
            if (filter == null)
            {
                return false;
            }

            Mount();
            var directoryOfInterest = new DirectoryInfo(MountFolder);
            // Adding 1 to the mount folder length strips the root and its separator. Unlike
            // ExtractFiles, this leaves the image mounted until Dispose or the end of the next
            // extraction.
            return directoryOfInterest.GetFiles("*", SearchOption.AllDirectories).Any(fi => filter(fi.FullName.Substring(MountFolder.Length + 1)));
        }

        private bool _disposedValue;

        protected override void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Unmounting comes before closing the file handle; an unmount failure throws
                    // and skips the rest of disposal.
                    if (IsMounted)
                    {
                        Unmount();
                    }

                    if (FileHandle != IntPtr.Zero)
                    {
                        Interop.WimApi.WimCloseHandle(FileHandle);
                    }
                }
                _disposedValue = true;
                base.Dispose(disposing);
            }
        }
    }
}
