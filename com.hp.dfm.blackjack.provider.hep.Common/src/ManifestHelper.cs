using System;
using System.IO;
using System.Text;

namespace com.hp.dfm.blackjack.provider.hep.Common.Bios
{
    public class ManifestHelper
    {
        /// <summary>
        ///     Represents a constant byte array which serves as
        ///     as marker (prepended to bytes) to indicate that manifest
        ///     bytes are compressed (using Deflate).
        /// </summary>
        private static readonly byte[] CompressionMarker
            = new byte[4] { 0x00, 0x00, 0x01, 0x00 };

        /// <summary>
        ///     Converts a byte array into a manifest string. Compressed byte 
        ///     arrays are decompressed before converting to string.
        /// </summary>
        /// <param name="input">Manifest byte array which can be compressed or uncompressed.</param>
        /// <returns>Manifest string (actual manifest XML).</returns>
        public static string ManifestFromBytes(byte[] input)
        {
            var bytes = input;

            // A leading marker means the rest is Deflate data; otherwise the bytes are taken as
            // plain UTF-8. Plain text that happens to start with these four bytes would be treated
            // as compressed.
            if (ByteHelper.Match(input, 0, CompressionMarker))
            {
                // Length is input minus the 4-byte marker, e.g. 104 input bytes give 100
                // compressed bytes.
                var compressedBytes = new byte[input.Length - CompressionMarker.Length];
                Array.Copy(input, CompressionMarker.Length, compressedBytes, 0, compressedBytes.Length);
                bytes = CompressionHelper.Decompress(compressedBytes);
            }

            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        ///     Converts a manifest string into bytes. Optionally runtime 
        ///     will attempt to compress the manifest bytes before returning.
        /// </summary>
        /// <param name="input">Manifest (uncompressed XML) as a string.</param>
        /// <param name="compress">True if compression is required.</param>
        /// <returns>Bytes of a manifest string, optionally compressed.</returns>
        public static byte[] ManifestToBytes(string input, bool compress)
        {
            var bytes = Encoding.UTF8.GetBytes(input);

            if (compress)
            {
                var compressedBytes = CompressionHelper.Compress(bytes);
                // The marker goes first so ManifestFromBytes can detect it, e.g. 100 compressed
                // bytes become 104.
                bytes = new byte[compressedBytes.Length + CompressionMarker.Length];
                Buffer.BlockCopy(CompressionMarker, 0, bytes, 0, CompressionMarker.Length);
                Buffer.BlockCopy(compressedBytes, 0, bytes, CompressionMarker.Length, compressedBytes.Length);
            }

            return bytes;
        }

        /// <summary>
        /// Reads the file with its detected encoding and always returns marker-prefixed compressed
        /// bytes.
        /// </summary>
        public static byte[] GetCompressedManifestBytes(String manifestPath)
        {
            var manifest = File.ReadAllText(manifestPath);
            return ManifestHelper.ManifestToBytes(manifest, true);
        }
    }
}
