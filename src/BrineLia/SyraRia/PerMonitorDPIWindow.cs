using System;
using System.Windows;
using System.Windows.Interop;

namespace BrineLia.SyraRia
{
    /// <summary>
    /// A window that places itself in screen pixels rather than in WPF units.
    /// </summary>
    public class PerMonitorDPIWindow : Window
    {
        [Flags]
        protected enum SetWindowPosFlags : uint
        {
            ASYNCWINDOWPOS = UIHelper.SetWindowPosFlags.ASYNCWINDOWPOS,
        }

        protected static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags)
        {
            return UIHelper.SetWindowPos(hWnd, hWndInsertAfter, x, y, cx, cy, (UIHelper.SetWindowPosFlags)uFlags);
        }

        /// <summary>
        /// The window's rectangle in screen pixels; empty before the window has a handle.
        /// </summary>
        public RECT getCurrentPosLegacy()
        {
            UIHelper.GetWindowPosLegacy(new WindowInteropHelper(this).Handle, out RECT rect);
            return rect;
        }

        public RECT WindowPosLegacy => getCurrentPosLegacy();
    }
}
