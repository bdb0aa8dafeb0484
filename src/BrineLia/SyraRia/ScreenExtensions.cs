using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BrineLia.SyraRia
{
    public enum DpiType
    {
        Effective = 0,
    }

    public static class ScreenExtensions
    {
        private const uint MONITOR_DEFAULTTONEAREST = 2;

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(Point pt, uint dwFlags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, DpiType dpiType, out uint dpiX, out uint dpiY);

        /// <summary>
        /// The DPI of the monitor that shows the screen; before Windows 8.1, which has no per-monitor
        /// DPI, the system DPI.
        /// </summary>
        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            try
            {
                IntPtr monitor = MonitorFromPoint(new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1), MONITOR_DEFAULTTONEAREST);
                Marshal.ThrowExceptionForHR(GetDpiForMonitor(monitor, dpiType, out dpiX, out dpiY));
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = (uint)graphics.DpiX;
                    dpiY = (uint)graphics.DpiY;
                }
            }
        }
    }
}
