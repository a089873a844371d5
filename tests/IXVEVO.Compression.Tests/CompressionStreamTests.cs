/*
 * Exercises the compression library's pack and unpack streams end to end, using real files in a
 * temp folder that each test instance owns. The constructor builds a two-file source tree. Pack
 * writes an archive from it through a given pack factory. AssertUnpacksBothFiles then opens the
 * archive through CompressionStream.Unpack, checks the concrete stream type, runs filtered and
 * full extraction, and deletes the archive to show the handle was released. Cases cover zip, cab,
 * a stored 7z image, archives appended to a synthesized PE image, and a file that is not an
 * archive. Tests in this assembly run one at a time; LocalCatalogServer in the same assembly
 * changes the process-wide TEMP variable and a machine-wide registry key.
 */
using System;
using System.IO;
using System.Linq;
using IXVEVO.Manageability.Compression;
using IXVEVO.Manageability.Compression.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.Compression.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own folder and its own
    /// Dispose.
    /// </summary>
    public class CompressionStreamTests : IDisposable
    {
        // a.txt ("alpha\n") and sub/b.txt ("beta\n"), LZMA-compressed by 7-Zip (SharpCompress reads 7z but cannot write it)
        private const string SevenZipArchive =
            "N3q8ryccAASOWZ4dcQAAAAAAAAAgAAAAAAAAANKn9JUBAAphbHBoYQpiZXRhCgAAAIEzB64Pzt0HYQkqrtOqhSYoGKffAS9QBOYSv4zDMKgywJwD1GW94ApE5YGSXL7csftbCrkouzYAjxJEwzXIs0vCBOyaFm2dz9GqjjIUrqm1TZ+DcLTqGWhVMEOb0AAAABcGDwEJYgAHCwEAASMDAQEFXQAQAAAMdgoB6HSIpwAA";

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a distinct
        /// folder name.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ixvevo-compression-" + Guid.NewGuid().ToString("N"));

        public CompressionStreamTests()
        {
            // A single call creates both src and src/sub.
            Directory.CreateDirectory(Path.Combine(_dir, "src", "sub"));
            // These contents are the exact strings that AssertUnpacksBothFiles reads back, and
            // sub/b.txt checks that the subfolder survives the round trip.
            File.WriteAllText(Path.Combine(_dir, "src", "a.txt"), "alpha\n");
            File.WriteAllText(Path.Combine(_dir, "src", "sub", "b.txt"), "beta\n");
        }

        public void Dispose()
        {
            // Recursive delete; on Windows it throws if any archive under the folder is still held
            // open.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The using blocks close the pack stream before the file stream, so the archive is
        /// complete before its file is closed; source falls back to the src folder when null.
        /// </summary>
        private string Pack(Func<Stream, ICompressionPackStream> pack, string name, string source = null)
        {
            string archive = Path.Combine(_dir, name);
            using (var file = new FileStream(archive, FileMode.Create))
            using (var packStream = pack(file))
            {
                packStream.PackFiles(source ?? Path.Combine(_dir, "src"));
            }
            return archive;
        }

        private void AssertUnpacksBothFiles(string archive, Type expectedStream)
        {
            // The output folder is named after the archive, for example out-cab.exe and
            // out-7z.exe, so two archives in one test extract to separate places.
            string dest = Path.Combine(_dir, "out-" + Path.GetFileName(archive));
            // The tests expect the stream type to be chosen from the file's content: cab.exe and
            // 7z.exe still unpack as cab and 7z.
            using (var unpack = CompressionStream.Unpack(archive))
            {
                // IsType needs the exact class; a derived type would fail.
                Assert.IsType(expectedStream, unpack);
                Assert.True(unpack.Contains("a.txt"));
                Assert.False(unpack.Contains("c.txt"));
                // Only entries whose path ends in b.txt pass the predicate, and the next assert
                // shows that a.txt was skipped.
                unpack.ExtractFiles(dest, p => p.EndsWith("b.txt"));
                Assert.False(File.Exists(Path.Combine(dest, "a.txt")));
                // The second, unfiltered pass writes b.txt again over the copy from the filtered
                // pass.
                unpack.ExtractFiles(dest);
            }
            // The files are read after the unpack stream is disposed.
            Assert.Equal("alpha\n", File.ReadAllText(Path.Combine(dest, "a.txt")));
            Assert.Equal("beta\n", File.ReadAllText(Path.Combine(dest, "sub", "b.txt")));
            File.Delete(archive); // released on Dispose
        }

        [Fact]
        public void Zip_PacksAndUnpacksThroughOwnStreams()
        {
            AssertUnpacksBothFiles(Pack(CompressionStreamZip.Pack, "t.zip"), typeof(CompressionStreamZip));
        }

        [Fact]
        public void Cab_PacksAndUnpacksThroughOwnStreams()
        {
            AssertUnpacksBothFiles(Pack(CompressionStreamCab.Pack, "t.cab"), typeof(CompressionStreamCab));
        }

        [Fact]
        public void SourceWithTrailingSeparator_KeepsEntryNames()
        {
            // With a trailing separator, for example ".../src/", the same checks must pass, so
            // entry names still come out as a.txt and sub/b.txt.
            string source = Path.Combine(_dir, "src") + Path.DirectorySeparatorChar;
            AssertUnpacksBothFiles(Pack(CompressionStreamZip.Pack, "t.zip", source), typeof(CompressionStreamZip));
        }

        [Fact]
        public void SevenZip_OpensExtractsAndReleasesTheFile()
        {
            string archive = Path.Combine(_dir, "t.7z");
            // The decoded bytes are written to disk so Unpack receives a path, as in the other
            // tests.
            File.WriteAllBytes(archive, Convert.FromBase64String(SevenZipArchive));
            AssertUnpacksBothFiles(archive, typeof(CompressionStream7z));
        }

        [Fact]
        public void ArchivesAppendedToAnExecutable_AreFound()
        {
            // cabinet appended to a PE image: found by scanning for its header
            string cab = Pack(CompressionStreamCab.Pack, "inner.cab");
            string cabExe = Path.Combine(_dir, "cab.exe");
            // MinimalPe is 0x300 bytes, so the cabinet header starts at offset 0x300 and only a
            // scan finds it.
            File.WriteAllBytes(cabExe, MinimalPe().Concat(File.ReadAllBytes(cab)).ToArray());
            // The inner cab is removed so the exe is the only file holding the archive.
            File.Delete(cab);
            AssertUnpacksBothFiles(cabExe, typeof(CompressionStreamCab));

            // 7z after the last section and a 4-byte length of the (here empty) block before it
            string sevenZipExe = Path.Combine(_dir, "7z.exe");
            // The PE's one section ends at 0x200 + 0x100 = 0x300, the end of the image bytes, so
            // the four zero bytes follow it and the 7z data starts at 0x304.
            File.WriteAllBytes(sevenZipExe, MinimalPe().Concat(new byte[4]).Concat(Convert.FromBase64String(SevenZipArchive)).ToArray());
            AssertUnpacksBothFiles(sevenZipExe, typeof(CompressionStream7z));
        }

        [Fact]
        public void BadArchive_GivesNullAndLeavesTheFileFree()
        {
            string bad = Path.Combine(_dir, "bad.zip");
            // 23 characters repeated 10 times gives 230 bytes of plain text behind a .zip name.
            File.WriteAllText(bad, string.Concat(Enumerable.Repeat("not an archive at all. ", 10)));
            // The general entry point and both format-specific ones must each return null rather
            // than throw.
            Assert.Null(CompressionStream.Unpack(bad));
            Assert.Null(CompressionStreamZip.Unpack(bad));
            Assert.Null(CompressionStreamCab.Unpack(bad));
            // Opening with FileShare.None throws if any handle from the failed Unpack calls is
            // still open; the empty body is enough.
            using (new FileStream(bad, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        /// <summary>A PE32 image of 0x300 bytes: headers, one section at 0x200 of 0x100 bytes, SizeOfImage 0x400.</summary>
        private static byte[] MinimalPe()
        {
            // The array starts zero-filled, so every header field not set below stays 0.
            var pe = new byte[0x300];
            pe[0] = (byte)'M';
            pe[1] = (byte)'Z';
            // e_lfanew at 0x3C points to the PE signature at 0x40, and the file header follows at
            // 0x44.
            BitConverter.GetBytes(0x40).CopyTo(pe, 0x3C);
            new byte[] { (byte)'P', (byte)'E', 0, 0 }.CopyTo(pe, 0x40);
            // 0x14C is the i386 machine value.
            BitConverter.GetBytes((ushort)0x14C).CopyTo(pe, 0x44);  // Machine
            BitConverter.GetBytes((ushort)1).CopyTo(pe, 0x46);      // NumberOfSections
            BitConverter.GetBytes((ushort)224).CopyTo(pe, 0x54);    // SizeOfOptionalHeader
            const int optional = 0x58;
            // Magic 0x10B marks a PE32 optional header, whose fields at +32 and +56 are set next.
            BitConverter.GetBytes((ushort)0x10B).CopyTo(pe, optional);
            BitConverter.GetBytes(0x200u).CopyTo(pe, optional + 32); // SectionAlignment
            BitConverter.GetBytes(0x400u).CopyTo(pe, optional + 56); // SizeOfImage
            // The section table follows the 224-byte optional header: 0x58 + 224 = 0x138.
            const int section = optional + 224;
            new byte[] { (byte)'.', (byte)'t', (byte)'e', (byte)'x', (byte)'t' }.CopyTo(pe, section);
            BitConverter.GetBytes(0x100u).CopyTo(pe, section + 16);  // SizeOfRawData
            // The raw data spans 0x200 to 0x300, ending exactly at the end of the array, so
            // appended bytes start right after the last section.
            BitConverter.GetBytes(0x200u).CopyTo(pe, section + 20);  // PointerToRawData
            return pe;
        }
    }
}
