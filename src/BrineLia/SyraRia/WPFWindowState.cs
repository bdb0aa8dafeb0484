/*
 * Ties a WPF window to saved size, position and state settings. The factory creates an instance
 * that subscribes to the window's SourceInitialized, Closing and Closed events, so it must be
 * created before the window's native handle exists. Restoring then happens once the handle is
 * ready, followed by installing a message hook. The hook keeps three fields current (the last
 * restored rectangle in device pixels, its screen and the last show state), and Closing copies
 * them into Top, Left, Width, Height and State before calling Save. Sizes are converted between
 * WPF units and pixels with one factor taken from the primary screen's effective DPI.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace BrineLia.SyraRia
{
    /// <summary>
    /// Persists a WPF window's Top, Left, Width, Height and State through the base serializer.
    /// Restoring runs once from SourceInitialized, and saving runs from every Closing, the last of
    /// which is the real close.
    /// </summary>
    public class WPFWindowState : WindowStateSerializer
    {
        /// <summary>
        /// Initialize reads these to restore the window, and Window_Closing sets them just before
        /// Save. Top and Left hold pixel coordinates; Width and Height hold WPF units.
        /// </summary>
        public override Nullable<int> Top { get; protected set; }
        public override Nullable<int> Left { get; protected set; }
        public override Nullable<int> Height { get; protected set; }
        public override Nullable<int> Width { get; protected set; }
        public override Nullable<TypeState> State { get; protected set; }

        private IntPtr _handle = IntPtr.Zero;
        /// <summary>
        /// Cached native handle of the window; if WPF has not created one yet, EnsureHandle creates
        /// it. Once cached it is never read again from the window, so it stays available after
        /// Window_Closed clears _window.
        /// </summary>
        public IntPtr Handle 
        {
            get 
            {
                if (this._handle != IntPtr.Zero)
                {
                    return this._handle;
                }
                IntPtr handle = new WindowInteropHelper(_window).Handle;
                if (handle != IntPtr.Zero)
                {
                    this._handle = handle;
                }
                else
                {
                    this._handle = new WindowInteropHelper(_window).EnsureHandle();
                }
                return this._handle;
            }
        }

        private const int WM_EXITSIZEMOVE = 0x0232;
        protected const int WM_SIZE = 0x0005;

        /// <summary>
        /// 96 divided by the primary screen's horizontal effective DPI; dividing WPF units by it
        /// gives pixels. At 144 DPI it is about 0.667, so an 800-unit width becomes 1200 pixels.
        /// The same factor is used for every screen.
        /// </summary>
        private double ScaleFactor;

        private Window _window;

        private HwndSource m_source;

        /// <summary>
        /// When true, WM_SIZE moves a window that goes from maximized to normal back onto the last
        /// recorded restored rectangle.
        /// </summary>
        private bool _isSetPosMaximizeToNormal = true;
        public bool IsSetPosMaximizeToNormal 
        {
            get
            {
                return _isSetPosMaximizeToNormal;
            }
            set 
            {
                _isSetPosMaximizeToNormal = value;
            }
        }

        /// <summary>
        /// Last known restored rectangle in pixels, its screen and the last show state. Initialize
        /// sets them first; after that HandleMessages and Window_Closing update them.
        /// Window_Closing saves this rectangle even when the window is maximized or minimized.
        /// </summary>
        RECT Window_Last_Normal_Position;
        Screen Window_Last_Normal_Screen;
        ShowWindowState Window_Last_Normal_State;

        /// <summary>
        /// Private, so instances come only from AppendState. The flags go to the base class and are
        /// read back as IsResized, IsStateChanged and IsLocations. A null window throws before any
        /// event is subscribed.
        /// </summary>
        private WPFWindowState(Window window, 
            String regSubPath, 
            String prefixName,
            Boolean isResized = true,
            Boolean isStateChanged = true,
            Boolean isLocations = true)
            : base(regSubPath, prefixName, isResized, isStateChanged, isLocations)
        {
            if (window == null)
            {
                throw new Exception("Owner Window can not be null");
            }

            this._window = window;

            _window.SourceInitialized += new EventHandler
                (_window_SourceInitialized);

            _window.Closing += new System.ComponentModel.CancelEventHandler
                (Window_Closing);

            _window.Closed += new EventHandler(Window_Closed);

            // The primary screen's effective DPI sets ScaleFactor once for the lifetime of the
            // instance.
            uint xdpi = 0, ydpi = 0;
            ScreenExtensions.GetDpi(System.Windows.Forms.Screen.PrimaryScreen, DpiType.Effective, out xdpi, out ydpi);
            this.ScaleFactor = 96d / xdpi;
        }

        void _window_SourceInitialized(object sender, EventArgs e)
        {
            // Unsubscribes first, so the restore and the hook run only once per instance.
            // Initialize runs before the hook is added, so HandleMessages always finds the
            // last-normal fields already set.
            _window.SourceInitialized -= new EventHandler(_window_SourceInitialized);

            this.Initialize();

            this.m_source = HwndSource.FromHwnd(this.Handle);
            this.m_source.AddHook(new HwndSourceHook(this.HandleMessages));
        }

        /// <summary>
        /// Ininitialize Window Postion.
        /// </summary>
        void Initialize()
        {
            // Saved WPF sizes are applied first, so the pixel sizes w and h below are computed
            // from them.
            if (IsResized == true)
            {
                if (Width != null && Height != null)
                {
                    _window.Width = Width.Value;
                    _window.Height = Height.Value;
                }
            }

            // Pixel width comes from Width, then ActualWidth, then 800, each divided by
            // ScaleFactor. Height follows the same order, ending at 600.
            double w;
            double h;

            // Percent and Match of Entity Application
            if (!double.IsNaN(_window.Width) && !double.IsInfinity(_window.Width))
            {
                w = _window.Width / ScaleFactor;
            }
            else if (!double.IsNaN(_window.ActualWidth) && !double.IsInfinity(_window.ActualWidth))
            {
                w = _window.ActualWidth / ScaleFactor;
            }
            else
            {
                w = 800 / ScaleFactor; // Default value.
            }
            if (!double.IsNaN(_window.Height) && !double.IsInfinity(_window.Height))
            {
                h = _window.Height / ScaleFactor;
            }
            else if (!double.IsNaN(_window.ActualHeight) && !double.IsInfinity(_window.ActualHeight))
            {
                h = _window.ActualHeight / ScaleFactor;
            }
            else
            {
                h = 600 / ScaleFactor; // Default value.
            }

            // Reset Window's Original's state and position.
            WindowState old_ws = _window.WindowState;
            // The window is forced to Normal and to a Manual start location, so the bounds set
            // with SetWindowPos below are its restored bounds and are not replaced by WPF's
            // startup placement.
            if (this._window.WindowState != System.Windows.WindowState.Normal)
            {
                _window.WindowState = System.Windows.WindowState.Normal;
            }

            WindowStartupLocation old_wsl = _window.WindowStartupLocation;
            if (this._window.WindowStartupLocation != System.Windows.WindowStartupLocation.Manual)
            {
                this._window.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            }

            double t = 0;
            double l = 0;
            bool isFound = false;

            IntPtr Owner = new WindowInteropHelper(_window).Owner;
            WINDOWPLACEMENT Owner_Placement = new WINDOWPLACEMENT();
            Screen screen = System.Windows.Forms.Screen.PrimaryScreen;

            // Has Owner?
            if (Owner != IntPtr.Zero)
            {
                // With an owner, the owner's screen replaces the primary screen as the fallback,
                // and a hidden or minimized owner is asked to show normally without waiting.
                // Owner_Placement was read before that request, so it still holds the owner's old
                // state.
                screen = Screen.FromHandle(Owner);
                Owner_Placement = UIHelper.GetPlacement(Owner);
                if (Owner_Placement.showWindowState == ShowWindowState.Hide ||
                    Owner_Placement.showWindowState == ShowWindowState.Minimized)
                {
                    UIHelper.ShowWindowAsync(Owner, (int)ShowWindowState.Normal);
                }
            }

            if (IsLocations == true)
            {
                if (Top != null && Left != null)
                {
                    // The saved top-left is accepted only if a rectangle of the current pixel size
                    // placed there intersects some screen's working area. The first such screen
                    // becomes the target.
                    Rectangle window_rect = new Rectangle(
                        Left.Value, Top.Value, (int)w, (int)h);

                    for (int i = 0; i < System.Windows.Forms.Screen.AllScreens.Length; i++)
                    {
                        Rectangle screen_working_area = System.Windows.Forms.Screen.AllScreens[i].WorkingArea;
                        // Criterion is intersection in working area on each screen.
                        if (screen_working_area.IntersectsWith(window_rect) == true)
                        {
                            isFound = true;
                            t = Top.Value;
                            l = Left.Value;
                            screen = System.Windows.Forms.Screen.AllScreens[i];
                            break;
                        }
                    }
                }
            }

            // Fallback placement. For CenterOwner with an owner that is not maximized, the window
            // is centered on the owner's restored rectangle: owner Left 100 and Width 1000 with w
            // 400 give l = 100 + 500 - 200 = 400. Otherwise the window is centered on the chosen
            // screen.
            if (isFound == false)
            {
                bool isSetted = false;

                if (old_wsl == System.Windows.WindowStartupLocation.CenterOwner)
                {
                    if (Owner != IntPtr.Zero && Owner_Placement.showWindowState != ShowWindowState.Maximized)
                    {
                        l = (int)Math.Round(Owner_Placement.rcNormalPosition.Left +
                            Owner_Placement.rcNormalPosition.Width / 2d - w / 2d, 0);

                        t = (int)Math.Round(Owner_Placement.rcNormalPosition.Top +
                            Owner_Placement.rcNormalPosition.Height / 2d - h / 2d, 0);

                        isSetted = true;
                    }
                }

                if (!isSetted)
                {
                    // Centered position in current desktop.
                    l = UIHelper.GetDefaultLeftPosition(screen, w, PositionX.Center);
                    t = UIHelper.GetDefaultTopPosition(screen, h, PositionY.Center);
                }

                isFound = true;
            }

            // Only the left and top edges are clamped to the working area; the right and bottom
            // edges are not checked.
            if (l < screen.WorkingArea.Left)
            {
                l = screen.WorkingArea.Left;
            }

            if (t < screen.WorkingArea.Top)
            {
                t = screen.WorkingArea.Top;
            }

            // RECT takes left, top, right and bottom, so right and bottom are l + w and t + h.
            RECT r = new RECT((int)l, (int)t, (int)(l + w), (int)(t + h));

            // Recorded before SetWindowPos, so Window_Closing has a restored rectangle and screen
            // even if the window is never moved or resized.
            Window_Last_Normal_Position = r;
            Window_Last_Normal_Screen = screen;

            UIHelper.SetWindowPos(this.Handle, IntPtr.Zero, r.Left, r.Top, r.Width, r.Height,
                UIHelper.SetWindowPosFlags.NOZORDER | UIHelper.SetWindowPosFlags.NOACTIVATE |
                UIHelper.SetWindowPosFlags.DRAWFRAME | UIHelper.SetWindowPosFlags.NOOWNERZORDER);

            // Set window states, by States setting.
            if (IsStateChanged == true)
            {
                // A saved state takes priority over the window's original state, and the method
                // returns. Only Maximized is restored; a saved Minimized or Normal both give
                // Normal.
                if (State != null)
                {
                    WindowState ws = System.Windows.WindowState.Normal;
                    switch (State.Value)
                    {
                        case TypeState.Maximized:
                            ws = System.Windows.WindowState.Maximized;
                            Window_Last_Normal_State = ShowWindowState.Maximized;
                            break;
                        default:
                            ws = System.Windows.WindowState.Normal;
                            Window_Last_Normal_State = ShowWindowState.Normal;
                            break;
                    }

                    if (_window.WindowState != ws)
                    {
                        _window.WindowState = ws;
                    }

                    return;
                }
            }

            // Restore Original states after trying to location.
            if (_window.WindowState != old_ws)
            {
                // Reached only without a saved state: the state forced to Normal above is put
                // back, and Window_Last_Normal_State follows it. If the original state was Normal,
                // Window_Last_Normal_State keeps its default value.
                _window.WindowState = old_ws;

                switch (old_ws)
                {
                    case System.Windows.WindowState.Maximized:
                        Window_Last_Normal_State = ShowWindowState.Maximized;
                        break;
                    case System.Windows.WindowState.Minimized:
                        Window_Last_Normal_State = ShowWindowState.Minimized;
                        break;
                    default:
                        Window_Last_Normal_State = ShowWindowState.Normal;
                        break;
                }
            }
        }

        /// <summary>
        /// Hook on the window's message stream. It returns zero and never sets handled, so every
        /// message still reaches WPF.
        /// </summary>
        protected IntPtr HandleMessages(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            WINDOWPLACEMENT new_placement;

            switch (msg)
            {
                // On a resize or state change, a window whose last recorded state was Maximized
                // and is now Normal is sent back to the last restored rectangle asynchronously.
                // The new show state is then recorded for the next WM_SIZE.
                case WM_SIZE:
                    new_placement = UIHelper.GetPlacement(this.Handle);

                    if (IsSetPosMaximizeToNormal)
                    {
                        if (Window_Last_Normal_State == ShowWindowState.Maximized &&
                            new_placement.showWindowState == ShowWindowState.Normal)
                        {
                            UIHelper.SetWindowPos(this.Handle, IntPtr.Zero,
                                Window_Last_Normal_Position.Left, Window_Last_Normal_Position.Top,
                                Window_Last_Normal_Position.Width, Window_Last_Normal_Position.Height,
                                UIHelper.SetWindowPosFlags.NOZORDER | UIHelper.SetWindowPosFlags.NOACTIVATE |
                                UIHelper.SetWindowPosFlags.DRAWFRAME | UIHelper.SetWindowPosFlags.NOOWNERZORDER |
                                UIHelper.SetWindowPosFlags.ASYNCWINDOWPOS);
                        }
                    }
                    Window_Last_Normal_State = new_placement.showWindowState;

                    break;
                // At the end of a move or resize drag, the rectangle and screen of a normal window
                // are recorded.
                case WM_EXITSIZEMOVE:
                    new_placement = UIHelper.GetPlacement(this.Handle);
                    Screen new_screen = Screen.FromHandle(this.Handle);

                    if (new_placement.showWindowState == ShowWindowState.Normal)
                    {
                        RECT rect;
                        if (UIHelper.GetWindowPosLegacy(this.Handle, out rect))
                        {
                            Window_Last_Normal_Position = rect;
                            Window_Last_Normal_Screen = new_screen;
                        }
                    }
                    else if (new_placement.showWindowState == ShowWindowState.Maximized)
                    {
                        // Occured when maximized to another screen.
                        if (Window_Last_Normal_Screen.DeviceName != new_screen.DeviceName)
                        {
                            // A window maximized on a different screen from its recorded one gets
                            // a new restored rectangle of the same pixel size, centered on that
                            // screen. The helper results' offsets from the working area's top-left
                            // are divided by ScaleFactor. Example: with the working area at left
                            // 1920, a helper result of 2220 and ScaleFactor 0.5, left becomes 1920
                            // + 600 = 2520.
                            RECT normal = Window_Last_Normal_Position;

                            double left = UIHelper.GetDefaultLeftPosition(new_screen, normal.Width * ScaleFactor, PositionX.Center, true);
                            if (left < new_screen.WorkingArea.Left)
                            {
                                left = new_screen.WorkingArea.Left;
                            }

                            double top = UIHelper.GetDefaultTopPosition(new_screen, normal.Height * ScaleFactor, PositionY.Center, true);
                            if (top < new_screen.WorkingArea.Top)
                            {
                                top = new_screen.WorkingArea.Top;
                            }

                            left = new_screen.WorkingArea.Left + (int)((left - new_screen.WorkingArea.Left) / this.ScaleFactor);
                            top = new_screen.WorkingArea.Top + (int)((top - new_screen.WorkingArea.Top) / this.ScaleFactor);

                            Window_Last_Normal_Position = new RECT((int)left, (int)top, (int)left + normal.Width, (int)top + normal.Height);
                            Window_Last_Normal_Screen = new_screen;
                        }
                    }
                    break;
            }
            return IntPtr.Zero;
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // Both handlers are removed, so the instance no longer reacts to this window's Closing
            // or Closed events.
            _window.Closed -= new EventHandler(Window_Closed);
            _window.Closing -= new System.ComponentModel.CancelEventHandler(Window_Closing);

            // Unknown why set nulled to a C# event ? 
            //  With Debug it can be more far... 
            // Because a method call loop.
            // https://stackoverflow.com/questions/28885997/closed-event-reoccurring-in-wpf-window-unnecesarily/28886437#28886437
            _window = null;

            // Removed only now: another Closing handler may cancel the close, and the window then
            // keeps being tracked. Disposing cannot deliver further messages to HandleMessages.
            this.m_source.RemoveHook(new HwndSourceHook(this.HandleMessages));
            m_source.Dispose();
            m_source = null;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every Closing, including one that another handler later cancels, so the
            // settings are saved each time.
            WINDOWPLACEMENT placement = UIHelper.GetPlacement(this.Handle);

            Screen screen = System.Windows.Forms.Screen.FromHandle(this.Handle);

            // Only a normal window's current rectangle is taken. For a maximized or minimized
            // window, the last tracked restored rectangle is saved instead.
            if (placement.showWindowState == ShowWindowState.Normal)
            {
                RECT rect;
                if (UIHelper.GetWindowPosLegacy(this.Handle, out rect))
                {
                    Window_Last_Normal_Position = rect;
                    Window_Last_Normal_Screen = screen;
                }
            }

            Top = Window_Last_Normal_Position.Top;
            Left = Window_Last_Normal_Position.Left;
            if (IsResized == true)
            {
                // Converts pixels back to WPF units: 1200 pixels at a factor of about 0.667 gives
                // 800.
                Width = (int)(Window_Last_Normal_Position.Width * ScaleFactor);
                Height = (int)(Window_Last_Normal_Position.Height * ScaleFactor);
            }
            if (IsStateChanged == true)
            {
                switch (placement.showWindowState)
                {
                    case ShowWindowState.Minimized:
                        State = TypeState.Minimized;
                        break;
                    case ShowWindowState.Maximized:
                        State = TypeState.Maximized;
                        break;
                    default:
                        State = TypeState.Normal;
                        break;
                }
            }

            // Save the states.
            this.Save();
        }

        #region Constructor, Initialize method...

        /// <summary>
        /// Append State serialization settings to a System.Windows.Window
        /// This estabilish vital relation to HwndSource & Window (That is siginificant to achieve 
        /// genuine behavior). This method need callback method and windows event pair preparing.
        /// Remark that State settings is unstable, but Postion & Size stable.
        /// 
        /// If you have any problems ( etc Unreachable cause Be Taken ) plz delete files.
        /// Delete SyraRia_WSS files on AppDataloacl.
        /// </summary>
        public static WPFWindowState AppendState(
    Window owner, 
    String regSubPath, 
    String prefixName,
    Boolean isResized = true,
    Boolean isStateChanged = true,
    Boolean isLocations = true)
        {
            // The window's event subscriptions hold the instance, so it keeps working even if the
            // caller drops the returned reference.
            return new WPFWindowState(owner, regSubPath, prefixName, isResized, isStateChanged, isLocations);
        }

        #endregion

    }
}
