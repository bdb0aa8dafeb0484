using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BrineLia.SyraRia
{
    /// <summary>
    /// A window state as stored by WindowStateSerializer (its number).
    /// </summary>
    public enum TypeState
    {
        Normal,
        Minimized,
        Maximized,
    }

    /// <summary>
    /// The show state of a window placement, with the Win32 SW_ values.
    /// </summary>
    public enum ShowWindowState
    {
        Hide = 0,
        Normal = 1,
        Minimized = 2,
        Maximized = 3,
    }

    public enum PositionX
    {
        Center,
    }

    public enum PositionY
    {
        Center,
    }

    /// <summary>
    /// A Win32 rectangle in screen pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width => Right - Left;

        public int Height => Bottom - Top;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public ShowWindowState showWindowState;
        public System.Drawing.Point ptMinPosition;
        public System.Drawing.Point ptMaxPosition;
        public RECT rcNormalPosition;
    }

    /// <summary>
    /// Window placement through user32.
    /// </summary>
    public static class UIHelper
    {
        [Flags]
        public enum SetWindowPosFlags : uint
        {
            NOZORDER = 0x0004,
            NOACTIVATE = 0x0010,
            DRAWFRAME = 0x0020,
            NOOWNERZORDER = 0x0200,
            ASYNCWINDOWPOS = 0x4000,
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        public static WINDOWPLACEMENT GetPlacement(IntPtr hwnd)
        {
            var placement = new WINDOWPLACEMENT();
            placement.length = Marshal.SizeOf(placement);
            GetWindowPlacement(hwnd, ref placement);
            return placement;
        }

        /// <summary>
        /// The window's rectangle in screen pixels.
        /// </summary>
        public static bool GetWindowPosLegacy(IntPtr hwnd, out RECT rect)
        {
            return GetWindowRect(hwnd, out rect);
        }

        /// <summary>
        /// The left edge that centres a width in the screen's working area. The width is in pixels,
        /// or in WPF units when isScaled, and the working area's width is then taken in the same units.
        /// </summary>
        public static double GetDefaultLeftPosition(Screen screen, double width, PositionX position, bool isScaled = false)
        {
            return screen.WorkingArea.Left + (screen.WorkingArea.Width * GetScale(screen, isScaled) - width) / 2;
        }

        /// <summary>
        /// The top edge that centres a height in the screen's working area, as GetDefaultLeftPosition.
        /// </summary>
        public static double GetDefaultTopPosition(Screen screen, double height, PositionY position, bool isScaled = false)
        {
            return screen.WorkingArea.Top + (screen.WorkingArea.Height * GetScale(screen, isScaled) - height) / 2;
        }

        private static double GetScale(Screen screen, bool isScaled)
        {
            if (!isScaled) return 1d;
            screen.GetDpi(DpiType.Effective, out uint dpiX, out uint dpiY);
            return 96d / dpiX;
        }
    }
}
