/*
 * Decodes the DDS file named by the first argument and prints its image info.
 */
#:project ../src/Dds.csproj
using Pfim;

var dds = (UncompressedDds)Dds.Create(File.OpenRead(args[0]), new PfimConfig());
var info = dds.ImageInfo();
Console.WriteLine($"{info.Width}x{info.Height} {info.PixelFormat} {info.Orientation} {dds.Format}");
