// Stand-in for WixToolset.Dtf.Compression.Cab (not served by the package registry; the real engine calls the
// Windows cabinet.dll). A plain managed cabinet engine: it writes single-folder cabinets with stored (uncompressed)
// data blocks and reads such cabinets back. Compressed folders (MSZIP, Quantum, LZX), reserved areas and cabinet
// sets are refused with NotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WixToolset.Dtf.Compression.Cab
{
    public class CabEngine : CompressionEngine
    {
        private const uint Signature = 0x4643534D; // "MSCF"
        private const int MaxBlock = 0x8000;

        private class CabFile
        {
            public string Name;
            public uint Size;
            public uint FolderOffset;
            public ushort Folder;
            public DateTime Time;
        }

        public override bool IsArchive(Stream stream)
        {
            if (stream == null || stream.Length < 36)
            {
                return false;
            }
            stream.Seek(0, SeekOrigin.Begin);
            var reader = new BinaryReader(stream);
            return reader.ReadUInt32() == Signature;
        }

        /// <summary>
        /// Only names come back, while the library's GetFileInfo returns ArchiveFileInfo objects
        /// that carry size, date and attributes.
        /// </summary>
        public override IList<string> GetFileInfo(IUnpackStreamContext streamContext, Predicate<string> fileFilter)
        {
            return Read(streamContext, fileFilter, false);
        }

        public override void Unpack(IUnpackStreamContext streamContext, Predicate<string> fileFilter)
        {
            Read(streamContext, fileFilter, true);
        }

        private IList<string> Read(IUnpackStreamContext streamContext, Predicate<string> fileFilter, bool extract)
        {
            var archiveStream = streamContext.OpenArchiveReadStream(0, string.Empty, this);
            try
            {
                archiveStream.Seek(0, SeekOrigin.Begin);
                var reader = new BinaryReader(archiveStream, Encoding.UTF8);
                if (reader.ReadUInt32() != Signature)
                {
                    throw new InvalidDataException("Not a cabinet file.");
                }
                reader.ReadUInt32();
                reader.ReadUInt32(); // cbCabinet
                reader.ReadUInt32();
                uint filesOffset = reader.ReadUInt32();
                reader.ReadUInt32();
                reader.ReadBytes(2); // version
                int folderCount = reader.ReadUInt16();
                int fileCount = reader.ReadUInt16();
                if (reader.ReadUInt16() != 0) // flags: reserved areas and cabinet sets are not written by this stand-in
                {
                    throw new NotSupportedException("Cabinets with reserved areas or in a set are not supported by this stand-in.");
                }
                reader.ReadUInt16(); // setID
                reader.ReadUInt16(); // iCabinet

                var folders = new List<(uint dataOffset, int blocks, int compression)>();
                for (int i = 0; i < folderCount; i++)
                {
                    folders.Add((reader.ReadUInt32(), reader.ReadUInt16(), reader.ReadUInt16()));
                }

                archiveStream.Seek(filesOffset, SeekOrigin.Begin);
                var files = new List<CabFile>();
                for (int i = 0; i < fileCount; i++)
                {
                    var file = new CabFile { Size = reader.ReadUInt32(), FolderOffset = reader.ReadUInt32(), Folder = reader.ReadUInt16() };
                    ushort date = reader.ReadUInt16(), time = reader.ReadUInt16();
                    // The stored attributes are discarded, so unpacked files are closed with
                    // FileAttributes.Normal, whereas the library hands the archived attributes on
                    // to the context.
                    reader.ReadUInt16(); // attributes
                    file.Name = ReadString(reader);
                    file.Time = FromDosTime(date, time);
                    files.Add(file);
                }

                var selected = files.Where(f => fileFilter == null || fileFilter(f.Name)).ToList();
                if (extract)
                {
                    foreach (var group in selected.GroupBy(f => f.Folder))
                    {
                        var folder = folders[group.Key];
                        if ((folder.compression & 0x000F) != 0)
                        {
                            throw new NotSupportedException("Compressed cabinet folders are not supported by this stand-in.");
                        }
                        byte[] data = ReadFolder(reader, folder.dataOffset, folder.blocks);
                        foreach (var file in group)
                        {
                            using (var content = new MemoryStream(data, (int)file.FolderOffset, (int)file.Size, false))
                            {
                                WriteEntry(streamContext, file.Name, content, file.Size, file.Time);
                            }
                        }
                    }
                }
                return selected.Select(f => f.Name).ToList();
            }
            finally
            {
                streamContext.CloseArchiveReadStream(0, string.Empty, archiveStream);
            }
        }

        private static byte[] ReadFolder(BinaryReader reader, uint dataOffset, int blocks)
        {
            reader.BaseStream.Seek(dataOffset, SeekOrigin.Begin);
            var data = new MemoryStream();
            for (int i = 0; i < blocks; i++)
            {
                // The checksum is skipped here, while the Windows cabinet code checks a nonzero
                // block checksum against the data.
                reader.ReadUInt32(); // checksum
                int compressed = reader.ReadUInt16();
                reader.ReadUInt16(); // uncompressed size: same as compressed for stored blocks
                var block = reader.ReadBytes(compressed);
                data.Write(block, 0, block.Length);
            }
            return data.ToArray();
        }

        public override void Pack(IPackStreamContext streamContext, IEnumerable<string> files)
        {
            var names = new List<string>();
            var times = new List<DateTime>();
            var attributes = new List<FileAttributes>();
            var data = new MemoryStream();
            var offsets = new List<uint>();
            foreach (string file in files)
            {
                var input = streamContext.OpenFileReadStream(file, out FileAttributes attribute, out DateTime lastWriteTime);
                if (input == null)
                {
                    continue;
                }
                offsets.Add((uint)data.Length);
                input.CopyTo(data);
                streamContext.CloseFileReadStream(file, input);
                names.Add(file.Replace('/', '\\'));
                times.Add(lastWriteTime);
                attributes.Add(attribute);
            }

            byte[] content = data.ToArray();
            int blockCount = (content.Length + MaxBlock - 1) / MaxBlock;
            var fileEntries = new MemoryStream();
            var fileWriter = new BinaryWriter(fileEntries);
            for (int i = 0; i < names.Count; i++)
            {
                uint end = i + 1 < offsets.Count ? offsets[i + 1] : (uint)content.Length;
                fileWriter.Write(end - offsets[i]);
                fileWriter.Write(offsets[i]);
                fileWriter.Write((ushort)0);
                ToDosTime(times[i], out ushort date, out ushort time);
                fileWriter.Write(date);
                fileWriter.Write(time);
                ushort attribute = (ushort)(attributes[i] & (FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System | FileAttributes.Archive));
                fileWriter.Write(names[i].Any(c => c > 0x7F) ? (ushort)(attribute | 0x80) : attribute); // 0x80: name is UTF-8
                fileWriter.Write(Encoding.UTF8.GetBytes(names[i]));
                fileWriter.Write((byte)0);
            }
            fileWriter.Flush();

            const int headerSize = 36, folderSize = 8;
            uint filesOffset = headerSize + folderSize;
            uint dataOffset = filesOffset + (uint)fileEntries.Length;
            uint total = dataOffset + (uint)(blockCount * 8 + content.Length);

            string archiveName = streamContext.GetArchiveName(0);
            // Every file goes into this one cabinet, because there is no MaxArchiveSize, which the
            // library uses to split a large pack over several cabinets.
            var archiveStream = streamContext.OpenArchiveWriteStream(0, archiveName, true, this);
            var writer = new BinaryWriter(archiveStream);
            writer.Write(Signature);
            writer.Write(0u);
            writer.Write(total);
            writer.Write(0u);
            writer.Write(filesOffset);
            writer.Write(0u);
            writer.Write((byte)3);
            writer.Write((byte)1);
            writer.Write((ushort)1);
            writer.Write((ushort)names.Count);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            // the one folder, stored
            writer.Write(dataOffset);
            writer.Write((ushort)blockCount);
            writer.Write((ushort)0);
            writer.Write(fileEntries.ToArray());
            for (int i = 0; i < blockCount; i++)
            {
                int size = Math.Min(MaxBlock, content.Length - i * MaxBlock);
                writer.Write(0u); // no checksum
                writer.Write((ushort)size);
                writer.Write((ushort)size);
                writer.Write(content, i * MaxBlock, size);
            }
            writer.Flush();
            streamContext.CloseArchiveWriteStream(0, archiveName, archiveStream);
        }

        private static string ReadString(BinaryReader reader)
        {
            var bytes = new List<byte>();
            byte b;
            while ((b = reader.ReadByte()) != 0)
            {
                bytes.Add(b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static DateTime FromDosTime(ushort date, ushort time)
        {
            try
            {
                return new DateTime(1980 + (date >> 9), (date >> 5) & 0xF, date & 0x1F, time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        private static void ToDosTime(DateTime value, out ushort date, out ushort time)
        {
            if (value.Year < 1980)
            {
                value = new DateTime(1980, 1, 1);
            }
            date = (ushort)(((value.Year - 1980) << 9) | (value.Month << 5) | value.Day);
            time = (ushort)((value.Hour << 11) | (value.Minute << 5) | (value.Second / 2));
        }
    }
}
