/*
 * Compresses and restores whole byte arrays in memory with raw Deflate, adding no header or
 * checksum. Data from Compress returns to its original bytes through Decompress.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace com.hp.dfm.blackjack.provider.hep.Common.Bios
{
    public class CompressionHelper
    {
        public static byte[] Compress(byte[] input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("data cannot be null");
            }

            using (var stream = new MemoryStream())
            {
                // The deflate stream must be disposed before reading the buffer, so its final
                // block is flushed; reading inside this block would return truncated data.
                using (var dStream = new DeflateStream(stream, CompressionLevel.Optimal))
                {
                    dStream.Write(input, 0, input.Length);
                }

                // ToArray still works after the deflate stream has closed the memory stream.
                return stream.ToArray();
            }
        }

        public static byte[] Decompress(byte[] input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("data cannot be null");
            }

            using (var inputStream = new MemoryStream(input))
            using (var decompressedStream = new MemoryStream())
            using (var decompressionStream = new DeflateStream(inputStream, CompressionMode.Decompress))
            {
                // Reads the whole deflate stream to its end into an expandable buffer.
                decompressionStream.CopyTo(decompressedStream);

                return decompressedStream.ToArray();
            }
        }
    }
}
