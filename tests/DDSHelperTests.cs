using System;
using System.IO;
using System.Text;
using Xunit;

namespace TextureEncoder
{
    public class DDSHelperTests
    {
        /// <summary>
        /// Writes the header and reads it back as little-endian 32-bit words; word 0 is the
        /// signature, word 1 dwSize, and so on.
        /// </summary>
        private static uint[] Header(DDSHelper.DDSFormats format, uint width, uint height, bool usemips = false, int minmipsize = 4)
        {
            var destination = new MemoryStream();
            DDSHelper.WriteDDSHeader(destination, format, width, height, usemips, minmipsize);
            Assert.True(destination.CanWrite);
            var bytes = destination.ToArray();
            var words = new uint[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, words, 0, bytes.Length);
            return words;
        }

        private static string FourCC(uint word)
        {
            return Encoding.ASCII.GetString(BitConverter.GetBytes(word));
        }

        [Fact]
        public void Dxt1WithoutMipsWritesTheBareHeader()
        {
            var h = Header(DDSHelper.DDSFormats.DXT1, 10, 6);
            Assert.Equal(32, h.Length);
            Assert.Equal("DDS ", FourCC(h[0]));
            Assert.Equal(124u, h[1]);
            Assert.Equal(0x00081007u, h[2]); // CAPS | HEIGHT | WIDTH | PIXELFORMAT | LINEARSIZE
            Assert.Equal(6u, h[3]);
            Assert.Equal(10u, h[4]);
            Assert.Equal(48u, h[5]); // 3*2 blocks of 8 bytes
            Assert.Equal(0u, h[6]);
            Assert.Equal(0u, h[7]);
            Assert.All(h[8..19], w => Assert.Equal(0u, w));
            Assert.Equal(32u, h[19]);
            Assert.Equal(0x4u, h[20]); // FOURCC
            Assert.Equal("DXT1", FourCC(h[21]));
            Assert.All(h[22..27], w => Assert.Equal(0u, w));
            Assert.Equal(0x1000u, h[27]);
            Assert.All(h[28..32], w => Assert.Equal(0u, w));
        }

        /// <summary>
        /// 16x16 adds 8x8 only; 64x4 adds 32x2, 16x1 and 8x1, the height held at 1, until the
        /// width reaches minmipsize. With minmipsize 0, 4x4 adds 2x2 and 1x1 and stops there.
        /// The mip count includes the top level.
        /// </summary>
        [Theory]
        [InlineData(16u, 16u, 4, 160u, 2u)]
        [InlineData(64u, 4u, 4, 240u, 4u)]
        [InlineData(4u, 4u, 0, 24u, 3u)]
        public void MipChainAddsLevelsUntilBothSidesReachMinMipSize(uint width, uint height, int minmipsize, uint linearsize, uint mipcount)
        {
            var h = Header(DDSHelper.DDSFormats.DXT1, width, height, true, minmipsize);
            Assert.Equal(0x000A1007u, h[2]); // adds MIPMAPCOUNT
            Assert.Equal(linearsize, h[5]);
            Assert.Equal(mipcount, h[7]);
            Assert.Equal(0x00401008u, h[27]); // TEXTURE | MIPMAP | COMPLEX
        }

        [Theory]
        [InlineData(DDSHelper.DDSFormats.DXT3, "DXT3")]
        [InlineData(DDSHelper.DDSFormats.DXT5, "DXT5")]
        public void AlphaFormatsUseSixteenByteBlocks(DDSHelper.DDSFormats format, string fourCC)
        {
            var h = Header(format, 10, 6);
            Assert.Equal(32, h.Length);
            Assert.Equal(96u, h[5]);
            Assert.Equal(0x5u, h[20]); // adds ALPHAPIXELS
            Assert.Equal(fourCC, FourCC(h[21]));
        }

        [Fact]
        public void Bc7AppendsTheDx10Extension()
        {
            var h = Header(DDSHelper.DDSFormats.BC7, 256, 128);
            Assert.Equal(37, h.Length);
            Assert.Equal(32768u, h[5]); // 64*32 blocks of 16 bytes
            Assert.Equal(0x5u, h[20]);
            Assert.Equal("DX10", FourCC(h[21]));
            Assert.Equal(new uint[] { 98, 3, 0, 1, 0 }, h[32..37]);
        }
    }
}
