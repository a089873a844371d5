/*
 * Adapter given to the Dtf engine's Pack. All archive output goes to one caller-supplied stream.
 * Reading source files, archive naming and options are handed to an ArchiveFileStreamContext
 * rooted at the source directory.
 */
using System.IO;
using WixToolset.Dtf.Compression;

namespace IXVEVO.Manageability.Compression
{
    //===============================================================================
    /// <summary>
    /// An implementation of IPackStreamContext
    /// </summary>
    //===============================================================================
    internal class PackStreamContext : IPackStreamContext
    {
        public PackStreamContext(Stream archiveStream, string srcDirectory)
        {
            _archiveStream = archiveStream;
            // The name defaults to the stream's type name; a FileStream gives its file name
            // without the folder.
            var archiveName = archiveStream.GetType().ToString();
            if (archiveStream is FileStream stream)
            {
                archiveName = new FileInfo(stream.Name).Name;
            }
            _context = new ArchiveFileStreamContext(archiveName, srcDirectory, null);
        }

        public string GetArchiveName(int archiveNumber)
        {
            return _context.GetArchiveName(archiveNumber);
        }

        private readonly ArchiveFileStreamContext _context;

        private readonly Stream _archiveStream;

        //---------------------------------------------------------------
        /// <summary>
        /// Gets the stream on which to write an archive.
        /// </summary>
        /// <param name="archiveNumber">Archive index number. The package archive is 0.</param>
        /// <param name="archiveName">Name of the archive.</param>
        /// <param name="truncate">Not used.</param>
        /// <param name="compressionEngine">The compression engine.</param>
        /// <returns>The archive stream, positioned at 0.</returns>
        //---------------------------------------------------------------
        public Stream OpenArchiveWriteStream(int archiveNumber, string archiveName, bool truncate, CompressionEngine compressionEngine)
        {
            // Every request returns the same stream rewound to 0, whatever the archive number, so
            // the output is one archive written from the start.
            _archiveStream.Seek(0, SeekOrigin.Begin);
            return _archiveStream;
        }

        /// <summary>
        /// Does nothing, so the stream stays open after packing.
        /// </summary>
        public void CloseArchiveWriteStream(int archiveNumber, string archiveName, Stream stream)
        {
        }

        public Stream OpenFileReadStream(string path, out FileAttributes attributes, out System.DateTime lastWriteTime)
        {
            // Paths arrive relative to the source directory given to the constructor.
            return _context.OpenFileReadStream(path, out attributes, out lastWriteTime);
        }

        public void CloseFileReadStream(string path, Stream stream)
        {
            _context.CloseFileReadStream(path, stream);
        }

        public object GetOption(string optionName, object[] parameters)
        {
            return _context.GetOption(optionName, parameters);
        }
    }
}
