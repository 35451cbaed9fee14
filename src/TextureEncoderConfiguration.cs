using System;
using System.Linq;

namespace TextureEncoder
{
    /// <summary>
    /// Plain settings holder with no validation: any path, scale or size is stored as given, and
    /// only the initialisers on the fields set non-zero defaults.
    /// </summary>
    public class TextureEncoderConfiguration
    {
        private string src;
        /// <summary>
        /// [Source]
        /// Full path to the source file (if relative, relative to archive source dir directory)
        /// </summary>
        public string Src { get => src; set => src = value; }

        private string dst;
        /// <summary>
        /// [Archive]
        /// Path to the destination archive file
        /// </summary>
        public string Dst { get => dst; set => dst = value; }

        /// <summary>
        /// Defaults to true, so a new configuration builds mipmaps unless this is cleared.
        /// </summary>
        private bool buildMips = true;

        /// <summary>
        /// [Mipmaps]
        /// whether to build mip maps
        /// </summary>
        public bool BuildMips { get => buildMips; set => buildMips = value; }

        private bool compress;
        /// <summary>
        /// [Flags]
        /// Whether to use compression
        /// </summary>
        public bool Compress { get => compress; set => compress = value; }

        private bool useBC7;

        /// <summary>
        /// [Flags]
        /// Whether to use BC7 for high quality
        /// </summary>
        public bool USEBC7 { get => useBC7; set => useBC7 = value; }

        private bool useExistingMaterial;

        /// <summary>
        /// [Flags]
        /// Whether to use last material (otherwise deduced from filename)
        /// </summary>
        public bool UseExistingMaterial { get => useExistingMaterial; set => useExistingMaterial = value; }

        private bool lowPriority;

        /// <summary>
        /// [Flags]
        /// Whether to queue as low priority
        /// </summary>
        public bool LowPriority { get => lowPriority; set => lowPriority = value; }

        /// <summary>
        /// Defaults to true, so colour data is saved unless this is cleared.
        /// </summary>
        private bool savecolordata = true;

        /// <summary>
        /// [Flags]
        /// Whether to save color unit data into metadata
        /// </summary>
        public bool Savecolordata { get => savecolordata; set => savecolordata = value; }

        /// <summary>
        /// Defaults to 1 so an unset configuration leaves the X axis unscaled; a bare float field
        /// would start at 0.
        /// </summary>
        private float xScale = 1f;

        /// <summary>
        /// [ScalingInfo]
        /// The scale in the X (U) axis
        /// </summary>
        public float XScale { get => xScale; set => xScale = value; }

        private bool ignoreExistingMips;
        /// <summary>
        /// [Flags]
        /// Ignore existing mipmaps and compress, even if already compressed
        /// </summary>
        public bool IgnoreExistingMips { get => ignoreExistingMips; set => ignoreExistingMips = value; }

        /// <summary>
        /// Defaults to 1 for the same reason as XScale.
        /// </summary>
        private float yScale = 1f;
        /// <summary>
        /// [ScalingInfo]
        /// The scale in the Y (V) axis
        /// </summary>
        public float YScale { get => yScale; set => yScale = value; }

        /// <summary>
        /// Starts at 0 when never assigned; the setter accepts zero and negative values unchanged.
        /// </summary>
        private int width;
        public int Width { get => width; set => width = value; }

        /// <summary>
        /// Starts at 0 when never assigned, like Width.
        /// </summary>
        private int height;
        public int Height { get => height; set => height = value; }
    }
}
