/*
 * Reads a stream into a byte array and gzip-compresses byte arrays, both through an in-memory
 * buffer.
 */
using System.IO;
using System.IO.Compression;

namespace Pelsaza.Organizer.Common.Utilities
{
    public static class StreamExtensions
    {
        public static byte[] ToByteArray(this Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                // Copies from the stream's current position to its end, so a stream that has
                // already been read to the end gives an empty array.
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Gzip.
        /// </summary>
        public static byte[] Compress(this byte[] data)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var gzip = new GZipStream(memoryStream, CompressionLevel.Optimal))
                {
                    gzip.Write(data, 0, data.Length);
                }

                // The inner using has already disposed the gzip stream, which writes its last
                // block and footer. ToArray still works on the memory stream that it closed.
                return memoryStream.ToArray();
            }
        }
    }
}
