/*
 * Handles cab archives with the Dtf CabEngine, including cab data appended to a 32-bit PE image.
 * Unpack(Stream) checks the stream directly first. If that fails, Offset reads the DOS and NT
 * headers, scans a window near SizeOfImage for the cab signature, and the probe is retried once on
 * an OffsetStream starting there. Pack wraps a caller's writable stream without checks.
 */
using IXVEVO.Manageability.Compression.Interfaces;
using IXVEVO.Manageability.Compression.Interop.Structures;
using System.Runtime.InteropServices;
using System.IO;
using System;
using WixToolset.Dtf.Compression;
using WixToolset.Dtf.Compression.Cab;

namespace IXVEVO.Manageability.Compression
{
    public class CompressionStreamCab : CompressionStream, ICompressionUnpackStream, ICompressionPackStream
    {
        /// <summary>
        /// Expected value of the NT headers' Signature field.
        /// </summary>
        private const uint ImageNtSignature = 0x00004550;

        private CompressionStreamCab(Stream archiveStream): base(archiveStream)
        {
            Engine = new CabEngine();
        }

        [CLSCompliant(false)]
        private static ICompressionUnpackStream Unpack(Stream archiveStream, bool enableOffset)
        {
            using (var cabEngine = new CabEngine())
            {
                // The probe reads through a wrapper, while the returned object keeps the original
                // stream.
                var stream = cabEngine.IsArchive(new DuplicateStream(archiveStream))
                    ? new CompressionStreamCab(archiveStream) : null;
                if (stream != null || !enableOffset)
                {
                    return stream;
                }
                var offset = Offset(new DuplicateStream(archiveStream));
                // Only a positive offset triggers the retry; -1 from Offset gives null.
                return offset > 0 ? Unpack(new OffsetStream(archiveStream, offset), false) : null;
            }
        }

        [CLSCompliant(false)]
        public static new ICompressionUnpackStream Unpack(Stream archiveStream)
        {
            return Unpack(archiveStream, true);
        }

        public static new ICompressionUnpackStream Unpack(string archivePath)
        {
            // The base path logic runs first (wim by extension, then 7z), then this cab probe with
            // the offset retry.
            return Unpack(archivePath, Unpack);
        }


        [CLSCompliant(false)]
        public static ICompressionPackStream Pack(Stream archiveStream)
        {
            // No format check; the stream becomes the target for PackFiles.
            return new CompressionStreamCab(archiveStream);
        }

        [CLSCompliant(false)]
        private static long Offset(Stream archiveStream)
        {
            // Returns -1 on a short read, a missing MZ mark, a wrong NT signature or an image
            // smaller than two section alignments. It scans byte by byte from SizeOfImage −
            // 2×SectionAlignment up to SizeOfImage + 32×SectionAlignment, stopping at the stream
            // length. For example, SizeOfImage 0x5000 with alignment 0x1000 scans 0x3000 to
            // 0x25000.
            archiveStream.Position = 0;
            var binReader = new BinaryReader(archiveStream);

            var size = Marshal.SizeOf(typeof(ImageDosHeader));
            var dosBytes = binReader.ReadBytes(size);
            if (dosBytes.Length < size)
            {
                return -1;
            }
            var gch = GCHandle.Alloc(dosBytes, GCHandleType.Pinned);
            var imageDosHeader = (ImageDosHeader)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(ImageDosHeader));
            gch.Free();

            // Check PE header
            if (imageDosHeader.e_magic[0] != 'M' || imageDosHeader.e_magic[1] != 'Z')
            {
                return -1;
            }

            // e_lfanew gives the file position of the NT headers.
            archiveStream.Seek(imageDosHeader.e_lfanew, SeekOrigin.Begin);

            size = Marshal.SizeOf(typeof(ImageNtHeaders32));
            var ntBytes = binReader.ReadBytes(size);
            if (ntBytes.Length < size)
            {
                return -1;
            }
            gch = GCHandle.Alloc(ntBytes, GCHandleType.Pinned);
            var imageNtHeaders32 = (ImageNtHeaders32)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(ImageNtHeaders32));
            gch.Free();

            // Verify PE header signature
            if (imageNtHeaders32.Signature != ImageNtSignature)
            {
                return -1;
            }

            // Invalid image file
            if (imageNtHeaders32.OptionalHeader.SizeOfImage < imageNtHeaders32.OptionalHeader.SectionAlignment * 2U)
            {
                return -1;
            }

            var begin = imageNtHeaders32.OptionalHeader.SizeOfImage - imageNtHeaders32.OptionalHeader.SectionAlignment * 2U;
            var end = imageNtHeaders32.OptionalHeader.SizeOfImage + imageNtHeaders32.OptionalHeader.SectionAlignment * 32U;

            // Scans for a valid MSCF header
            uint magic = 0;
            for (; begin < end && begin < archiveStream.Length; ++begin)
            {
                try
                {
                    archiveStream.Seek(begin, SeekOrigin.Begin);
                    // BinaryReader reads four bytes little-endian; the value is compared with the
                    // signature constant.
                    magic = binReader.ReadUInt32();
                    if (magic == 0x4643534DU)
                    {
                        archiveStream.Seek(begin, SeekOrigin.Begin);
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // A read error ends the scan; magic still holds a non-matching value, so -1 is
                    // returned.
                    Console.WriteLine("Offset " + ex.Message);
                    break;
                }
            }

            // On a match begin is the signature's position, because the loop breaks before
            // incrementing.
            return (magic != 0x4643534DU) ? -1 : begin;
        }
    }
}
