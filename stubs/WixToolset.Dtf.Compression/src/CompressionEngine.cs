// Stand-in for WixToolset.Dtf.Compression (not served by the package registry): the engine base class,
// with only the members IXVEVO.Manageability.Compression calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace WixToolset.Dtf.Compression
{
    public abstract class CompressionEngine : IDisposable
    {
        public abstract void Pack(IPackStreamContext streamContext, IEnumerable<string> files);

        /// <summary>True when the stream, read from its start, holds an archive of this engine's format.</summary>
        public abstract bool IsArchive(Stream stream);

        /// <summary>Names of the archive's files that pass the filter (all when the filter is null).</summary>
        public abstract IList<string> GetFileInfo(IUnpackStreamContext streamContext, Predicate<string> fileFilter);

        public abstract void Unpack(IUnpackStreamContext streamContext, Predicate<string> fileFilter);

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>Copies each filtered entry from the archive reader to the context's write streams.</summary>
        protected static void WriteEntry(IUnpackStreamContext streamContext, string name, Stream content, long length, DateTime lastWriteTime)
        {
            var output = streamContext.OpenFileWriteStream(name, length, lastWriteTime);
            if (output == null)
            {
                return;
            }
            content.CopyTo(output);
            streamContext.CloseFileWriteStream(name, output, FileAttributes.Normal, lastWriteTime);
        }
    }
}
