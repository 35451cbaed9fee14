/*
 * Writes the DDS file header for block-compressed textures: the four-byte signature, the 124-byte
 * header including its 32-byte pixel format, and for BC7 the 20-byte DX10 extension. Only the
 * header is written; the caller appends the compressed data after it at the stream's position.
 * MAKEFOURCC builds the codes, and the flag constants fill the header fields. WriteDDSHeader picks
 * block size, code and pixel-format flags from the format. It then sums the compressed size of the
 * top level and each mip level into dwLinearSize.
 */
using System;
using System.IO;

namespace TextureEncoder
{
    public class DDSHelper
    {
        /// <summary>
        /// Packs ch0 into the lowest byte. BinaryWriter writes little-endian, so the four
        /// characters appear in the file in the order given.
        /// </summary>
        private static UInt32 MAKEFOURCC(char ch0, char ch1, char ch2, char ch3)
        {

            return ((UInt32)(Byte)(ch0)
                | ((UInt32)(Byte)(ch1) << 8)
                | ((UInt32)(Byte)(ch2) << 16)
                | ((UInt32)(Byte)(ch3) << 24));

        }
        private static UInt32 FOURCC_DXT1 = MAKEFOURCC('D', 'X', 'T', '1');
        private static UInt32 FOURCC_DXT3 = MAKEFOURCC('D', 'X', 'T', '3');
        private static UInt32 FOURCC_DXT5 = MAKEFOURCC('D', 'X', 'T', '5');

        private static UInt32 FOURCC_DX10 = MAKEFOURCC('D', 'X', '1', '0');
        private static UInt32 DDSSignature = MAKEFOURCC('D', 'D', 'S', ' ');

        // dwFlags
        private const uint DDSD_CAPS = 0x00000001;
        private const uint DDSD_HEIGHT = 0x00000002;
        private const uint DDSD_WIDTH = 0x00000004;
        private const uint DDSD_PITCH = 0x00000008;
        private const uint DDSD_PIXELFORMAT = 0x00001000;
        private const uint DDSD_MIPMAPCOUNT = 0x00020000;
        private const uint DDSD_LINEARSIZE = 0x00080000;
        private const uint DDSD_DEPTH = 0x00800000;

        // ddspf.dwFlags
        private const uint DDPF_ALPHAPIXELS = 0x00000001;
        private const uint DDPF_FOURCC = 0x00000004;
        private const uint DDPF_RGB = 0x00000040;

        // ddsCaps.dwCaps
        private const uint DDSCAPS_TEXTURE = 0x00001000;
        private const uint DDSCAPS_COMPLEX = 0x00000008;
        private const uint DDSCAPS_MIPMAP = 0x00400000;
        public enum DDSFormats
        {
            DXT1, DXT3, DXT5, BC7
        }

        /// <summary>
        /// Rounds each side up to whole 4x4 blocks. Example: 10x6 with 8-byte blocks gives 3 * 2 *
        /// 8 = 48 bytes. A zero side gives 0.
        /// </summary>
        private static uint CalculateCompressedSize(uint width, uint height, uint block_size)
        {


            return (((width + 3) >> 2) * ((height + 3) >> 2)) * block_size;
        }

        /// <summary>
        /// Writes at destination's current position. minmipsize only matters when usemips is true.
        /// </summary>
        public static void WriteDDSHeader(Stream destination, DDSFormats format, uint width, uint height, bool usemips = false, int minmipsize = 4)
        {
            // FOURCC is always set. The 16-byte-block formats also set the alpha-pixels flag.
            uint BlockSize = 0, fourCC = 0, pfFlags = DDPF_FOURCC;
            switch (format)
            {
                case DDSFormats.DXT1: BlockSize = 8; fourCC = FOURCC_DXT1; break;
                case DDSFormats.DXT3: BlockSize = 16; fourCC =FOURCC_DXT3; pfFlags |= DDPF_ALPHAPIXELS; break;
                case DDSFormats.DXT5: BlockSize = 16; fourCC = FOURCC_DXT5; pfFlags |= DDPF_ALPHAPIXELS; break;
                case DDSFormats.BC7: BlockSize = 16; fourCC = FOURCC_DX10; pfFlags |= DDPF_ALPHAPIXELS; break;
            }


            // The writer is not disposed, so destination stays open for the pixel data that
            // follows.
            BinaryWriter writer = new BinaryWriter(destination);
            writer.Write(DDSSignature); // "DDS "

            writer.Write((UInt32)124); // dwSize

            // Starts at 1 to count the top level when mips are used.
            UInt32 mipcount = usemips ? 1u : 0u;
            UInt32 flags = DDSD_CAPS | DDSD_WIDTH | DDSD_HEIGHT | DDSD_PIXELFORMAT | DDSD_LINEARSIZE;
            if (usemips)
            {
                flags |= DDSD_MIPMAPCOUNT;
            }
             writer.Write(flags); // dwFlags
            writer.Write(height); // dwHeight
            writer.Write(width); // dwWidth

            UInt32 linearsize = CalculateCompressedSize(width, height, BlockSize);
            if (usemips)
            {

                // Each level halves both sides with a floor of 1, and the loop stops once both
                // sides are at or below minmipsize, or after the 1x1 level. Example: 16x16 with
                // minmipsize 4 adds 8x8 only, so mipcount is 2 and the size is 16*8 + 4*8 = 160
                // bytes with DXT1.
                UInt32 wd = width>>1, hd = height >> 1;
                if (wd < 1) wd = 1;
                if (hd < 1) hd = 1;
                // minmipsize is an int compared against uint values, so both are widened to long
                // and a negative limit compares as expected.
                while (wd > minmipsize || hd > minmipsize)
                {
                    mipcount++;
                    linearsize += CalculateCompressedSize(wd, hd, BlockSize);
                    // Stops the chain at 1x1. Without this check a minmipsize of 0 or less would
                    // loop forever, since 1 halves back to 1.
                    if (wd == 1 && hd == 1) break;
                    wd >>= 1;
                    if (wd < 1) wd = 1;
                    hd >>= 1;
                    if (hd < 1) hd = 1;
                }
            }
            // Holds the total of all levels, not just the top level.
            writer.Write(linearsize); // dwLinearSize

            writer.Write((UInt32)0); // dwDepth

            // Counts the top level and each added level, and stays 0 without mips.
            writer.Write(mipcount); // dwMipMapCount

            writer.Write((UInt32)0);    // dwAlphaBitDepth

            writer.Write((UInt32)0);    // dwReserved1
            writer.Write((UInt32)0);    // dwReserved1
            writer.Write((UInt32)0);    // dwReserved1

            writer.Write((UInt32)0);    // dwReserved1
            writer.Write((UInt32)0);    // dwReserved1
            writer.Write((UInt32)0);    // dwReserved1

            writer.Write((UInt32)0);    // dwReserved1
            writer.Write((UInt32)0);    // dwReserved1
            writer.Write((UInt32)0);    // dwReserved1

            writer.Write((UInt32)0);    // dwReserved1
            // DDS_PIXELFORMAT
            writer.Write((UInt32)32);   // dwSize

            writer.Write(pfFlags); // dwFlags
            writer.Write(fourCC); // dwFourCC
            writer.Write((UInt32)0);    // dwRGBBitCount
            writer.Write((UInt32)0);    // dwRBitMask
            writer.Write((UInt32)0);    // dwGBitMask

            writer.Write((UInt32)0);    // dwBBitMask
            writer.Write((UInt32)0);    // dwABitMask

            // Mipmap and complex caps are added only together with a mip chain.
            writer.Write(DDSCAPS_TEXTURE | (usemips?(DDSCAPS_MIPMAP|DDSCAPS_COMPLEX):0)); // dwSurfaceFlags
            writer.Write((UInt32)0);    // dwCubemapFlags

            writer.Write((UInt32)0);    // dwReserved2
            writer.Write((UInt32)0);    // dwReserved2
            writer.Write((UInt32)0);    // dwReserved2

            // The DX10 code tells readers that the extension follows the main header, so it must
            // be written here, before any pixel data.
            if (fourCC == FOURCC_DX10)
            {
                // Write extension header
                writer.Write((UInt32)98); // DXGI_FORMAT_BC7_UNORM
                writer.Write((UInt32)3); // D3D10_RESOURCE_DIMENSION_TEXTURE2D
                writer.Write((UInt32)0); // miscFlag
                writer.Write((UInt32)1); // arraySize
                writer.Write((UInt32)0); // miscFlags2
            }
        }
    }
}
