/*
 * Represents a DDS image whose pixel data is stored uncompressed. Its size, format and mip map
 * answers come from the parsed Header and the read Data. Decoding passes ReadUncompressed to Read,
 * and Decompress does nothing because the bytes are already raw. ImageInfo builds a load
 * description from Header alone.
 */
using System;
using System.IO;

namespace Pfim
{
    /// <summary>
    /// Uncompressed Dds support
    /// Supports 8, 16, 24, and 32 bit uncompressed
    /// </summary>
    public class UncompressedDds : Dds
    {
        public override int BitsPerPixel
        {
            get
            {
                return Header.CalculatedBitsPerPixel;
            }
        }

        public override ImageFormat Format
        {
            get
            {
                return Data.Format;
            }
        }

        public override bool Compressed
        {
            get
            {
                return false;
            }
        }

        public override MipMapOffset[] MipMaps
        {
            get { return Data.MipMaps; }
        }

        protected override void Decode(Stream stream, PfimConfig config)
        {
            Read(stream, config, ReadUncompressed);
        }

        public override void Decompress()
        {
            //no change
        }

        public DdsLoadInfo ImageInfo()
        {
            PixelFormat pixelFormat;
            // The 8-bit test comes first, so an 8-bit header maps to indexed whatever its masks
            // hold.
            if (Header.CalculatedBitsPerPixel == 8)
            {
                pixelFormat = PixelFormat.Format8bppIndexed;
            }
            else if (Header.PixelFormat.RBitMask == 0x7C00)
            {
                pixelFormat = PixelFormat.Format16bppRgb555;
            }
            else if (Header.PixelFormat.RBitMask == 0xF800)
            {
                pixelFormat = PixelFormat.Format16bppRgb565;
            }
            else
            {
                // Only exactly 24 bits gives 24bpp RGB. Any other depth, such as 16 bits with an
                // unrecognized red mask, becomes 32bpp ARGB.
                pixelFormat = Header.CalculatedBitsPerPixel == 24 ?
                    PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            }

            return new DdsLoadInfo
            {
                Orientation = Header.Flags.HasFlag(HeaderFlags.PixelBufferStaysAtTop)
                    ? DataOrientation.TopLeft
                    : DataOrientation.BottomLeft,
                Compressed = false,
                Width = checked((int) Header.Width),
                Height = checked((int) Header.Height),
                PixelFormat = pixelFormat
            };
        }
    }
}
