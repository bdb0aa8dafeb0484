using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BrineLia.SyraRia
{
    /// <summary>
    /// A window that places itself in screen pixels rather than in WPF units.
    /// </summary>
    public class PerMonitorDPIWindow : Window
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int Width => Right - Left;

            public int Height => Bottom - Top;
        }

        [Flags]
        protected enum SetWindowPosFlags : uint
        {
            ASYNCWINDOWPOS = 0x4000,
        }

        [DllImport("user32.dll", SetLastError = true)]
        protected static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// The window's rectangle in screen pixels; empty before the window has a handle.
        /// </summary>
        public RECT getCurrentPosLegacy()
        {
            GetWindowRect(new WindowInteropHelper(this).Handle, out RECT rect);
            return rect;
        }

        public RECT WindowPosLegacy => getCurrentPosLegacy();
    }
}
