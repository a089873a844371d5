/*
 * Adapts a single archive stream and a target folder to the DTF unpack callbacks, so that
 * extraction writes the entries out as files. Directory has to be set before any file stream is
 * opened. The archive stream belongs to the caller: it is handed out on every open and is never
 * closed here.
 */
using System;
using System.IO;
using WixToolset.Dtf.Compression;

namespace IXVEVO.Manageability.Compression
{
    //===============================================================================
    /// <summary>
    /// An implementation of IUnpackStreamContext: reads the archive from the given stream
    /// and writes each extracted file under Directory, creating its folders.
    /// </summary>
    //===============================================================================
    internal class UnpackStreamContext : IUnpackStreamContext
    {
        private readonly Stream _archiveStream;

        public UnpackStreamContext(Stream archiveStream)
        {
            _archiveStream = archiveStream;
        }

        public string Directory { get; set; }

        public Stream OpenArchiveReadStream(int archiveNumber, string archiveName, CompressionEngine compressionEngine)
        {
            // Rewinds on every open, because the engine may read the archive more than once and
            // the stream is reused each time; the stream therefore has to be seekable.
            _archiveStream.Seek(0, SeekOrigin.Begin);
            return _archiveStream;
        }

        /// <summary>
        /// Left empty on purpose, so that the shared archive stream stays open for the next open
        /// and for its owner.
        /// </summary>
        public void CloseArchiveReadStream(int archiveNumber, string archiveName, Stream stream)
        {
        }

        public Stream OpenFileWriteStream(string path, long fileSize, DateTime lastWriteTime)
        {
            // Archive entry paths use backslashes; converting them keeps subfolders correct on
            // every platform, e.g. "a\b.txt" becomes "a/b.txt" under Directory on Unix.
            var filePath = Path.Combine(Directory, path.Replace('\\', Path.DirectorySeparatorChar));
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // FileMode.Create truncates any existing file of the same name.
            return new FileStream(filePath, FileMode.Create, FileAccess.Write);
        }

        public void CloseFileWriteStream(string path, Stream stream, FileAttributes attributes, DateTime lastWriteTime)
        {
            // The stream is disposed before the timestamp is set, so the final flush on close
            // cannot move the last write time again.
            stream?.Dispose();
            var filePath = Path.Combine(Directory, path.Replace('\\', Path.DirectorySeparatorChar));
            File.SetLastWriteTime(filePath, lastWriteTime);
        }
    }
}
