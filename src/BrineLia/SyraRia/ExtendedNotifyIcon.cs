/*
 * Wraps a Windows Forms tray icon, forwards its mouse moves and clicks as parameterless events,
 * and builds a MouseLeave event from a timer. Each MouseMove records the cursor position and
 * starts the timer; a tick that finds the cursor moved from that point raises MouseLeave and stops
 * the timer. A supplied WPF element is hosted in a PopupWindow that opens on a move over the icon,
 * is placed by GetWindowPosition and closes on leave, with syncPopup guarding each access to it.
 * Dispose closes the popup before disposing the icon and timer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Windows;

namespace BrineLia.SyraRia
{
    public class ExtendedNotifyIcon : IDisposable
    {
        public NotifyIcon targetNotifyIcon;
        /// <summary>
        /// Cursor position at the last MouseMove over the icon; each timer tick compares the
        /// current cursor against it.
        /// </summary>
        System.Drawing.Point notifyIconMousePosition;
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that created
        /// it; its interval is the leave delay.
        /// </summary>
        System.Windows.Forms.Timer delayMouseLeaveEventTimer;

        public delegate void MouseLeaveHandler();
        /// <summary>
        /// Raised from the timer tick rather than by the tray icon, at most once per run of the
        /// timer because the tick stops it.
        /// </summary>
        public event MouseLeaveHandler MouseLeave;

        public delegate void MouseMoveHandler();
        public event MouseMoveHandler MouseMove;

        /// <summary>
        /// Stays null when no tooltip element is given, and Dispose sets it back to null.
        /// </summary>
        private PopupWindow IconPopup { get; set; }
        private object syncPopup = new object();

        public delegate void MouseClickHandler();
        public event MouseClickHandler MouseClick;

        public ExtendedNotifyIcon(int millisecondsToDelayMouseLeaveEvent, UIElement ToolTipControl = null)
        {
            targetNotifyIcon = new NotifyIcon();

            targetNotifyIcon.Visible = true;
            targetNotifyIcon.MouseMove += targetNotifyIcon_MouseMove;

            delayMouseLeaveEventTimer = new System.Windows.Forms.Timer();
            delayMouseLeaveEventTimer.Tick += delayMouseLeaveEventTimer_Tick;
            // Windows Forms rejects an interval below 1 with ArgumentOutOfRangeException.
            delayMouseLeaveEventTimer.Interval = millisecondsToDelayMouseLeaveEvent;

            if (ToolTipControl != null)
            {
                lock (syncPopup)
                {
                    IconPopup = new PopupWindow(ToolTipControl, true, SizeToContent.Height);
                    IconPopup.Width = 400;
                }
            }

            targetNotifyIcon.MouseClick += targetNotifyIcon_MouseClick;
        }

        void targetNotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseClick != null)
                MouseClick.Invoke();
        }

        public ExtendedNotifyIcon()
            : this(1000)
        {
        }

        public void StartMouseLeaveTimer()
        {
            delayMouseLeaveEventTimer.Start();
        }

        /// <summary>
        /// Cancels only the pending tick; the next MouseMove over the icon starts the timer again.
        /// </summary>
        public void StopMouseLeaveEventFromFiring()
        {
            delayMouseLeaveEventTimer.Stop();
        }

        public void targetNotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            //Keep track of when the mouse enters the area for the MouseLeave
            lock (syncPopup)
            {
                // Opens the popup only while it is closed, so further moves over the icon do not
                // move it; its size is read after opening and passed to GetWindowPosition.
                if (IconPopup != null && !IconPopup.IsOpen)
                {
                    IconPopup.IsOpen = true;
                    RECT popWindowRectInfo = IconPopup.getCurrentPosLegacy();
                    var popUpWindowPoint = GetWindowPosition(popWindowRectInfo.Width, IconPopup.getCurrentPosLegacy().Height);
                    IconPopup.SetPosition(popUpWindowPoint);
                }
            }
            notifyIconMousePosition = Control.MousePosition;

            if (MouseMove != null)
                MouseMove.Invoke();

            // Starting on every move keeps ticks coming while the cursor rests on the icon; a tick
            // with an unchanged position does nothing.
            delayMouseLeaveEventTimer.Start();
        }

        public enum TaskBarAlignment
        {
            Top,
            Right,
            Left,
            Bottom
        };

        void delayMouseLeaveEventTimer_Tick(object sender, EventArgs e)
        {

            //If the mouse is no longer inside the NotifyIcon, raise the MouseLeave event and disable the timer.
            if (notifyIconMousePosition != Control.MousePosition)
            {
                // A change of even one pixel counts as leaving, since moves still over the icon
                // refresh the recorded position first.
                if (MouseLeave != null)
                    MouseLeave.Invoke();
                delayMouseLeaveEventTimer.Stop();
                lock (syncPopup)
                {
                    if (IconPopup != null && IconPopup.IsOpen)
                    {
                        IconPopup.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the working-area origin of the screen under the cursor, or of the primary
        /// screen when isMouseLocation is false, and returns that origin unchanged if no screen
        /// contains it.
        /// </summary>
        public static System.Drawing.Point GetWindowPosition(int width, int height, bool isMouseLocation = true)
        {
            var mLocation = System.Windows.Forms.Cursor.Position;

            var location = isMouseLocation ?
                System.Windows.Forms.Screen.AllScreens.SingleOrDefault(s => s.Bounds.Contains(mLocation.X, mLocation.Y)).WorkingArea.Location :
                                             System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Location;

            var screenParams = System.Windows.Forms.Screen.AllScreens.SingleOrDefault(s => s.Bounds.Contains(location.X, location.Y));

            int x;
            int y;
            ExtendedNotifyIcon.TaskBarAlignment alignment;
            if (screenParams != null)
            {
                // That origin lies inside its own working area, so this normally picks the
                // bottom-right corner with a 10-pixel margin: for a 1920x1040 working area at 0,0
                // and a 400x300 window, x is 1510 and y is 730.
                x = screenParams.WorkingArea.Contains(location) || location.X + width / 2 + 10 >= screenParams.WorkingArea.X + screenParams.WorkingArea.Width
                    ? screenParams.WorkingArea.X + screenParams.WorkingArea.Width - width - 10
                    : location.X - width / 2;
                y = screenParams.WorkingArea.Contains(location) || location.Y + height / 2 + 10 >= screenParams.WorkingArea.Y + screenParams.WorkingArea.Height
                    ? screenParams.WorkingArea.Y + screenParams.WorkingArea.Height - height - 10
                    : location.Y - height / 2;


                alignment = ExtendedNotifyIcon.TaskBarAlignment.Bottom;
                // Screen bounds are the same as the working area!
                //This means the task bar is hidden!
                var screenBounds = screenParams.Bounds;
                // With no room taken by a taskbar, the edge is guessed from the cursor: the
                // lower-right quarter gives Bottom or Right, whichever edge is closer, the
                // upper-right gives Top, and the left half gives Left.
                if (screenBounds.Height == screenParams.WorkingArea.Height &&
                    screenBounds.Width == screenParams.WorkingArea.Width)
                {
                    if (mLocation.X > screenParams.WorkingArea.X + screenParams.WorkingArea.Width / 2) // Check on Vertical Axis
                    {
                        if (mLocation.Y > screenParams.WorkingArea.Y + screenParams.WorkingArea.Height / 2)
                        {
                            if ((screenParams.WorkingArea.Y + screenParams.WorkingArea.Height - mLocation.Y) < (screenParams.WorkingArea.X + screenParams.WorkingArea.Width - mLocation.X))
                                alignment = ExtendedNotifyIcon.TaskBarAlignment.Bottom;
                            else
                                alignment = ExtendedNotifyIcon.TaskBarAlignment.Right;
                        }
                        else
                            alignment = ExtendedNotifyIcon.TaskBarAlignment.Top;
                    }
                    else
                        alignment = ExtendedNotifyIcon.TaskBarAlignment.Left;
                }
                else if (screenBounds.X == screenParams.WorkingArea.X &&
                    screenBounds.Y == screenParams.WorkingArea.Y &&
                    screenBounds.Width == screenParams.WorkingArea.Width)
                {
                    // Same left, top and width means only the height shrank, taken as Bottom; same
                    // left and top with a narrower area means Right; a shifted left edge means
                    // Left; otherwise Top.
                    alignment = ExtendedNotifyIcon.TaskBarAlignment.Bottom;
                }
                else if (screenBounds.X == screenParams.WorkingArea.X &&
                    screenBounds.Y == screenParams.WorkingArea.Y)
                {
                    alignment = ExtendedNotifyIcon.TaskBarAlignment.Right;
                }
                else if (screenBounds.X != screenParams.WorkingArea.X)
                {
                    alignment = ExtendedNotifyIcon.TaskBarAlignment.Left;
                }
                else
                {
                    alignment = ExtendedNotifyIcon.TaskBarAlignment.Top;
                }
                // Each case sets one coordinate flush to that edge and keeps the other from the
                // corner; if the cursor falls inside the window's span on that axis, the window
                // moves 20 pixels past the cursor. With Bottom, a 1040-high working area and a
                // 300-high window give y 740, and a cursor at y 900 moves it to 580.
                switch (alignment)
                {
                    case ExtendedNotifyIcon.TaskBarAlignment.Bottom:
                        y = screenParams.WorkingArea.Y + screenParams.WorkingArea.Height - height;
                        if (y < mLocation.Y && y + height > mLocation.Y)
                            y = mLocation.Y - height - 20;
                        location = new System.Drawing.Point(x, y);
                        break;
                    case ExtendedNotifyIcon.TaskBarAlignment.Right:
                        x = screenParams.WorkingArea.X + screenParams.WorkingArea.Width - width;
                        if (x < mLocation.X && x + width > mLocation.X)
                            x = mLocation.X - width - 20;
                        location = new System.Drawing.Point(x, y);
                        break;
                    case ExtendedNotifyIcon.TaskBarAlignment.Left:
                        x = screenParams.WorkingArea.X;
                        if (x < mLocation.X && x + width > mLocation.X)
                            x = mLocation.X + 20;
                        location = new System.Drawing.Point(x, y);
                        break;
                    case ExtendedNotifyIcon.TaskBarAlignment.Top:
                        y = screenParams.WorkingArea.Y;
                        if (y < mLocation.Y && y + height > mLocation.Y)
                            y = mLocation.Y + 20;
                        location = new System.Drawing.Point(x, y);
                        break;
                    default:
                        break;
                }
            }

            return location;
        }
        /// <summary>
        /// Releases all resources used by this control.
        /// </summary>
        ~ExtendedNotifyIcon()
        {
            // Passes false, so only the disposed flag is set; the finalizer leaves the popup, icon
            // and timer alone.
            Dispose(false);
        }

        /// <summary>
        /// A second call finds the popup null and the flag set, so it does nothing more.
        /// </summary>
        public void Dispose()
        {
            lock (syncPopup)
            {
                if (IconPopup != null)
                {
                    IconPopup.IsOpen = false;
                    IconPopup.Close();
                    IconPopup = null;
                }
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool _IsDisposed = false;

        /// <summary>
        /// The flag makes repeated calls return at once; it is set even when IsDisposing is false.
        /// </summary>
        protected virtual void Dispose(bool IsDisposing)
        {
            if (_IsDisposed)
                return;
            if (IsDisposing)
            {
                // Disposing the NotifyIcon removes it from the tray; the leave timer stops with it.
                targetNotifyIcon.Dispose();
                delayMouseLeaveEventTimer.Dispose();
            }

            _IsDisposed = true;
        }
    }

}
