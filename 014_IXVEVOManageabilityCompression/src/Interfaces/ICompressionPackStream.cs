using System;

namespace IXVEVO.Manageability.Compression.Interfaces
{
    //============================================================================
    /// <summary>
    /// An archive being written from the files of a directory
    /// </summary>
    //============================================================================
    public interface ICompressionPackStream : IDisposable
    {
        void PackFiles(string srcDirectory, string pattern = null, bool recursive = true);

        void PackFiles(string srcDirectory, Predicate<string> filter);
    }
}
