// Stand-in for the PeNet package (not served by the package registry): the PE check and the section table,
// read from the file's own DOS, NT and section headers. Only the members IXVEVO.Manageability.Compression calls.
using System;
using System.IO;

namespace PeNet
{
    public class ImageSectionHeader
    {
        public uint SizeOfRawData { get; set; }
        public uint PointerToRawData { get; set; }
    }

    public class PeFile
    {
        private const ushort DosMagic = 0x5A4D;      // "MZ"
        private const uint NtSignature = 0x00004550; // "PE\0\0"
        private const int SectionHeaderSize = 40;

        public ImageSectionHeader[] ImageSectionHeaders { get; }

        public PeFile(Stream peStream)
        {
            if (!TryReadNtHeaderOffset(peStream, out long ntOffset))
            {
                throw new InvalidDataException("Not a PE file.");
            }
            var reader = new BinaryReader(peStream);
            peStream.Seek(ntOffset + 4 + 2, SeekOrigin.Begin); // skip signature and Machine
            int sectionCount = reader.ReadUInt16();
            peStream.Seek(12, SeekOrigin.Current);             // TimeDateStamp, PointerToSymbolTable, NumberOfSymbols
            int optionalHeaderSize = reader.ReadUInt16();
            long sectionTable = ntOffset + 4 + 20 + optionalHeaderSize;

            ImageSectionHeaders = new ImageSectionHeader[sectionCount];
            for (int i = 0; i < sectionCount; i++)
            {
                peStream.Seek(sectionTable + i * SectionHeaderSize + 16, SeekOrigin.Begin); // skip Name, VirtualSize, VirtualAddress
                ImageSectionHeaders[i] = new ImageSectionHeader
                {
                    SizeOfRawData = reader.ReadUInt32(),
                    PointerToRawData = reader.ReadUInt32()
                };
            }
        }

        /// <summary>True when the stream starts with a DOS header whose e_lfanew points at a "PE\0\0" signature.
        /// The stream's position is left as it was.</summary>
        public static bool IsPeFile(Stream stream)
        {
            if (stream == null || !stream.CanSeek)
            {
                return false;
            }
            long position = stream.Position;
            try
            {
                return TryReadNtHeaderOffset(stream, out _);
            }
            finally
            {
                stream.Position = position;
            }
        }

        private static bool TryReadNtHeaderOffset(Stream stream, out long ntOffset)
        {
            ntOffset = -1;
            if (stream.Length < 64)
            {
                return false;
            }
            var reader = new BinaryReader(stream);
            stream.Seek(0, SeekOrigin.Begin);
            if (reader.ReadUInt16() != DosMagic)
            {
                return false;
            }
            stream.Seek(0x3C, SeekOrigin.Begin);
            long offset = reader.ReadInt32();
            if (offset <= 0 || offset + 24 > stream.Length)
            {
                return false;
            }
            stream.Seek(offset, SeekOrigin.Begin);
            if (reader.ReadUInt32() != NtSignature)
            {
                return false;
            }
            ntOffset = offset;
            return true;
        }
    }
}
