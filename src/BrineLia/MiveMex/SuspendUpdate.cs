using System;
using System.Windows.Forms;

namespace BrineLia.MiveMex
{
    /// <summary>
    /// Stops and restarts the redrawing of a control by sending WM_SETREDRAW to its own window procedure.
    /// </summary>
    public static class SuspendUpdate
    {
        private const int WM_SETREDRAW = 0x000B;

        public static void Suspend(Control control)
        {
            SetRedraw(control, false);
        }

        public static void Resume(Control control)
        {
            SetRedraw(control, true);
            if (control.IsHandleCreated)
                control.Invalidate(true);
        }

        private static void SetRedraw(Control control, bool redraw)
        {
            if (!control.IsHandleCreated) return;
            Message message = Message.Create(control.Handle, WM_SETREDRAW, (IntPtr)(redraw ? 1 : 0), IntPtr.Zero);
            control.WindowTarget.OnMessage(ref message);
        }
    }
}
