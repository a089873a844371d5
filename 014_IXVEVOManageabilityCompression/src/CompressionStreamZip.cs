/*
 * Zip support backed by the Dtf ZipEngine. Unpack(Stream) returns a wrapper only when the engine
 * recognises the stream, and otherwise null so the base can try cab. Pack wraps a writable stream
 * without checks.
 */
using IXVEVO.Manageability.Compression.Interfaces;
using System.IO;
using System;
using WixToolset.Dtf.Compression;
using WixToolset.Dtf.Compression.Zip;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStreamZip : CompressionStream, ICompressionUnpackStream, ICompressionPackStream
    {
        private CompressionStreamZip(Stream archiveStream) : base (archiveStream)
        {
            Engine = new ZipEngine();
        }

        [CLSCompliant(false)]
        public static new ICompressionUnpackStream Unpack(Stream archiveStream)
        {
            // The probing engine is disposed right away; the returned object creates its own
            // engine in the constructor.
            using (var zipEngine = new ZipEngine())
            {
                return zipEngine.IsArchive(new DuplicateStream(archiveStream)) ?
                    new CompressionStreamZip(archiveStream) : null;
            }
        }

        public static new ICompressionUnpackStream Unpack(string archivePath)
        {
            // The base path logic runs first (wim by extension, then 7z), then this zip-only
            // probe.
            return Unpack(archivePath, Unpack);
        }

        [CLSCompliant(false)]
        public static ICompressionPackStream Pack(Stream archiveStream)
        {
            return new CompressionStreamZip(archiveStream);
        }
    }
}
