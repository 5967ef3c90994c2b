namespace Velrevio.Model.Utils
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Text;

    /// <summary>
    /// Provide methods using the deflate compression to handle compression de- and
    /// decompression of strings.
    /// </summary>
    public static class StringCompression
    {
        /// <summary>
        /// Compresses a string given in uncompressed form using deflate compression
        /// and returns the compressed bytes as a Base64 string.
        /// </summary>
        /// <param name="uncompressedString">String</param>
        /// <returns>Base64-encoded compressed string.</returns>
        public static string Compress(string uncompressedString)
        {
            byte[] compressedBytes;

            // UTF-8 is used here and in Decompress; both sides must agree or the text is garbled.
            using (var uncompressedStream = new MemoryStream(Encoding.UTF8.GetBytes(uncompressedString)))
            {
                using (var compressedStream = new MemoryStream())
                {
                    // setting the leaveOpen parameter to 'true' to make sure the compressedStream is not closed 
                    // after the DeflateStream is closed
                    using (var compressorStream = new DeflateStream(compressedStream, CompressionLevel.Fastest, true))
                    {
                        uncompressedStream.CopyTo(compressorStream);
                    }

                    // ToArray is read only after the DeflateStream is disposed, because disposal
                    // flushes the final deflate block; read earlier, the data would be truncated.
                    compressedBytes = compressedStream.ToArray();
                }
            }

            // Raw deflate without a zlib or gzip header, so only a DeflateStream can read it back.
            return Convert.ToBase64String(compressedBytes);
        }

        /// <summary>
        /// Decompresses a string using deflate compression and returns the 
        /// decompressed string.
        /// </summary>
        /// <param name="compressedString"></param>
        /// <returns></returns>
        public static string Decompress(string compressedString)
        {
            byte[] decompressedBytes;

            // FromBase64String throws FormatException on invalid input, and corrupt deflate data
            // throws during CopyTo.
            var compressedStream = new MemoryStream(Convert.FromBase64String(compressedString));

            // Disposing the DeflateStream also disposes compressedStream, since leaveOpen is not
            // set.
            using (var decompressorStream = new DeflateStream(compressedStream, CompressionMode.Decompress))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    decompressorStream.CopyTo(decompressedStream);

                    decompressedBytes = decompressedStream.ToArray();
                }
            }

            return Encoding.UTF8.GetString(decompressedBytes);
        }
    }
}
