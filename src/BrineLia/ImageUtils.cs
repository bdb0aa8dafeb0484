/*
 * Converts images to grayscale, copies GDI+ bitmaps byte for byte, turns GDI+ bitmaps into WPF
 * BitmapSource objects, and snaps an integer to the nearest of a fixed set of scale percentages.
 * The three grayscale paths (per System.Drawing.Color, per GDI+ pixel and per raw WPF pixel
 * buffer) all share one byte weighting function. The handle-based conversion goes through a
 * private SafeHandle subclass, which frees the GDI bitmap with the imported DeleteObject when its
 * using block ends.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;
using System.Linq;

namespace BrineLia
{
    public static class ImageUtils
    {
        #region PixelFormat Grayscale.

        /// <summary>
        /// Raw block copy used by CloneKernel. It makes no overlap or bounds checks, so the length
        /// must fit both buffers.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = false)]
        private static extern void CopyMemory(
            IntPtr Destination,
            IntPtr Source,
            uint Length);

        /// <summary>
        /// Keeps the source alpha and puts the same weighted gray value into red, green and blue.
        /// </summary>
        public static System.Drawing.Color ToGrayscaleColor(this System.Drawing.Color color)
        {
            byte rgb = ToGrayscaleColor(color.R, color.G, color.B);
            return System.Drawing.Color.FromArgb(color.A, rgb, rgb, rgb);
        }

        /// <summary>
        /// The weights sum to 1, so the result stays within 0 to 255, and the cast truncates.
        /// Example: r=100, g=200, b=50 gives 30 + 118 + 5.5 = 153.5, which is returned as 153.
        /// </summary>
        public static byte ToGrayscaleColor(byte r, byte g, byte b)
        {
            // http://en.wikipedia.org/wiki/Grayscale
            return (byte)(r * 0.3 + g * 0.59 + b * 0.11);
        }

        /// <summary>
        /// Reads and writes one pixel at a time through GetPixel and SetPixel. The new bitmap uses
        /// the default constructor's pixel format, not the source's. Null input is returned
        /// unchanged.
        /// </summary>
        public static Bitmap ToGrayscaleManaged(this Bitmap bitmap)
        {
            if (bitmap != null)
            {
                Bitmap gs = new Bitmap(bitmap.Width, bitmap.Height);

                for (int i = 0; i < bitmap.Width; i++)
                {
                    for (int j = 0; j < bitmap.Height; j++)
                    {
                        gs.SetPixel(i, j, ToGrayscaleColor(bitmap.GetPixel(i, j)));
                    }
                }

                return gs;
            }
            else
            {
                return bitmap;
            }
        }

        /// <summary>
        /// Creates a bitmap of the same size and pixel format, then copies Stride times Height
        /// bytes from the source buffer straight into the destination buffer. This relies on both
        /// locks having the same stride, because size and format match. The palette is copied only
        /// when asked for and only when the source has entries.
        /// </summary>
        public static Bitmap CloneKernel(this System.Drawing.Bitmap bmpSrc, bool CopyPalette = false)
        {
            var bmpDest = new System.Drawing.Bitmap(
                bmpSrc.Width,
                bmpSrc.Height,
                bmpSrc.PixelFormat);

            // Lock src for read.
            var bmpSrcLocked = bmpSrc.LockBits(
                new System.Drawing.Rectangle(0, 0, bmpSrc.Width, bmpSrc.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                bmpSrc.PixelFormat);

            // Lock dest for write.
            var bmpDestLocked = bmpDest.LockBits(
                new System.Drawing.Rectangle(0, 0, bmpDest.Width, bmpDest.Height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly,
                bmpDest.PixelFormat);

            int bytelength = bmpSrcLocked.Stride * bmpSrcLocked.Height;

            CopyMemory(bmpDestLocked.Scan0, bmpSrcLocked.Scan0, (uint)bytelength);

            // Both bitmaps are unlocked before the palette is read or set.
            bmpSrc.UnlockBits(bmpSrcLocked);
            bmpDest.UnlockBits(bmpDestLocked);

            if (CopyPalette)
            {
                if (bmpSrc.Palette.Entries.Length > 0)
                {
                    bmpDest.Palette = bmpSrc.Palette;
                }
            }

            return bmpDest;
        }

        public static BitmapSource ToGrayscale(this BitmapSource source)
        {
            if (source != null)
            {
                // Assumes 4 bytes per pixel in B, G, R, A order. Sizes are in pixels, not in
                // DPI-scaled units. The output is Bgra32 with the same DPI and the alpha kept.
                int stride = source.PixelWidth * 4;
                byte[] ba = new byte[stride * source.PixelHeight];
                source.CopyPixels(ba, stride, 0);

                // The output is tightly packed at 4 bytes per pixel, matching the stride passed to
                // BitmapSource.Create.
                byte[] gs = new byte[source.PixelWidth * source.PixelHeight * 4];

                int i = 0, j = 0;
                // i counts pixels, while j walks the source bytes and advances 4 per pixel.
                for (int n = source.PixelWidth * source.PixelHeight; i < n; i++)
                {
                    // Sequence BGRA
                    byte px_b = ba[j++];
                    byte px_g = ba[j++];
                    byte px_r = ba[j++];
                    byte px_a = ba[j++];

                    byte g = ToGrayscaleColor(px_r, px_g, px_b);

                    gs[i * 4 + 0] = g;
                    gs[i * 4 + 1] = g;
                    gs[i * 4 + 2] = g;
                    gs[i * 4 + 3] = px_a;
                }

                BitmapSource bitmap = BitmapSource.Create(
                    source.PixelWidth,
                    source.PixelHeight,
                    source.DpiX,
                    source.DpiY,
                    PixelFormats.Bgra32,
                    null,
                    gs,
                    source.PixelWidth * 4);

                return bitmap;
            }
            else
            {
                return source;
            }
        }

        public static BitmapSource ToBitmapSourceFromStream(this Bitmap source, 
            System.Drawing.Imaging.ImageFormat format)
        {
            // http://www.c-sharpcorner.com/uploadfile/mahesh/bitmapimage-with-delegatecommand-using-mvvm-and-hierarchal-mvvm-wpf/
            BitmapImage bi = null; 

            // OnLoad makes EndInit read the whole stream, so the image stays usable after the
            // MemoryStream is disposed at the end of the using block. Freeze makes it read-only
            // and usable across threads.
            using (MemoryStream ms = new MemoryStream())
            {
                source.Save(ms, format);
                ms.Seek(0, SeekOrigin.Begin);
                bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;
                bi.EndInit();
                bi.Freeze();
            }

            return bi;
        }

        public static BitmapSource ToBitmapSourceFromHandle(this Bitmap source)
        {
            // GetHbitmap creates a new GDI bitmap on each call. The SafeHandle deletes it when the
            // using block ends, after the BitmapSource has been created from it.
            using (SafeHBitmapHandle hBitmap = new SafeHBitmapHandle(source))
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap.DangerousGetHandle(),
                    IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        [DllImport("gdi32")]
        static extern int DeleteObject(IntPtr o);

        #endregion

        #region DPI

        /// <summary>
        /// Steps one down and one up from the input until either side lands on a listed value, then
        /// returns that value, preferring the upper one when both land together. Traces: 130
        /// reaches 125 below first and returns 125; 138 reaches 150 above after 12 steps and
        /// returns 150; 275 hits 250 and 300 together and returns 300. Values under 100 only climb,
        /// so 80 gives 100; values over 350 only fall, so 400 gives 350. A listed value is returned
        /// as is.
        /// </summary>
        public static int GetDPIStandartScale(this int dpi)
        {
            int lower_dpi = dpi;
            int higher_dpi = dpi;

            int[] dpi_scales = new int[] { 100, 125, 150, 175, 200, 225, 250, 300, 350 };

            // Find a nearest dpi value that included in dpi_scales.
            while (!dpi_scales.Contains(lower_dpi) && !dpi_scales.Contains(higher_dpi))
            {
                if (lower_dpi > dpi_scales.Min())
                {
                    lower_dpi--;
                }
                if (higher_dpi < dpi_scales.Max())
                {
                    higher_dpi++;
                }

                // Reset not found loop.
                if (lower_dpi <= dpi_scales.Min() && higher_dpi >= dpi_scales.Max()) break;
            }

            // Set approximatly value like a scale.
            if (dpi_scales.Contains(dpi) == false)
            {
                // Maybe found.
                if (dpi_scales.Contains(lower_dpi) || dpi_scales.Contains(higher_dpi))
                {
                    // Select which closed upper or lower.
                    dpi = dpi_scales.Contains(higher_dpi) ? higher_dpi : lower_dpi;
                }
            }

            return dpi;
        }
        #endregion

        /// <summary>
        /// Owns the GDI bitmap handle from Bitmap.GetHbitmap. ownsHandle is true, so ReleaseHandle
        /// runs on dispose or finalization.
        /// </summary>
        private sealed class SafeHBitmapHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            [SecurityCritical]
            public SafeHBitmapHandle(Bitmap bitmap)
                : base(true)
            {
                SetHandle(bitmap.GetHbitmap());
            }

            [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
            protected override bool ReleaseHandle()
            {
                // DeleteObject returns nonzero on success, and that is reported as a successful
                // release.
                return ImageUtils.DeleteObject(this.handle) > 0;
            }
        }
    }
}
