/*
 * Checks that ManifestHelper turns a manifest into bytes and back, both compressed, where the
 * bytes begin with 00 00 01 00, and plain, where they are the UTF-8 text. It also checks that
 * reading a manifest file gives compressed bytes, and that input shorter than the four-byte marker
 * is read as text.
 */
using System.IO;
using System.Text;
using com.hp.dfm.blackjack.provider.hep.Common.Bios;
using Xunit;

namespace com.hp.siam.Tests
{
    public class ManifestTests
    {
        private const string MANIFEST = "<manifest><bios name=\"Wake On LAN\">Enable</bios></manifest>";

        [Fact]
        public void ManifestBytesGoBackToTheManifestWithAndWithoutCompression()
        {
            byte[] compressed = ManifestHelper.ManifestToBytes(MANIFEST, true);
            byte[] plain = ManifestHelper.ManifestToBytes(MANIFEST, false);

            // The first four compressed bytes are the marker that ManifestFromBytes recognizes.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x01, 0x00 }, System.Linq.Enumerable.Take(compressed, 4));
            Assert.Equal(Encoding.UTF8.GetBytes(MANIFEST), plain);
            Assert.Equal(MANIFEST, ManifestHelper.ManifestFromBytes(compressed));
            Assert.Equal(MANIFEST, ManifestHelper.ManifestFromBytes(plain));
        }

        [Fact]
        public void ManifestFileIsReadAndCompressed()
        {
            string sPath = Path.GetTempFileName();
            File.WriteAllText(sPath, MANIFEST);
            try
            {
                Assert.Equal(MANIFEST, ManifestHelper.ManifestFromBytes(ManifestHelper.GetCompressedManifestBytes(sPath)));
            }
            finally
            {
                File.Delete(sPath);
            }
        }

        [Fact]
        public void PlainBytesShorterThanTheMarkerAreText()
        {
            Assert.Equal("ab", ManifestHelper.ManifestFromBytes(new byte[] { 0x61, 0x62 }));
            // These three bytes match the start of the marker but cannot hold all four, so they
            // are still read as text.
            Assert.Equal("\0\0\u0001", ManifestHelper.ManifestFromBytes(new byte[] { 0x00, 0x00, 0x01 }));
        }
    }
}
