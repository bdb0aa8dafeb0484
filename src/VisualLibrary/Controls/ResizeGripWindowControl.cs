/*
 * Lets the user resize the host window by dragging this grip. Mouse down finds the window, stores
 * its size and the pointer's screen position, and captures the mouse. Each move adds the drag
 * offset to the stored size, clamps it, and applies it. Mouse up ends the drag and releases
 * capture.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VisualLibrary.Controls;

public class ResizeGripWindowControl : ResizeGrip
{
    private bool _isDown;
    private double _actualHeight;
    private double _actualWidth;
    private Window? _wnd;
    private Point _startPoint;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);

        if (_wnd is null)
            _wnd = Window.GetWindow(this);

        if (_wnd is not null)
        {
            // The size at drag start is the base for every later move, so a sequence of moves
            // never adds up offsets.
            _actualHeight = _wnd.ActualHeight;
            _actualWidth = _wnd.ActualWidth;
            Mouse.Capture(this);
            // Screen coordinates keep the offset valid while the grip moves along with the growing
            // window.
            _startPoint = PointToScreen(e.GetPosition(this));
            _isDown = true;
        }
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        if (_wnd is not null)
        {
            _isDown = false;
            Mouse.Capture(null);
        }

        base.OnMouseUp(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (_isDown)
        {
            var point = PointToScreen(e.GetPosition(this));
            // For example, a width of 400 and a pointer moved 50 pixels right gives 450.
            var newWidth = _actualWidth + (point.X - _startPoint.X);
            var newHeight = _actualHeight + (point.Y - _startPoint.Y);

            // Датчики достижения границ
            var minWidth = !double.IsNaN(_wnd!.MinWidth) && !double.IsInfinity(_wnd.MinWidth) ? _wnd.MinWidth : 1;
            // A NaN or infinite limit falls back to 1 for a minimum and to double.MaxValue for a
            // maximum.
            var maxWidth = !double.IsNaN(_wnd.MaxWidth) && !double.IsInfinity(_wnd.MaxWidth) ? _wnd.MaxWidth : double.MaxValue;
            var minHeight = !double.IsNaN(_wnd.MinHeight) && !double.IsInfinity(_wnd.MinHeight) ? _wnd.MinHeight : 1;
            var maxHeight = !double.IsNaN(_wnd.MaxHeight) && !double.IsInfinity(_wnd.MaxHeight) ? _wnd.MaxHeight : double.MaxValue;

            if (newWidth < minWidth)
                newWidth = minWidth;
            if (newWidth > maxWidth)
                newWidth = maxWidth;
            if (newHeight < minHeight)
                newHeight = minHeight;
            if (newHeight > maxHeight)
                newHeight = maxHeight;

            // SetCurrentValue changes the size without removing any binding on Width or Height.
            _wnd.SetCurrentValue(WidthProperty, newWidth);
            _wnd.SetCurrentValue(HeightProperty, newHeight);
        }

        base.OnMouseMove(e);
    }
}
