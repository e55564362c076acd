/*
 * Builds DDS files in memory by writing header fields at the offsets Dds.Read expects, then
 * decodes them through Dds.Create. Checks cover pixel bytes and mip offsets, the pixel format
 * chosen from bit count and red mask, orientation from a header flag, and an overflow for very
 * wide images.
 */
#:package xunit.v3@3.2.2
#:project ../src/Dds.csproj
using Pfim;
using Xunit;

public class DdsTests
{
    /// <summary>
    /// The parameters give width before height, but the header stores height at 12 and width at 16.
    /// The pixel bytes must cover the computed size, or ReadExactly throws.
    /// </summary>
    static UncompressedDds Load(uint flags, uint width, uint height, uint mipMaps, uint bits, uint redMask, byte[] pixels)
    {
        var bytes = new byte[128 + pixels.Length];
        // Writes in platform byte order, matching BitConverter.ToUInt32 in Read.
        void Put(int offset, uint value) => BitConverter.TryWriteBytes(bytes.AsSpan(offset), value);
        Put(8, flags); Put(12, height); Put(16, width); Put(28, mipMaps); Put(88, bits); Put(92, redMask);
        pixels.CopyTo(bytes, 128);
        return (UncompressedDds)Dds.Create(new MemoryStream(bytes), new PfimConfig());
    }

    [Fact]
    public void DecodeReadsImageAndMipMaps()
    {
        // 14 bytes: 12 for the 3x2 16-bit image plus 2 for its 1x1 level.
        byte[] pixels = [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14];
        var dds = Load(0, 3, 2, 2, 16, 0xF800, pixels);
        Assert.Equal(pixels, dds.Data.Bytes);
        Assert.Equal(new MipMapOffset(1, 1, 12), Assert.Single(dds.MipMaps));
        Assert.Equal((ImageFormat.Rgb16, 16), (dds.Format, dds.BitsPerPixel));
    }

    /// <summary>
    /// At 16 bits, only the red mask separates 555 from 565.
    /// </summary>
    [Theory]
    [InlineData(8, 0, PixelFormat.Format8bppIndexed)]
    [InlineData(16, 0x7C00, PixelFormat.Format16bppRgb555)]
    [InlineData(16, 0xF800, PixelFormat.Format16bppRgb565)]
    [InlineData(24, 0xFF0000, PixelFormat.Format24bppRgb)]
    [InlineData(32, 0xFF0000, PixelFormat.Format32bppArgb)]
    public void ImageInfoReportsFormatAndOrientation(uint bits, uint redMask, PixelFormat expected)
    {
        // A 2x1 image at 32 bits needs 8 bytes, so 8 bytes are enough for every case. The
        // 0x10000000 flag gives TopLeft, while flags of 0 give BottomLeft.
        var info = Load(0x10000000, 2, 1, 0, bits, redMask, new byte[8]).ImageInfo();
        Assert.Equal((DataOrientation.TopLeft, 2, 1, expected), (info.Orientation, info.Width, info.Height, info.PixelFormat));
        Assert.Equal(DataOrientation.BottomLeft, Load(0, 2, 1, 0, bits, redMask, new byte[8]).ImageInfo().Orientation);
    }

    [Fact]
    public void ImageInfoRejectsWidthAboveIntMax()
    {
        // The test expects ImageInfo, not loading, to throw the OverflowException.
        var dds = Load(0, 0x80000000, 1, 0, 8, 0, []);
        Assert.Throws<OverflowException>(() => dds.ImageInfo());
    }
}
