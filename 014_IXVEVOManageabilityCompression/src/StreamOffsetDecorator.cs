using System.IO;
using WixToolset.Dtf.Compression;

namespace IXVEVO.Manageability.Compression
{
    //===============================================================================
    /// <summary>
    /// Gives a view of a stream that begins at the given offset (an archive appended to another file)
    /// </summary>
    //===============================================================================
    internal static class StreamOffsetDecorator
    {
        public static Stream Decorate(Stream stream, long offset)
        {
            return new OffsetStream(stream, offset);
        }
    }
}
