/*
 * An opened archive, disposed after use, whose files can be extracted to a directory or tested for
 * presence. Both operations accept either a predicate on a file name or explicit names, and the
 * name list for ExtractFiles may be omitted.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Manageability.Compression.Interfaces
{
    //============================================================================
    /// <summary>
    /// An opened archive whose files can be listed and extracted
    /// </summary>
    //============================================================================
    public interface ICompressionUnpackStream : IDisposable
    {
        void ExtractFiles(string destDirectory, Predicate<string> filter);

        void ExtractFiles(string destDirectory, IEnumerable<string> files = null);

        bool Contains(Predicate<string> filter);

        bool Contains(string file);

        bool Contains(IEnumerable<string> files);
    }
}
