namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    using System;
    using System.IO;
    using System.IO.Compression;

    public static class ManifestHelper
    {
        // Windows Compression Marker
        private static readonly byte[] s_CompressionMarker = new byte[] { 0x00, 0x00, 0x01, 0x00 };

        public static byte[] CompressManifest(byte[] manifest, bool compress = true)
        {
            // Uncompressed = bytes
            // Compressed = [4 bytes (Windows Compression Marker)] + bytes
            byte[] compManifest = manifest;

            if (compress)
            {
                byte[] compressedBytes = CompressionHelper.Compress(compManifest);
                compManifest = new byte[compressedBytes.Length + s_CompressionMarker.Length];
                
                // Attach Windows Compression Marker Bytes at the beginning of the compressed manifest
                Buffer.BlockCopy(s_CompressionMarker, 0, compManifest, 0, s_CompressionMarker.Length);

                // Fill in the remaining bytes
                Buffer.BlockCopy(compressedBytes, 0, compManifest, s_CompressionMarker.Length, compressedBytes.Length);
            }

            return compManifest;
        }
    }

    public static class CompressionHelper
    {
        public static byte[] Compress(byte[] input)
        {
            // Input = Uncompressed Zip File (compatible with Windows Compression)
            // Output = DEFLATE Compressed Zip Files

            if (input == null)
            {
                throw new ArgumentNullException("data cannot be null");
            }

            MemoryStream outputStream = new MemoryStream();
            using (DeflateStream zipStream = new DeflateStream(outputStream, CompressionLevel.Optimal))
            {
                zipStream.Write(input, 0, input.Length);
            }
            
            return outputStream.ToArray();
        }

        public static byte[] Decompress(byte[] input)
        {
            // Input = DEFLATE Compressed Zip Files
            // Output = Zip Files (compatible with Windows Compression)

            if (input == null)
            {
                throw new ArgumentNullException("data cannot be null");
            }

            MemoryStream inputStream = new MemoryStream(input);
            MemoryStream outputStream = new MemoryStream();

            using (DeflateStream zipStream = new DeflateStream(inputStream, CompressionMode.Decompress))
            {
                zipStream.CopyTo(outputStream);
            }

            return outputStream.ToArray();
        }

    }//CompressionHelper ends
}
