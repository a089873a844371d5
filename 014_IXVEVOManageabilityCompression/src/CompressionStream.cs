/*
 * Wraps an archive stream and hands listing, extraction and packing to a Dtf CompressionEngine
 * that a derived class supplies. The static Unpack factories probe the input in order: a path
 * ending in the wim extension goes to the wim class, then 7z is tried by content, then a
 * FileStream is opened and passed to a delegate; for the Stream overload that delegate tries zip
 * and then cab. The extraction and Contains overloads that take names turn them into predicates
 * that compare SanitizePath results without regard to case. They then call the virtual predicate
 * overloads, which derived classes override. One static logger is shared by every instance, and
 * any constructor given a non-null logger replaces it.
 */
using IXVEVO.Manageability.Compression.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SharpCompress;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WixToolset.Dtf.Compression;
using WixToolset.Dtf.Compression.Cab;
using WixToolset.Dtf.Compression.Zip;

namespace IXVEVO.Manageability.Compression
{
    //============================================================================
    /// <summary>
    /// A System.IO.Stream like compression class
    /// </summary>
    //============================================================================
    public class CompressionStream
    {
        /// <summary>
        /// Static, so every instance and derived type shares it; the NullLogger default discards
        /// messages until SetLogger or a constructor supplies a logger.
        /// </summary>
        internal static ILogger Logger = NullLogger.Instance;
        //-------------------------------------------------------------------
        /// <summary>
        /// Base class constructor
        /// </summary>
        /// <param name="archiveStream"></param>
        /// <param name="logger"></param>
        //--------------------------------------------------------------------
        protected CompressionStream(Stream archiveStream, ILogger logger = null)
        {
            // May be null here; the 7z and wim types pass null and set up their own source.
            ArchiveStream = archiveStream;
            if (logger != null)
            {
                Logger = logger;
            }
        }

        /// <summary>
        /// Lets Unpack(string, ...) run a format-specific probe on the file it opened; the probe
        /// returns null when the stream is not that format.
        /// </summary>
        protected delegate ICompressionUnpackStream UnpackStreamDelegate(Stream archiveStream);

        /// <summary>
        /// Set by the zip and cab constructors; the base methods call it directly, so types that
        /// leave it null override those methods.
        /// </summary>
        protected CompressionEngine Engine;

        [CLSCompliant(false)]
        protected Stream ArchiveStream;

        /// <summary>
        /// When true, Dispose also disposes ArchiveStream; Unpack(string, ...) sets it because that
        /// method opened the FileStream itself.
        /// </summary>
        protected bool DisposeStream;

        private IUnpackStreamContext _unpackStreamContext;

        /// <summary>
        /// Built on first access and then reused, so every extraction and Contains call shares one
        /// context over the same ArchiveStream.
        /// </summary>
        protected IUnpackStreamContext UnpackStreamContext =>
            _unpackStreamContext ?? (_unpackStreamContext = new UnpackStreamContext(ArchiveStream));

        private IPackStreamContext _packStreamContext;

        /// <summary>
        /// The cast assumes the concrete UnpackStreamContext so that the destination directory is
        /// set before Engine.Unpack runs.
        /// </summary>
        public virtual void ExtractFiles(string destDirectory, Predicate<string> filter)
        {
            Logger.Log(LogLevel.Debug, "Extracting Files from : " + destDirectory);
            ((UnpackStreamContext)UnpackStreamContext).Directory = destDirectory;
            Logger.Log(LogLevel.Debug, "Unpacking");
            Engine.Unpack(UnpackStreamContext, filter);
        }

        //--------------------------------------------------------------------------------------
        /// <summary>
        /// Extracts all files from the archive that are listed on the given paramether files. 
        /// If no files are given, all files are extracted by default.
        /// </summary>
        /// <param name="destDirectory"></param>
        /// <param name="files"></param>
        //--------------------------------------------------------------------------------------
        public void ExtractFiles(string destDirectory, IEnumerable<string> files = null)
        {
            Logger.Log(LogLevel.Debug, "Creating directory at " + destDirectory);
            if (!Directory.Exists(destDirectory))
            {
                Logger.Log(LogLevel.Debug, "");
                Directory.CreateDirectory(destDirectory);
            }

            // A null list extracts everything; the cast to Predicate selects the other overload
            // instead of calling this one again.
            if (files == null)
            {
                Logger.Log(LogLevel.Debug, "Entering ExtractFiles");
                ExtractFiles(destDirectory, (Predicate<string>)null);
                return;
            }

            Logger.Log(LogLevel.Debug, "Entring ExtractFiles");
            // Each entry name x is tested against every requested name after SanitizePath,
            // ignoring case; with '\' as separator, requested "\docs\a.txt" and entry "docs\a.txt"
            // both become "docs\a.txt" and match. An empty list matches nothing.
            ExtractFiles(destDirectory, x => files.Any(y => SanitizePath(y).Equals(SanitizePath(x), StringComparison.CurrentCultureIgnoreCase)));
        }

        public virtual bool Contains(Predicate<string> filter)
        {
            Logger.Log(LogLevel.Debug, "Entering GetFileInfo()");
            var fileInfoList = Engine.GetFileInfo(UnpackStreamContext, filter);
            // True only when the engine reports at least one match; a null result counts as no
            // match.
            return (fileInfoList != null && fileInfoList.Count > 0);
        }

        public bool Contains(string file)
        {
            Logger.Log(LogLevel.Debug, "Checking if file exist at Contains()");
            // A null or empty name returns false without reading the archive.
            return !string.IsNullOrEmpty(file) && Contains(f => SanitizePath(f).Equals(SanitizePath(file), StringComparison.CurrentCultureIgnoreCase));
        }

        public bool Contains(IEnumerable<string> files)
        {
            Logger.Log(LogLevel.Debug, "");
            // Every name must be present; an empty sequence gives true and null gives false.
            return files != null && files.All(Contains);
        }

        public static void SetLogger(ILogger logger)
        {
            // Replaces the logger for all instances, including those created later without a
            // logger.
            Logger = logger;
        }

        public static ICompressionUnpackStream Unpack(Stream archiveStream)
        {
            // Zip is probed first and cab only when zip rejects the stream; null when neither
            // recognises it.
            return CompressionStreamZip.Unpack(archiveStream) ??
                CompressionStreamCab.Unpack(archiveStream);
        }

        public static ICompressionUnpackStream Unpack(string archivePath)
        {
            return Unpack(archivePath, Unpack);
        }

        protected static ICompressionUnpackStream Unpack(string archivePath, UnpackStreamDelegate unpackStreamDelegate)
        {
            Logger.Log(LogLevel.Debug, "");
            // The wim case is chosen by extension alone; the content is not checked until the
            // image is mounted.
            if (archivePath.EndsWith(CompressionStreamWim.Extension, StringComparison.CurrentCultureIgnoreCase))
            {
                Logger.Log(LogLevel.Debug, "Unpack wim archive " + archivePath);
                return CompressionStreamWim.Unpack(archivePath);
            }
            else
            {
                Logger.Log(LogLevel.Debug, "Unpack from: " + archivePath);
                var sevenZipStream = CompressionStream7z.Unpack(archivePath);
                if (sevenZipStream != null)
                {
                    Logger.Log(LogLevel.Debug, "7z archive " + archivePath);
                    return sevenZipStream;
                }
            }
            Logger.Log(LogLevel.Debug, "Opening new FileStream " + archivePath);
            // Opened read-only; the returned object takes ownership, or the stream is closed below
            // when the delegate rejects it.
            var fileStream = new FileStream(archivePath, FileMode.Open, FileAccess.Read);
            var stream = unpackStreamDelegate(fileStream);

            if (stream == null)
            {
                fileStream.Close();
                fileStream.Dispose();
                return null;
            }

            // Setting DisposeStream ties the FileStream's lifetime to the result's Dispose.
            if (stream is CompressionStream stream2)
            {
                stream2.DisposeStream = true;
            }

            Logger.Log(LogLevel.Debug, "Unpack cab archive " + archivePath);
            return stream;
        }

        /// <summary>
        /// Relative names come from cutting the trimmed root plus one separator: root "C:\src\"
        /// trims to "C:\src" (6 chars), so "C:\src\a\b.txt" becomes "a\b.txt". A null pattern means
        /// "*".
        /// </summary>
        public virtual void PackFiles(string srcDirectory, string pattern = null, bool recursive = true)
        {
            Logger.Log(LogLevel.Debug, "Entered PackFiles srcDirectory path : " + srcDirectory);
            var di = new DirectoryInfo(srcDirectory);
            _packStreamContext = new PackStreamContext(ArchiveStream, di.FullName);
            Engine.Pack(_packStreamContext, di.EnumerateFiles(pattern ?? "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).ToList()
                        .ConvertAll(x => x.FullName.Substring(di.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1)));
        }

        public virtual void PackFiles(string srcDirectory, Predicate<string> filter)
        {
            Logger.Log(LogLevel.Debug, "Packing files. srcDirectory Path: " + srcDirectory);
            // A null filter falls back to a full recursive pack.
            if (filter == null)
            {
                PackFiles(srcDirectory);
                return;
            }

            var di = new DirectoryInfo(srcDirectory);
            _packStreamContext = new PackStreamContext(ArchiveStream, di.FullName);
            // Always recursive; the filter sees the same root-relative paths that are then packed.
            var securityFiles = di.EnumerateFiles("*", SearchOption.AllDirectories).Where(x => filter(x.FullName.Substring(di.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1))).ToList();
            
            var securityFilesToPack = securityFiles.ConvertAll(x => x.FullName.Substring(di.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1));
            Engine.Pack(_packStreamContext, securityFilesToPack);
        }

        internal static string SanitizePath(string path)
        {
            Logger.Log(LogLevel.Debug, "Entered SanitizePath().");
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Removes exactly one leading '.' or directory separator, so ".\a" becomes "\a", not
            // "a"; null or empty is returned unchanged.
            return (path[0] == '.' || path[0] == Path.DirectorySeparatorChar) ? path.Substring(1) : path;
        }

        private bool _disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            Logger.Log(LogLevel.Debug, "Entered Dispose().");
            // Runs once; the engine is always released, and the archive stream only when this
            // object owns it.
            if (_disposedValue)
            {
                return;
            }

            if (disposing)
            {
                Engine?.Dispose();
                if (DisposeStream)
                {
                    ArchiveStream?.Dispose();
                }
            }

            Logger.Log(LogLevel.Debug, "Exiting Dispose().");
            _disposedValue = true;
        }

        public void Dispose()
        {
            // Derived overrides of Dispose(bool) chain to the base, so this one call also releases
            // the engine and any owned stream.
            Dispose(true);
        }
    }
}
