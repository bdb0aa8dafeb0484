using System;
using System.Drawing;

namespace VisualLibrary
{
    /// <summary>
    /// The system DPI: ScaleX as a percentage of 96 (120 DPI gives 125), PixelSize as the size of one
    /// device pixel in WPF units (96 / DPI).
    /// </summary>
    public class DawHelper
    {
        public int ScaleX { get; }

        public double PixelSize { get; }

        public DawHelper()
        {
            float dpi;
            using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
            {
                dpi = screen.DpiX;
            }
            ScaleX = (int)Math.Round(dpi * 100 / 96);
            PixelSize = 96 / dpi;
        }
    }
}
