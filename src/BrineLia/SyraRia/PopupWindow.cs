/*
 * Hosts a given element in a borderless, topmost, transparent window that stays out of the taskbar
 * and is opened and closed by switching its Visibility. The constructor places the window far
 * off-screen, can call Show so a native handle exists, and then hides it. SetPosition moves the
 * window by passing that handle to SetWindowPos, so it has no effect until the window has been
 * shown at least once.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace BrineLia.SyraRia
{
    public class PopupWindow : PerMonitorDPIWindow
    {
        public bool IsOpen 
        {
            get
            {
                return Visibility == Visibility.Visible;
            }
            set
            {
                // Visibility is written only on a real change; false maps to Hidden, not
                // Collapsed.
                if (IsOpen != value)
                {
                    Visibility = value ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        public PopupWindow(UIElement content, bool show = true, SizeToContent sizeToContent = SizeToContent.Height)
        {
            ResizeMode = ResizeMode.NoResize;

            SizeToContent = sizeToContent;

            ShowInTaskbar = false;
            Topmost = true;
            WindowStyle = WindowStyle.None;

            // Transparent acces to WPF controls 
            AllowsTransparency = true;
            Background = Brushes.Transparent;

            // Distribute if any mode are Stretch
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;

            // Add as logical child
            Content = content;

            // Not visible position
            Top = Left = Int32.MinValue;

            if (show)
            {
                Show();
            }

            IsOpen = false;
        }

        public void SetPosition(System.Drawing.Point location)  
	    {
            var hwndSource = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this);
            // A window that was never shown has no HwndSource yet, so the move is skipped.
            if (hwndSource != null)
            {
                SetWindowPos(hwndSource.Handle, System.IntPtr.Zero, location.X, location.Y, WindowPosLegacy.Width, WindowPosLegacy.Height, SetWindowPosFlags.ASYNCWINDOWPOS);
            }
        }
    }
}
