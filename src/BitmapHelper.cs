/*
 * Static WPF imaging helpers scale, crop, composite and encode BitmapSource images into a byte
 * array in one of five container formats. They also convert GDI bitmaps and encoded bytes back
 * into WPF sources. Each encode method picks an encoder from ImageType, adds its image as the
 * single frame, saves to a MemoryStream and returns the bytes. ComposeFiles layers decoded files
 * over a background fill, renders them and hands the result to BitmapEncode. No state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TextureEncoder
{
    public class BitmapHelper
    {
        /// <summary>
        /// Frees the GDI handle that Bitmap2BitmapImage gets from GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Scale factors divide by Width and Height, which WPF gives in device-independent units;
        /// these equal pixels only at 96 DPI.
        /// </summary>
        public static BitmapSource FastResize(BitmapSource bfPhoto, int nWidth, int nHeight)
        {
            return new TransformedBitmap(bfPhoto, new System.Windows.Media.ScaleTransform((nWidth) / bfPhoto.Width, (nHeight) / bfPhoto.Height));
        }

        /// <summary>
        /// Returns the larger of the two ratios, so W×H scaled by it covers OUTW×OUTH on both
        /// sides. Example: 200x100 into 100x100 gives t1 = 0.5 and t2 = 1.0, so 1.0 is returned and
        /// one side overflows. A zero W or H makes a double division by zero rather than an
        /// exception.
        /// </summary>
        public static double GetOutputRatio(int W, int H, int OUTW, int OUTH)
        {
            
            var t1 = ((double)OUTW / W);
            var t2 = ((double)OUTH / H);
            if (t1 > t2)
                return t1;
            return t2;
        }
        /// <summary>
        /// Chooses which encoder the switch in each encode method creates.
        /// </summary>
        public enum ImageType
        {
            BMP, GIF, JPG, PNG, TIF
        }
        /// <summary>
        /// QualityLevel is only read for JPG. A value outside the five names leaves encoder null,
        /// so the Frames access throws.
        /// </summary>
        public static byte[] BitmapEncode(BitmapSource bitmap, ImageType imgType, int QualityLevel = 75)
        {
            BitmapEncoder encoder = null;
            byte[] data = null;
            using (MemoryStream ms = new MemoryStream())
            {
                switch (imgType)
                {
                    case ImageType.BMP: encoder = new BmpBitmapEncoder(); break;
                    case ImageType.GIF: encoder = new GifBitmapEncoder(); break;
                    case ImageType.JPG: encoder = new JpegBitmapEncoder(); ((JpegBitmapEncoder)encoder).QualityLevel = QualityLevel; break;
                    case ImageType.PNG: encoder = new PngBitmapEncoder(); break;
                    case ImageType.TIF: encoder = new TiffBitmapEncoder(); break;
                }
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(ms);
                // ToArray copies the buffer, so the returned array outlives the disposed stream.
                data = ms.ToArray();
            }
            return data;
        }

        /// <summary>
        /// Same path as BitmapEncode, but it encodes only the region of src given by Rectangle,
        /// which is in src's pixel coordinates.
        /// </summary>
        public static byte[] SubBitmapEncode(BitmapSource src, ImageType imgType, Int32Rect Rectangle, int QualityLevel = 75)
        {
            var bitmap = new CroppedBitmap(src, Rectangle);
            BitmapEncoder encoder = null;
            byte[] data = null;
            using (MemoryStream ms = new MemoryStream())
            {
                switch (imgType)
                {
                    case ImageType.BMP: encoder = new BmpBitmapEncoder(); break;
                    case ImageType.GIF: encoder = new GifBitmapEncoder(); break;
                    case ImageType.JPG: encoder = new JpegBitmapEncoder(); ((JpegBitmapEncoder)encoder).QualityLevel = QualityLevel; break;
                    case ImageType.PNG: encoder = new PngBitmapEncoder(); break;
                    case ImageType.TIF: encoder = new TiffBitmapEncoder(); break;
                }
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(ms);
                data = ms.ToArray();
            }
            return data;
        }

        /// <summary>
        /// A zero output side is derived: both zero keep the source size, and one zero follows from
        /// the other by the source aspect ratio. Example: a 400x200 source with OUTW 100 and OUTH 0
        /// gives OUTH = (int)(100 * 200 / 400) = 50. Fractions are truncated.
        /// </summary>
        public static byte[] BitmapResizeAndEncode(BitmapSource bitmap, ImageType imgType, int OUTW = 0, int OUTH = 0, int QualityLevel = 75)
        {
            BitmapEncoder encoder = null;
            byte[] data = null;
            if (OUTW == 0 && OUTH == 0)
            {
                OUTH = (int)bitmap.Height;
                OUTW = (int)bitmap.Width;

            }
            else if (OUTH == 0)
            {
                OUTH = (int)(OUTW * bitmap.Height / bitmap.Width);
            }
            else if (OUTW == 0)
            {
                OUTW = (int)(OUTH * bitmap.Width / bitmap.Height);
            }
            // Width is a double, so these are fractional scale factors, not integer divisions.
            var Rw = OUTW / bitmap.Width;
            var Rh = OUTH / bitmap.Height;
            TransformedBitmap outputs = new TransformedBitmap(bitmap, new System.Windows.Media.ScaleTransform(Rw, Rh));
            using (MemoryStream ms = new MemoryStream())
            {
                switch (imgType)
                {
                    case ImageType.BMP: encoder = new BmpBitmapEncoder(); break;
                    case ImageType.GIF: encoder = new GifBitmapEncoder(); break;
                    case ImageType.JPG: encoder = new JpegBitmapEncoder(); ((JpegBitmapEncoder)encoder).QualityLevel = QualityLevel; break;
                    case ImageType.PNG: encoder = new PngBitmapEncoder(); break;
                    case ImageType.TIF: encoder = new TiffBitmapEncoder(); break;
                }

                encoder.Frames.Add(BitmapFrame.Create(outputs));
                encoder.Save(ms);
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Same as BitmapResizeAndEncode, but applied to the cropped region, so derived sizes and
        /// ratios come from the rectangle's size rather than src's.
        /// </summary>
        public static byte[] SubBitmapResizeAndEncode(BitmapSource src, ImageType imgType, Int32Rect Rectangle, int OUTW = 0, int OUTH = 0, int QualityLevel = 75)
        {
            var bitmap = new CroppedBitmap(src, Rectangle);
            BitmapEncoder encoder = null;
            byte[] data = null;
            if (OUTW == 0 && OUTH == 0)
            {
                OUTH = (int)bitmap.Height;
                OUTW = (int)bitmap.Width;

            }
            else if (OUTH == 0)
            {
                OUTH = (int)(OUTW * bitmap.Height / bitmap.Width);
            }
            else if (OUTW == 0)
            {
                OUTW = (int)(OUTH * bitmap.Width / bitmap.Height);
            }
            var Rw = OUTW / bitmap.Width;
            var Rh = OUTH / bitmap.Height;
            TransformedBitmap outputs = new TransformedBitmap(bitmap, new System.Windows.Media.ScaleTransform(Rw, Rh));
            using (MemoryStream ms = new MemoryStream())
            {
                switch (imgType)
                {
                    case ImageType.BMP: encoder = new BmpBitmapEncoder(); break;
                    case ImageType.GIF: encoder = new GifBitmapEncoder(); break;
                    case ImageType.JPG: encoder = new JpegBitmapEncoder(); ((JpegBitmapEncoder)encoder).QualityLevel = QualityLevel; break;
                    case ImageType.PNG: encoder = new PngBitmapEncoder(); break;
                    case ImageType.TIF: encoder = new TiffBitmapEncoder(); break;
                }
                encoder.Frames.Add(BitmapFrame.Create(outputs));
                encoder.Save(ms);
                data = ms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Draws each file's first frame, stretched to the full canvas, in list order over a
        /// background fill, so later files cover earlier ones. An empty list yields only the
        /// background colour.
        /// </summary>
        public static byte[] ComposeFiles(List<string> files, int oWidth, int oHeight, ImageType oType, System.Windows.Media.Color bgcolor, int oQualityLevel = 75)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
                  using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                dc.DrawRectangle(new SolidColorBrush(bgcolor), null, new Rect(0, 0, oWidth, oHeight));
                foreach (var f in files)
                {
                    // new Uri(string) needs an absolute path or URI. OnLoad decodes the whole
                    // image here.
                    var bitmap = System.Windows.Media.Imaging.BitmapDecoder.Create(new Uri(f), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    var frame = bitmap.Frames.First();
                    dc.DrawImage(frame, new Rect(0, 0, oWidth, oHeight));
                }
            }
            // At 96 DPI the Rect units used above map one-to-one onto output pixels.
            var final = new RenderTargetBitmap(oWidth, oHeight, 96, 96, PixelFormats.Pbgra32);
            final.Render(drawingVisual);
            return BitmapEncode(final, oType, oQualityLevel);
            
        }

        public static BitmapSource Bitmap2BitmapImage(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap creates a GDI bitmap that the garbage collector does not release.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                     hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // Runs in finally, so the handle is released also when creating the WPF source
                // throws.
                DeleteObject(hBitmap);
            }
            
        }

        /// <summary>
        /// Decodes an encoded image held in memory into a frozen BitmapImage.
        /// </summary>
        public static BitmapImage LoadBitmapFromMemory(byte[] data)
        {
            BitmapImage bi = new BitmapImage();
            using (var ms = new MemoryStream(data))
            {
                ms.Position = 0L;
                bi.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the stream can be disposed when
                // the using block ends.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;
                bi.EndInit();
                // Freezing makes the image immutable so it can be used from other threads.
                bi.Freeze();
            }
            return bi;
        }
    }
}
