/*
 * Maps the headers at the start of a 32-bit PE image to managed structs so that a byte buffer can
 * be marshalled straight onto them. Sequential layout with Pack = 1 places every field at its
 * on-disk offset, with no padding. The DOS header's e_lfanew gives the file offset at which
 * ImageNtHeaders32 is read, and that struct nests the COFF file header and the optional header so
 * that one marshal call fills all three.
 */
using System.Runtime.InteropServices;

namespace IXVEVO.Manageability.Compression.Interop.Structures
{
    //===============================================================================
    /// <summary>
    /// IMAGE_DOS_HEADER: the MS-DOS header at the start of a PE file
    /// </summary>
    //===============================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct ImageDosHeader
    {
        /// <summary>
        /// With CharSet.Ansi, each of the two chars is marshalled from a single byte, so the array
        /// covers exactly the two-byte magic field of the DOS header.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] e_magic;
        public ushort e_cblp;
        public ushort e_cp;
        public ushort e_crlc;
        public ushort e_cparhdr;
        public ushort e_minalloc;
        public ushort e_maxalloc;
        public ushort e_ss;
        public ushort e_sp;
        public ushort e_csum;
        public ushort e_ip;
        public ushort e_cs;
        public ushort e_lfarlc;
        public ushort e_ovno;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public ushort[] e_res;
        public ushort e_oemid;
        public ushort e_oeminfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ushort[] e_res2;
        /// <summary>
        /// File offset of the PE signature, where ImageNtHeaders32 is to be read; it is signed, so
        /// a negative value cannot be a usable offset.
        /// </summary>
        public int e_lfanew;
    }

    //===============================================================================
    /// <summary>
    /// IMAGE_FILE_HEADER: the COFF header after the PE signature
    /// </summary>
    //===============================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageFileHeader
    {
        public ushort Machine;
        /// <summary>
        /// Count of section headers that follow the optional header; they are not mapped here.
        /// </summary>
        public ushort NumberOfSections;
        public uint TimeDateStamp;
        public uint PointerToSymbolTable;
        public uint NumberOfSymbols;
        /// <summary>
        /// Declared size of the optional header on disk; it includes the data directories that
        /// ImageOptionalHeader32 leaves out, so it is larger than that struct.
        /// </summary>
        public ushort SizeOfOptionalHeader;
        public ushort Characteristics;
    }

    //===============================================================================
    /// <summary>
    /// IMAGE_OPTIONAL_HEADER32, standard and Windows-specific fields (data directories not read)
    /// </summary>
    //===============================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageOptionalHeader32
    {
        /// <summary>
        /// The PE32 layout applies only when this magic says so; the PE32+ layout has no BaseOfData
        /// and uses 64-bit ImageBase and stack and heap sizes.
        /// </summary>
        public ushort Magic;
        public byte MajorLinkerVersion;
        public byte MinorLinkerVersion;
        public uint SizeOfCode;
        public uint SizeOfInitializedData;
        public uint SizeOfUninitializedData;
        public uint AddressOfEntryPoint;
        public uint BaseOfCode;
        public uint BaseOfData;
        public uint ImageBase;
        public uint SectionAlignment;
        public uint FileAlignment;
        public ushort MajorOperatingSystemVersion;
        public ushort MinorOperatingSystemVersion;
        public ushort MajorImageVersion;
        public ushort MinorImageVersion;
        public ushort MajorSubsystemVersion;
        public ushort MinorSubsystemVersion;
        public uint Win32VersionValue;
        public uint SizeOfImage;
        public uint SizeOfHeaders;
        public uint CheckSum;
        public ushort Subsystem;
        public ushort DllCharacteristics;
        public uint SizeOfStackReserve;
        public uint SizeOfStackCommit;
        public uint SizeOfHeapReserve;
        public uint SizeOfHeapCommit;
        public uint LoaderFlags;
        /// <summary>
        /// Number of data directory entries that follow on disk; the struct ends here, so they are
        /// not read.
        /// </summary>
        public uint NumberOfRvaAndSizes;
    }

    //===============================================================================
    /// <summary>
    /// IMAGE_NT_HEADERS32: PE signature, file header and optional header
    /// </summary>
    //===============================================================================
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ImageNtHeaders32
    {
        /// <summary>
        /// Four-byte PE signature that comes before the file header at e_lfanew.
        /// </summary>
        public uint Signature;
        public ImageFileHeader FileHeader;
        public ImageOptionalHeader32 OptionalHeader;
    }
}
