/*
 * Parses a 128-byte DDS header and then the pixel data that follows it. Read fills Header from
 * 32-bit fields at fixed offsets before it calls the reader delegate, so a reader such as
 * ReadUncompressed can size its read from Header. That reader adds up the byte size of the main
 * image and of each smaller mip level, then reads all of them into one buffer.
 */
using System;
using System.IO;

namespace Pfim;

public abstract class Dds
{
    public DdsHeader Header { get; private set; }
    public DdsData Data { get; private set; }
    public abstract int BitsPerPixel { get; }
    public abstract ImageFormat Format { get; }
    public abstract bool Compressed { get; }
    public abstract MipMapOffset[] MipMaps { get; }
    public abstract void Decompress();
    protected abstract void Decode(Stream stream, PfimConfig config);

    /// <summary>
    /// Always builds an UncompressedDds, whatever the header says.
    /// </summary>
    public static Dds Create(Stream stream, PfimConfig config)
    {
        var dds = new UncompressedDds();
        dds.Decode(stream, config);
        return dds;
    }

    /// <summary>
    /// Offsets read: flags 8, height 12, width 16, mip count 28, bit count 88, red mask 92.
    /// ReadExactly throws if the stream ends early.
    /// </summary>
    protected void Read(Stream stream, PfimConfig config, Func<Stream, DdsData> reader)
    {
        var header = new byte[128];
        stream.ReadExactly(header);
        uint At(int offset) => BitConverter.ToUInt32(header, offset);
        Header = new DdsHeader((HeaderFlags)At(8), At(12), At(16), At(28), new DdsPixelFormat(At(92)), (int)At(88));
        Data = reader(stream);
    }

    protected DdsData ReadUncompressed(Stream stream)
    {
        int bits = Header.CalculatedBitsPerPixel, width = (int)Header.Width, height = (int)Header.Height;
        // Rows round up to whole bytes, with no further padding. For example, 3 pixels at 16 bits
        // is (48+7)/8 = 6 bytes per row, and 2 rows make 12.
        int Size() => (width * bits + 7) / 8 * height;
        // The mip count includes the main image, so a count of 0 or 1 gives no extra levels and a
        // count of 2 gives one.
        var mipMaps = new MipMapOffset[Math.Max(1, (int)Header.MipMapCount) - 1];
        var length = Size();
        for (var i = 0; i < mipMaps.Length; i++)
        {
            // Halving rounds down, but never below 1, so 3x2 becomes 1x1.
            width = Math.Max(1, width / 2);
            height = Math.Max(1, height / 2);
            // The offset is the sum of all earlier level sizes, such as 12 after a 3x2 16-bit
            // image.
            mipMaps[i] = new MipMapOffset(width, height, length);
            length += Size();
        }
        var bytes = new byte[length];
        stream.ReadExactly(bytes);
        // The bit count is cast straight to ImageFormat, so a value other than 8, 16, 24 or 32
        // gives an unnamed enum value.
        return new DdsData(bytes, (ImageFormat)bits, mipMaps);
    }
}

public class PfimConfig { }

public record DdsData(byte[] Bytes, ImageFormat Format, MipMapOffset[] MipMaps);

public record MipMapOffset(int Width, int Height, int DataOffset);

public enum ImageFormat { Rgb8 = 8, Rgb16 = 16, Rgb24 = 24, Rgba32 = 32 }

public record DdsHeader(HeaderFlags Flags, uint Height, uint Width, uint MipMapCount, DdsPixelFormat PixelFormat, int CalculatedBitsPerPixel);

public record DdsPixelFormat(uint RBitMask);

[Flags]
public enum HeaderFlags : uint { PixelBufferStaysAtTop = 0x10000000 }

public class DdsLoadInfo
{
    public DataOrientation Orientation { get; init; }
    public bool Compressed { get; init; }
    public int Width { get; init; }
    public int Height { get; init; }
    public PixelFormat PixelFormat { get; init; }
}

public enum DataOrientation { TopLeft, BottomLeft }

public enum PixelFormat { Format8bppIndexed, Format16bppRgb555, Format16bppRgb565, Format24bppRgb, Format32bppArgb }
