/*
 * Extends GroupBox with a right-hand header slot and optional drag resizing through up to four
 * named template buttons. Pressing one of those buttons records the control's current size and the
 * pointer position, then starts a global mouse hook. Each hooked mouse move recomputes Height or
 * Width from the pointer's offset, clamped to MinHeight/MaxHeight or MinWidth/MaxWidth, until a
 * left-button release stops the hook. Changing any resize property recomputes the two margin
 * outputs that leave room for the buttons. It also creates the hook while CanHeightResize or
 * CanWidthResize is true and releases it when both are false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using BrineLia;

namespace VisualLibrary.Controls
{
    [TemplatePart(Name = WidthResizeButtonRight, Type = typeof(Button))]
    [TemplatePart(Name = HeightResizeButtonBottom, Type = typeof(Button))]
    [TemplatePart(Name = WidthResizeButtonLeft, Type = typeof(Button))]
    [TemplatePart(Name = HeightResizeButtonTop, Type = typeof(Button))]
    public class GroupBoxExtControl : GroupBox
    {
        #region Кнопки ресайза
        /// <summary>
        /// These strings also serve as the switch labels in _resizeButton_PreviewMouseDown, so a
        /// template button's Name must match one exactly.
        /// </summary>
        private const string HeightResizeButtonTop = "PART_HeightResizeButtonTop";
        private const string HeightResizeButtonBottom = "PART_HeightResizeButtonBottom";
        private const string WidthResizeButtonLeft = "PART_WidthResizeButtonLeft";
        private const string WidthResizeButtonRight = "PART_WidthResizeButtonRight";
        #endregion

        #region Private
        /// <summary>
        /// Exists only while at least one resize flag is true; it is created unstarted and only
        /// runs during a drag.
        /// </summary>
        private MouseHookAction _mouseHook = null;

        private Button _heightResizeButtonTop = null;
        private Button _heightResizeButtonBottom = null;
        private Button _widthResizeButtonLeft = null;
        private Button _widthResizeButtonRight = null;

        /// <summary>
        /// Size captured when the drag starts. Every move computes the new size from this value
        /// rather than the current size, so successive moves don't add up.
        /// </summary>
        private double _actualHeight = 0.0;
        private double _actualWidth = 0.0;
        private EResizeType _actualResizeType = EResizeType.None;

        /// <summary>
        /// Screen pointer position at drag start; the hook callback subtracts it from each event's
        /// Position.
        /// </summary>
        POINT _startMousePoint;
        #endregion

        #region DependencyProperyty
        public static readonly DependencyProperty HeaderRightContentProperty =
            DependencyProperty.Register("HeaderRightContent", typeof(object), typeof(GroupBoxExtControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty HeaderLineThicknesProperty =
            DependencyProperty.Register("HeaderLineThicknes", typeof(Thickness), typeof(GroupBoxExtControl), new UIPropertyMetadata(new Thickness(0, 0, 0, 1)));

        public static readonly DependencyProperty HeaderRightContentTemplateProperty =
            DependencyProperty.Register("HeaderRightContentTemplate", typeof(DataTemplate), typeof(GroupBoxExtControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty HeaderRightContentTemplateSelectorProperty =
            DependencyProperty.Register("HeaderRightContentTemplateSelector", typeof(DataTemplateSelector), typeof(GroupBoxExtControl), new UIPropertyMetadata(null));


        /// <summary>
        /// Every resize-related property shares ResizePropertyChanged, so changing any one of them
        /// recomputes the margins and brings the hook in line with the flags.
        /// </summary>
        public static readonly DependencyProperty CanHeightResizeProperty =
            DependencyProperty.Register("CanHeightResize", typeof(bool), typeof(GroupBoxExtControl), new UIPropertyMetadata(false, ResizePropertyChanged));

        public static readonly DependencyProperty CanWidthResizeProperty =
            DependencyProperty.Register("CanWidthResize", typeof(bool), typeof(GroupBoxExtControl), new UIPropertyMetadata(false, ResizePropertyChanged));

        public static readonly DependencyProperty WidthButtonResizeProperty =
            DependencyProperty.Register("WidthButtonResize", typeof(double), typeof(GroupBoxExtControl), new UIPropertyMetadata(50.0, ResizePropertyChanged));

        public static readonly DependencyProperty HeightButtonResizeProperty =
            DependencyProperty.Register("HeightButtonResize", typeof(double), typeof(GroupBoxExtControl), new UIPropertyMetadata(10.0, ResizePropertyChanged));

        public static readonly DependencyProperty HeightResizeTypeProperty =
            DependencyProperty.Register("HeightResizeType", typeof(EHeightResizeType), typeof(GroupBoxExtControl), new UIPropertyMetadata(EHeightResizeType.Top, ResizePropertyChanged));

        public static readonly DependencyProperty WidthResizeTypeProperty =
            DependencyProperty.Register("WidthResizeType", typeof(EWidthResizeType), typeof(GroupBoxExtControl), new UIPropertyMetadata(EWidthResizeType.Left, ResizePropertyChanged));

        /// <summary>
        /// Runs on changes to the six resize properties. It recomputes the margins, then releases
        /// the hook when both flags are false or creates one when either is true and none exists
        /// yet.
        /// </summary>
        private static void ResizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GroupBoxExtControl groupBoxExtControl = d as GroupBoxExtControl;
            if (groupBoxExtControl != null)
            {
                groupBoxExtControl.CalcMarginsWithResize();
                if (groupBoxExtControl.CanHeightResize == false && groupBoxExtControl.CanWidthResize == false)
                {
                    if (groupBoxExtControl._mouseHook != null)
                    {
                        // Stops the hook, unsubscribes and drops the reference, so turning a flag
                        // back on builds a new hook.
                        groupBoxExtControl._mouseHook.stop();
                        groupBoxExtControl._mouseHook.MouseAction -= groupBoxExtControl._mouseHook_MouseAction;
                        groupBoxExtControl._mouseHook = null;
                    }
                }
                else
                {
                    if (groupBoxExtControl._mouseHook == null)
                    {
                        // Created but not started; StartResize starts it when a button is pressed.
                        groupBoxExtControl._mouseHook = new MouseHookAction();
                        groupBoxExtControl._mouseHook.MouseAction += groupBoxExtControl._mouseHook_MouseAction;
                    }
                }
            }
        }

        public static readonly DependencyProperty LeftRightLineThicknessProperty =
            DependencyProperty.Register("LeftRightLineThickness", typeof(Thickness), typeof(GroupBoxExtControl), new UIPropertyMetadata(new Thickness(0, 0, 1, 0)));

        /// <summary>
        /// ActualMarginPanel and ActualMarginContent are outputs that CalcMarginsWithResize writes
        /// through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty ActualMarginPanelProperty =
            DependencyProperty.Register("ActualMarginPanel", typeof(Thickness), typeof(GroupBoxExtControl), new UIPropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty ActualMarginContentProperty =
            DependencyProperty.Register("ActualMarginContent", typeof(Thickness), typeof(GroupBoxExtControl), new UIPropertyMetadata(new Thickness(0)));
        #endregion

        #region Properties
        public object HeaderRightContent
        {
            get { return GetValue(HeaderRightContentProperty); }
            set { SetValue(HeaderRightContentProperty, value); }
        }

        public Thickness HeaderLineThicknes
        {
            get { return (Thickness)GetValue(HeaderLineThicknesProperty); }
            set { SetValue(HeaderLineThicknesProperty, value); }
        }

        public DataTemplate HeaderRightContentTemplate
        {
            get { return (DataTemplate)GetValue(HeaderRightContentTemplateProperty); }
            set { SetValue(HeaderRightContentTemplateProperty, value); }
        }

        public DataTemplateSelector HeaderRightContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(HeaderRightContentTemplateSelectorProperty); }
            set { SetValue(HeaderRightContentTemplateSelectorProperty, value); }
        }

        public bool CanHeightResize
        {
            get { return (bool)GetValue(CanHeightResizeProperty); }
            set { SetValue(CanHeightResizeProperty, value); }
        }

        public bool CanWidthResize
        {
            get { return (bool)GetValue(CanWidthResizeProperty); }
            set { SetValue(CanWidthResizeProperty, value); }
        }

        public double WidthButtonResize
        {
            get { return (double)GetValue(WidthButtonResizeProperty); }
            set { SetValue(WidthButtonResizeProperty, value); }
        }

        public double HeightButtonResize
        {
            get { return (double)GetValue(HeightButtonResizeProperty); }
            set { SetValue(HeightButtonResizeProperty, value); }
        }

        public EHeightResizeType HeightResizeType
        {
            get { return (EHeightResizeType)GetValue(HeightResizeTypeProperty); }
            set { SetValue(HeightResizeTypeProperty, value); }
        }

        public EWidthResizeType WidthResizeType
        {
            get { return (EWidthResizeType)GetValue(WidthResizeTypeProperty); }
            set { SetValue(WidthResizeTypeProperty, value); }
        }

        public Thickness LeftRightLineThickness
        {
            get { return (Thickness)GetValue(LeftRightLineThicknessProperty); }
            set { SetValue(LeftRightLineThicknessProperty, value); }
        }

        public Thickness ActualMarginPanel
        {
            get { return (Thickness)GetValue(ActualMarginPanelProperty); }
            set { SetValue(ActualMarginPanelProperty, value); }
        }

        public Thickness ActualMarginContent
        {
            get { return (Thickness)GetValue(ActualMarginContentProperty); }
            set { SetValue(ActualMarginContentProperty, value); }
        }
        #endregion

        #region constructors
        public GroupBoxExtControl()
            : this(true)
        {
        }

        /// <summary>
        /// Uses the same guarded default-style-key override as the other controls: only the first
        /// instance performs the OverrideMetadata call.
        /// </summary>
        public GroupBoxExtControl(bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata pm = FrameworkElement.DefaultStyleKeyProperty.GetMetadata(typeof(GroupBoxExtControl));
                if (pm.DefaultValue == null || !pm.DefaultValue.Equals(typeof(GroupBoxExtControl)))
                {
                    FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupBoxExtControl), new FrameworkPropertyMetadata(typeof(GroupBoxExtControl)));
                }
            }
        }
        #endregion

        #region Override method
        /// <summary>
        /// Each missing part leaves its field null and no handler is attached, so that edge simply
        /// can't be dragged. All four buttons share one handler, which tells them apart by Name.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _heightResizeButtonTop = Template.FindName(HeightResizeButtonTop, this) as Button;
            if (_heightResizeButtonTop != null)
            {
                _heightResizeButtonTop.PreviewMouseDown += _resizeButton_PreviewMouseDown;
            }

            _widthResizeButtonLeft = Template.FindName(WidthResizeButtonLeft, this) as Button;
            if (_widthResizeButtonLeft != null)
            {
                _widthResizeButtonLeft.PreviewMouseDown += _resizeButton_PreviewMouseDown;
            }

            _widthResizeButtonRight = Template.FindName(WidthResizeButtonRight, this) as Button;
            if (_widthResizeButtonRight != null)
            {
                _widthResizeButtonRight.PreviewMouseDown += _resizeButton_PreviewMouseDown;
            }

            _heightResizeButtonBottom = Template.FindName(HeightResizeButtonBottom, this) as Button;
            if (_heightResizeButtonBottom != null)
            {
                _heightResizeButtonBottom.PreviewMouseDown += _resizeButton_PreviewMouseDown;
            }

            
        }
        #endregion

        #region resized
        /// <summary>
        /// Relies on _mouseHook being non-null, which ResizePropertyChanged provides while
        /// CanHeightResize or CanWidthResize is true. The size and start point must be captured
        /// before the hook starts, because the first move reads them.
        /// </summary>
        private void StartResize(EResizeType type)
        {
            _actualResizeType = type;

            _actualHeight = this.ActualHeight;
            _actualWidth = this.ActualWidth;

            _startMousePoint = MouseHook.GetMousePosition();

            _mouseHook.Start(false);
        }
        
        /// <summary>
        /// Both the width and the height branches take their centre from HeightButtonResize.
        /// Example: HeightButtonResize 10, BorderThickness.Top 1 and Padding.Top 2 give top = 5 -
        /// 0.5 = 4.5 and contentTop = 5 + 5 - 2 = 8. With Padding.Top 12, contentTop would be -2
        /// and is clamped to 0.
        /// </summary>
        private void CalcMarginsWithResize() 
        {
            double left = 0.0;
            double top = 0.0;
            double right = 0.0;
            double bottom = 0.0;

            double contentLeft = 0.0;
            double contentTop = 0.0;
            double contentRight = 0.0;
            double contentBottom = 0.0;

            if (CanWidthResize)
            {
                var center = HeightButtonResize / 2;

                if (WidthResizeType == EWidthResizeType.Left || WidthResizeType == EWidthResizeType.All)
                {
                    // The panel is inset by half the button size less half the border thickness on
                    // that side.
                    left = center - BorderThickness.Left/2;

                    // The content sits 5 units past the centre, minus the padding already applied,
                    // and never goes below 0.
                    contentLeft = center + 5 - Padding.Left;
                    if (contentLeft < 0)
                    {
                        contentLeft = 0;
                    }
                }
                if (WidthResizeType == EWidthResizeType.Right || WidthResizeType == EWidthResizeType.All)
                {
                    right = center - BorderThickness.Right / 2;

                    contentRight = center + 5 - Padding.Right;
                    if (contentRight < 0)
                    {
                        contentRight = 0;
                    }
                }
            }
            // Top, Bottom and All add room at the edges they resize, as the width cases do.
            if (CanHeightResize)
            {
                var center = HeightButtonResize / 2;

                if (HeightResizeType == EHeightResizeType.Top || HeightResizeType == EHeightResizeType.All)
                {
                    top = center - BorderThickness.Top / 2;

                    contentTop = center + 5 - Padding.Top;
                    if (contentTop < 0)
                    {
                        contentTop = 0;
                    }
                }

                if (HeightResizeType == EHeightResizeType.Bottom || HeightResizeType == EHeightResizeType.All)
                {
                    bottom = center - BorderThickness.Bottom / 2;

                    contentBottom = center + 5 - Padding.Bottom;
                    if (contentBottom < 0)
                    {
                        contentBottom = 0;
                    }
                }
            }

            Thickness margin = new Thickness(left, top, right, bottom);
            // Writes only on a real change, to avoid needless property-change notifications.
            // SetCurrentValue keeps any binding on the property.
            if (!Equals(ActualMarginPanel, margin))
            {
                SetCurrentValue(GroupBoxExtControl.ActualMarginPanelProperty, margin);
            }
            margin = new Thickness(contentLeft, contentTop, contentRight, contentBottom);
            if (!Equals(ActualMarginContent, margin))
            {
                SetCurrentValue(GroupBoxExtControl.ActualMarginContentProperty, margin);
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// PreviewMouseDown tunnels before the Button processes the click. Only a single
        /// left-button press starts a drag; a double click (ClickCount 2) is ignored.
        /// </summary>
        private void _resizeButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Button resizeButton = sender as Button;
            if (resizeButton != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 1)
                {
                    // A button whose Name matches none of the part names starts nothing.
                    switch (resizeButton.Name)
                    {
                        case HeightResizeButtonTop:
                            StartResize(EResizeType.Top);
                            break;
                        case WidthResizeButtonLeft:
                            StartResize(EResizeType.Left);
                            break;
                        case WidthResizeButtonRight:
                            StartResize(EResizeType.Right);
                            break;
                        case HeightResizeButtonBottom:
                            StartResize(EResizeType.Bottom);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called by the hook for every mouse message. A left-button release ends the drag, and a
        /// move resizes according to _actualResizeType. Any other message is ignored, and moves do
        /// nothing while the type is None.
        /// </summary>
        private void _mouseHook_MouseAction(object sender, MouseHookEventArgs e)
        {
            if (e.Msg == MouseMessages.WM_LBUTTONUP)
            {
                _actualResizeType = EResizeType.None;
                _mouseHook.stop();
            }
            else if (e.Msg == MouseMessages.WM_MOUSEMOVE)
            {
                if (_actualResizeType == EResizeType.Top || _actualResizeType == EResizeType.Bottom)
                {
                    double minHeight = this.MinHeight;
                    // NaN or infinite limits are replaced: the minimum becomes 0 and the maximum
                    // becomes double.MaxValue.
                    if (double.IsNaN(minHeight) || double.IsInfinity(minHeight))
                    {
                        minHeight = 0;
                    }
                    double maxHeight = this.MaxHeight;
                    if (double.IsNaN(maxHeight) || double.IsInfinity(maxHeight))
                    {
                        maxHeight = double.MaxValue;
                    }

                    double sizeHeight = 0;
                    // Dragging the top edge upward grows the control. Example: start Y 300,
                    // current Y 280 and start height 200 give 220, while dragging the bottom edge
                    // the same way would give 180.
                    sizeHeight = _actualHeight + (_actualResizeType == EResizeType.Top ? _startMousePoint.Y - e.Position.Y : e.Position.Y - _startMousePoint.Y);
                    // The result is clamped into the minimum to maximum range; a negative result
                    // becomes the minimum.
                    if (sizeHeight < minHeight)
                    {
                        sizeHeight = minHeight;
                    }
                    else if (sizeHeight > maxHeight)
                    {
                        sizeHeight = maxHeight;
                    }

                    SetCurrentValue(GroupBoxExtControl.HeightProperty, sizeHeight);
                }
                else if (_actualResizeType == EResizeType.Left || _actualResizeType == EResizeType.Right)
                {
                    double minWidth = this.MinWidth;
                    if (double.IsNaN(minWidth) || double.IsInfinity(minWidth))
                    {
                        minWidth = 0;
                    }
                    double maxWidth = this.MaxWidth;
                    if (double.IsNaN(maxWidth) || double.IsInfinity(maxWidth))
                    {
                        maxWidth = double.MaxValue;
                    }

                    double sizeWidth = 0;
                    // Dragging the left edge leftward grows the control. Example: start X 100,
                    // current X 70 and start width 300 give 330.
                    sizeWidth = _actualWidth + (_actualResizeType == EResizeType.Left ? _startMousePoint.X - e.Position.X : e.Position.X - _startMousePoint.X);
                    if (sizeWidth < minWidth)
                    {
                        sizeWidth = minWidth;
                    }
                    else if (sizeWidth > maxWidth)
                    {
                        sizeWidth = maxWidth;
                    }

                    // SetCurrentValue keeps any binding on Width while the drag overrides the
                    // value.
                    SetCurrentValue(GroupBoxExtControl.WidthProperty, sizeWidth);
                }
            }
        }
        #endregion
    }
}
