// Stand-in for WixToolset.Dtf.Compression.Zip (not served by the package registry): the zip engine, handed on to
// System.IO.Compression. Entry names are handed out with '\' separators (the form the callers compare against)
// and written with '/' as the zip format asks.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace WixToolset.Dtf.Compression.Zip
{
    public class ZipEngine : CompressionEngine
    {
        public override bool IsArchive(Stream stream)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                using (new ZipArchive(stream, ZipArchiveMode.Read, true))
                {
                    return true;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Only names come back, while the library's GetFileInfo returns ZipFileInfo objects with
        /// size, date and attributes.
        /// </summary>
        public override IList<string> GetFileInfo(IUnpackStreamContext streamContext, Predicate<string> fileFilter)
        {
            return Read(streamContext, fileFilter, null);
        }

        public override void Unpack(IUnpackStreamContext streamContext, Predicate<string> fileFilter)
        {
            Read(streamContext, fileFilter, streamContext);
        }

        private static IList<string> Read(IUnpackStreamContext streamContext, Predicate<string> fileFilter, IUnpackStreamContext writeTo)
        {
            var names = new List<string>();
            var archiveStream = streamContext.OpenArchiveReadStream(0, string.Empty, null);
            try
            {
                archiveStream.Seek(0, SeekOrigin.Begin);
                using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Read, true))
                {
                    foreach (var entry in archive.Entries.Where(e => !e.FullName.EndsWith("/")))
                    {
                        string name = entry.FullName.Replace('/', '\\');
                        if (fileFilter != null && !fileFilter(name))
                        {
                            continue;
                        }
                        names.Add(name);
                        if (writeTo != null)
                        {
                            using (var content = entry.Open())
                            {
                                WriteEntry(writeTo, name, content, entry.Length, entry.LastWriteTime.LocalDateTime);
                            }
                        }
                    }
                }
            }
            finally
            {
                streamContext.CloseArchiveReadStream(0, string.Empty, archiveStream);
            }
            return names;
        }

        public override void Pack(IPackStreamContext streamContext, IEnumerable<string> files)
        {
            string archiveName = streamContext.GetArchiveName(0);
            var archiveStream = streamContext.OpenArchiveWriteStream(0, archiveName, true, this);
            using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create, true))
            {
                foreach (string file in files)
                {
                    // The file's attributes are dropped here, so they are not stored in the entry,
                    // unlike in the library's engine.
                    var input = streamContext.OpenFileReadStream(file, out _, out DateTime lastWriteTime);
                    if (input == null)
                    {
                        continue;
                    }
                    // The level is fixed at Optimal, whereas the library's engine takes it from a
                    // CompressionLevel property that this base class does not have.
                    var entry = archive.CreateEntry(file.Replace('\\', '/'), CompressionLevel.Optimal);
                    entry.LastWriteTime = lastWriteTime;
                    using (var output = entry.Open())
                    {
                        input.CopyTo(output);
                    }
                    streamContext.CloseFileReadStream(file, input);
                }
            }
            archiveStream.Flush();
            streamContext.CloseArchiveWriteStream(0, archiveName, archiveStream);
        }
    }
}
