using System;
using System.IO;

namespace TextureEncoder
{
    /// <summary>
    /// Writes the DDS header for OUT.dds WIDTH HEIGHT FORMAT, with mips as a new configuration
    /// says, and prints the file's size.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var config = new TextureEncoderConfiguration { Dst = args[0], Width = int.Parse(args[1]), Height = int.Parse(args[2]) };
            var format = (DDSHelper.DDSFormats)Enum.Parse(typeof(DDSHelper.DDSFormats), args[3], true);
            using (var file = File.Create(config.Dst))
            {
                DDSHelper.WriteDDSHeader(file, format, (uint)config.Width, (uint)config.Height, config.BuildMips);
            }
            Console.WriteLine(config.Dst + ": " + new FileInfo(config.Dst).Length + " bytes");
        }
    }
}
