using System;
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>
    /// Encapsulates the event data associated with the ThumbnailButtonClicked event.
    /// </summary>
    public class ThumbnailButtonClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="windowHandle">Handle to the proxy window</param>
        /// <param name="button">Thumbnail button which was clicked</param>
        public ThumbnailButtonClickedEventArgs(IntPtr windowHandle, ThumbnailToolBarButton button)
        {
            // Handle-based preview: WindowsControl stays null, so consumers tell the two kinds
            // apart by which member is set.
            ThumbnailButton = button;
            WindowHandle = windowHandle;
            WindowsControl = null;
        }

        /// <summary>
        /// ThumbnailButtonClickedEventArgs constructor
        /// </summary>
        /// <param name="windowsControl">WPF UIelement control</param>
        /// <param name="button">Thumbnail button which was clicked</param>
        public ThumbnailButtonClickedEventArgs(UIElement windowsControl, ThumbnailToolBarButton button)
        {
            // WPF-control preview: WindowHandle is IntPtr.Zero and the clicked preview is
            // identified by WindowsControl instead.
            ThumbnailButton = button;
            WindowHandle = IntPtr.Zero;
            WindowsControl = windowsControl;
        }

        /// <summary>
        /// The handle of the preview window.
        /// </summary>
        public IntPtr WindowHandle { get; private set; }

        /// <summary>
        /// The preview control which was registered with the Taskbar.
        /// </summary>
        public UIElement WindowsControl { get; private set; }


        /// <summary>
        /// The thumbnail toolbar button that was clicked.
        /// </summary>
        public ThumbnailToolBarButton ThumbnailButton { get; private set; }


    }
}
