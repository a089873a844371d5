// Stand-in for WixToolset.Dtf.Compression (not served by the package registry): the stream context contracts
// an engine reads and writes through, and the file-based pack context.
using System;
using System.Collections.Generic;
using System.IO;

namespace WixToolset.Dtf.Compression
{
    public interface IUnpackStreamContext
    {
        Stream OpenArchiveReadStream(int archiveNumber, string archiveName, CompressionEngine compressionEngine);
        void CloseArchiveReadStream(int archiveNumber, string archiveName, Stream stream);
        Stream OpenFileWriteStream(string path, long fileSize, DateTime lastWriteTime);
        void CloseFileWriteStream(string path, Stream stream, FileAttributes attributes, DateTime lastWriteTime);
    }

    public interface IPackStreamContext
    {
        string GetArchiveName(int archiveNumber);
        Stream OpenArchiveWriteStream(int archiveNumber, string archiveName, bool truncate, CompressionEngine compressionEngine);
        void CloseArchiveWriteStream(int archiveNumber, string archiveName, Stream stream);
        Stream OpenFileReadStream(string path, out FileAttributes attributes, out DateTime lastWriteTime);
        void CloseFileReadStream(string path, Stream stream);
        object GetOption(string optionName, object[] parameters);
    }

    /// <summary>Reads the files to pack from a directory; names are relative to it (no name mapping: callers pass none).</summary>
    public class ArchiveFileStreamContext
    {
        private readonly string _archiveName;
        private readonly string _directory;

        /// <summary>
        /// Unlike the library's class, which implements IPackStreamContext and
        /// IUnpackStreamContext, this one declares neither interface, so it cannot be passed as the
        /// context to an engine's Pack or Unpack.
        /// </summary>
        public ArchiveFileStreamContext(string archiveName, string directory, IDictionary<string, string> files)
        {
            _archiveName = archiveName;
            _directory = directory;
        }

        public string GetArchiveName(int archiveNumber)
        {
            return archiveNumber == 0 ? _archiveName : null;
        }

        public Stream OpenFileReadStream(string path, out FileAttributes attributes, out DateTime lastWriteTime)
        {
            string fullPath = Path.Combine(_directory ?? string.Empty, path.Replace('\\', Path.DirectorySeparatorChar));
            attributes = File.GetAttributes(fullPath);
            lastWriteTime = File.GetLastWriteTime(fullPath);
            return new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void CloseFileReadStream(string path, Stream stream)
        {
            stream?.Dispose();
        }

        public object GetOption(string optionName, object[] parameters)
        {
            return null;
        }
    }
}
