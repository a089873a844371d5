/*
 * Reads 7z archives through SharpCompress, either from a plain 7z file or from data appended after
 * a PE image. The constructor finds the archive with Get7ZStream. For a PE file, it reads a 4-byte
 * length after the last section's raw data, skips that many bytes and checks the 7z signature,
 * then wraps the file with that offset. Unpack returns null when no archive was found, so other
 * formats can be tried. Extraction and Contains work on SharpCompress entry keys rather than a Dtf
 * engine, and every packing member throws NotSupportedException.
 */
using IXVEVO.Manageability.Compression.Interfaces;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;
using SharpCompress.Common.SevenZip;
using SharpCompress.Readers;
using PeNet;
using System.Runtime.InteropServices;
using System.IO;
using System;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStream7z : CompressionStream, ICompressionUnpackStream, ICompressionPackStream
    {
        /// <summary>
        /// Sentinel from Get7zOffsetFromPE for a non-PE input, any parse or read error, or a
        /// missing 7z signature.
        /// </summary>
        public const long ERROR_GETTING_7ZOFFSET = -1;

        private CompressionStream7z(string archivePath) : base(null, null)
        {
            // When Get7ZStream returns null, Is7zArchive gives false and the archive stays null,
            // which Unpack treats as rejection.
            var readerOptions = new ReaderOptions { LookForHeader = true, DisableCheckIncomplete = true };
            // Also outputs the reader over the same file; Dispose releases both.
            ArchiveStream = Get7ZStream(archivePath, out _binaryReader);
            _sevenZipArchive = Is7zArchive(ArchiveStream) ? SevenZipArchive.Open(ArchiveStream, readerOptions) : null;
        }

        private SevenZipArchive _sevenZipArchive;

        private BinaryReader _binaryReader;

        /// <summary>
        /// The end of the last section's raw data is taken as the end of the image, followed by a
        /// 4-byte length. For example, a section at 0x400 with size 0x1000 ends at 0x1400, and a
        /// stored length of 0x200 gives 0x1400 + 0x200 + 4 = 0x1604.
        /// </summary>
        private static long Get7zOffsetFromPE(Stream peStream, BinaryReader binReader)
        {
            long result = ERROR_GETTING_7ZOFFSET;

            if (!PeFile.IsPeFile(peStream))
            {
                return ERROR_GETTING_7ZOFFSET;
            }


            try
            {
                var peFile = new PeFile(peStream);

                var sectionCountMinus1 = peFile.ImageSectionHeaders.Length - 1;
                var sizeOfPeHeaders = peFile.ImageSectionHeaders[sectionCountMinus1].PointerToRawData + peFile.ImageSectionHeaders[sectionCountMinus1].SizeOfRawData;
                peStream.Seek(sizeOfPeHeaders, SeekOrigin.Begin);

                // The reader wraps the same stream, so it reads from the position set by the Seek
                // above.
                var b4 = binReader.ReadBytes(4); //Read 4
                var gch = GCHandle.Alloc(b4, GCHandleType.Pinned);
                // Reinterprets the 4 bytes as an int in the machine's byte order.
                int file7zLen = (int)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(int));

                gch.Free();

                result = sizeOfPeHeaders + file7zLen + 4; //Get the 7z SFX ends here

                peStream.Seek(result, SeekOrigin.Begin);

                // Verify 7z header
                b4 = binReader.ReadBytes(4);
                // The computed offset is accepted only when the 7z signature is found there.
                if (b4[0] != '7' ||
                        b4[1] != 'z' ||
                        b4[2] != (char)0xBC ||
                        b4[3] != (char)0xAF)
                {
                    return ERROR_GETTING_7ZOFFSET;
                }
            }
            catch
            {
                // Any exception while parsing the PE or reading is returned as the sentinel, not
                // thrown.
                return ERROR_GETTING_7ZOFFSET;
            }
            return result;
        }

        public static bool Is7zArchive(Stream stream)
        {
            if (stream == null)
            {
                return false;
            }
            // The position is saved and restored so the probe leaves the stream where the caller
            // had it.
            var position = stream.Position;
            var isSevenZip = SevenZipArchive.IsSevenZipFile(stream);
            stream.Position = position;
            return isSevenZip;
        }

        /// <summary>
        /// Returns the file itself for a plain 7z file and a wrapped stream for a PE with an
        /// embedded archive. In any other case it closes the file and returns null.
        /// </summary>
        public Stream Get7ZStream(string filepath, out BinaryReader binReader)
        {
            binReader = null;
            var fileInfo = new FileInfo(filepath);

            var unpacked7z = File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read);
            if (Is7zArchive(unpacked7z))
            {
                binReader = new BinaryReader(unpacked7z);
                return unpacked7z;
            }

            if (!PeFile.IsPeFile(unpacked7z))
            {
                Logger.Log(LogLevel.Debug, "Unable to find 7zip header. File " + fileInfo.FullName + " is not a PE file");
                unpacked7z.Close();
                unpacked7z.Dispose();
                return null;
            }
            binReader = new BinaryReader(unpacked7z);
            var offset = Get7zOffsetFromPE(unpacked7z, binReader);
            if (offset == ERROR_GETTING_7ZOFFSET)
            {
                Logger.Log(LogLevel.Debug, "Unable to find 7zip header.  Error getting 7z offset in " + fileInfo.FullName);
                unpacked7z.Close();
                unpacked7z.Dispose();
                return null;
            }

            // The offset found above is applied before the stream is used as the archive.
            return new WixToolset.Dtf.Compression.DuplicateStream(StreamOffsetDecorator.Decorate(unpacked7z, offset));
        }

        public static new ICompressionUnpackStream Unpack(string archivePath)
        {
            // If construction finds no archive, the object is disposed to release the file, and
            // null lets the caller try other formats.
            var stream = new CompressionStream7z(archivePath);
            if (stream._sevenZipArchive == null)
            {
                stream.Dispose();
                return null;
            }
            return stream;
        }

        public static new ICompressionPackStream Pack(string archivePath)
        {
            // Creating 7z archives is not supported; this member and both PackFiles overrides
            // throw.
            throw new NotSupportedException("This library does not support creating 7z files.");
        }

        public override void PackFiles(string srcDirectory, string pattern = null, bool recursive = true)
        {
            throw new NotSupportedException("This library does not support creating 7z files.");
        }

        public override void PackFiles(string srcDirectory, Predicate<string> filter)
        {
            throw new NotSupportedException("This library does not support creating 7z files.");
        }

        /// <summary>
        /// Entries are read in order and directories are skipped; files keep their full relative
        /// paths and overwrite existing ones. A null filter extracts every file, and the filter
        /// sees the raw entry key without SanitizePath.
        /// </summary>
        public override void ExtractFiles(string destDirectory, Predicate<string> filter)
        {
            if (_sevenZipArchive == null)
            {
                return;
            }
            if (!Directory.Exists(destDirectory))
            {
                Directory.CreateDirectory(destDirectory);
            }
            var reader = _sevenZipArchive.ExtractAllEntries();

            while (reader.MoveToNextEntry())
            {
                if (!reader.Entry.IsDirectory)
                {
                    if (filter == null || filter.Invoke(reader.Entry.Key))
                    {
                        reader.WriteEntryToDirectory(destDirectory,
                            new ExtractionOptions() { ExtractFullPath = true, Overwrite = true });
                    }
                }
            }
        }

        public override bool Contains(Predicate<string> filter)
        {
            // A null filter or no archive gives false; otherwise any matching entry key counts,
            // directories included.
            return (filter != null && _sevenZipArchive != null) && _sevenZipArchive.Entries.Any(entry => filter(entry.Key));
        }

        private bool _disposedValue;

        /// <summary>
        /// Releases the archive, reader and stream whatever DisposeStream says, then lets the base
        /// dispose its null engine.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _sevenZipArchive?.Dispose();
                    _binaryReader?.Dispose();
                    ArchiveStream?.Dispose();
                }
                _disposedValue = true;
                base.Dispose(disposing);
            }
        }
    }
}
