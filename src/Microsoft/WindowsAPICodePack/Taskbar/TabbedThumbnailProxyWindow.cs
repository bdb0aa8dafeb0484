using System;
using System.Windows;
using Forms = System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    /// <summary>
    /// Proxy window associated with a particular preview control.
    /// Owns the lifetime of a preview control's tab-preview/peek.
    /// </summary>
    internal sealed class TabbedThumbnailProxyWindow : Forms.Form, IDisposable
    {
        /// <summary>
        /// The title is copied only when non-empty; otherwise the form keeps its default Text.
        /// </summary>
        internal TabbedThumbnailProxyWindow(TabbedThumbnail preview)
        {
            TabbedThumbnail = preview;

            // Tiny, off-screen window
            Size = new System.Drawing.Size(1, 1);
            if (!string.IsNullOrEmpty(preview.Title))
            {
                Text = preview.Title;
            }

            if (preview.WindowsControl != null)
            {
                WindowsControl = preview.WindowsControl;
            }
        }

        /// <summary>
        /// The associated TabbedThumbnail component
        /// </summary>
        internal TabbedThumbnail TabbedThumbnail { get; private set; }

        /// <summary>
        /// The associated WindowsControl
        /// </summary>
        internal UIElement WindowsControl { get; private set; }

        /// <summary>
        /// The handle of the proxy window that passes window messages to the taskbar.
        /// </summary>
        internal IntPtr WindowToTellTaskbarAbout
        {
            get
            {
                // Reading Handle creates the native window if it does not exist yet.
                return Handle;
            }
        }

        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="m">The Windows Message to process.</param>
        protected override void WndProc(ref Forms.Message m)
        {

            // Stays false when there is no TabbedThumbnail (e.g. after Dispose), so every message
            // then goes to the default handler.
            bool determinedByTaskbar = false;
            // We first pass the message for taskbar to deal with.
            // This gives taskbar, if needed, a chance deal with a window message 
            // instead of us, for example DWM messages for thumbnails.
            if (TabbedThumbnail != null)
            {
                determinedByTaskbar = TaskbarWindowManager.DispatchMessage(ref m,
                    TabbedThumbnail.TaskbarWindow);
            }

            // We let the default WndProc handle the window destroy messages and the
            // system close command, so the window can respond to the taskbar closing it.
            if (m.Msg == 0x0002 /* WM_DESTROY */ ||
                m.Msg == 0x0082 /* WM_NCDESTROY */ ||
                m.Msg == 0x0112 /* WM_SYSCOMMAND */ && (int)m.WParam == 0xF060 /* SC_CLOSE */)
            {
                // Returning here keeps these messages from reaching base.WndProc a second time
                // below.
                base.WndProc(ref m);
                return; //Any processing is finished
            }

            // response to the message. Taskbar (above) or default
            if (!determinedByTaskbar)
            {
                base.WndProc(ref m);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Finalizer that ensures that resources are released.
        /// </summary>
        ~TabbedThumbnailProxyWindow()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes all managed and unmanaged resources used by this proxy window.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the resources used by this preview window.
        /// </summary>
        /// <param name="disposing">Indicates whether the method was called by the 
        /// Dispose or Finalizer method</param>
        protected override void Dispose(bool disposing)
        {
            // Managed references are touched only on explicit Dispose; on the finalizer path they
            // may already be finalized.
            if (disposing)
            {
                if (TabbedThumbnail != null)
                {
                    TabbedThumbnail.Dispose();
                }
                // Clearing the reference makes later messages skip taskbar dispatch.
                TabbedThumbnail = null;
                WindowsControl = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
