/*
 * Extension methods that move colors and brushes between the System.Drawing (GDI+) and
 * System.Windows.Media (WPF) types by copying the alpha, red, green and blue bytes one to one. The
 * brush methods convert the color first if needed and then wrap it in a new solid or linear
 * gradient brush. The mixed-type overloads are therefore a color conversion followed by the
 * matching ToBrush overload.
 */
using System.Linq;
using Color = System.Windows.Media.Color;
using Brush = System.Drawing.Brush;
using Point = System.Windows.Point;

namespace BrineLia
{
    /// <summary>
    /// Colors converters helper.
    /// </summary>
    public static class ColorConverters
    {
        #region Public Methods

        /// <summary>
        /// Converts Drawing.Color to Windows.Media.Color.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns>
        /// Media color Windows&apos;s format.
        /// </returns>
        public static Color ToMediaColor(this System.Drawing.Color color)
        {
            // All four channels are copied byte for byte, so alpha survives: an ARGB of (128, 255,
            // 0, 0) comes out as the same four bytes in the other type.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static System.Drawing.Color ToDrawingColor(this Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Each call allocates a new GDI+ SolidBrush and nothing is cached, so repeated calls give
        /// separate brush objects.
        /// </summary>
        public static Brush ToBrush(this System.Drawing.Color color)
        {
            return new System.Drawing.SolidBrush(color);
        }

        public static System.Windows.Media.Brush ToBrush(this Color color)
        {
            return new System.Windows.Media.SolidColorBrush(color);
        }

        public static System.Windows.Media.Brush ToMediaBrush(this System.Drawing.Color color)
        {
            // Converts to a Media color first, which then binds to the Media ToBrush overload and
            // yields a SolidColorBrush.
            return ToMediaColor(color).ToBrush();
        }

        public static System.Windows.Media.Brush ToMediaBrush(this System.Drawing.SolidBrush solidBrush)
        {
            return ToMediaColor(solidBrush.Color).ToBrush();
        }

        public static Brush ToDrawingBrush(this Color color)
        {
            return ToDrawingColor(color).ToBrush();
        }

        public static Brush ToDrawingBrush(this System.Windows.Media.SolidColorBrush solidBrush)
        {
            return ToDrawingColor(solidBrush.Color).ToBrush();
        }

        public static Brush ToLinearBrush(this System.Drawing.Color colorFrom, System.Drawing.Color colorTo, System.Drawing.Point pointFrom, System.Drawing.Point pointTo)
        {
            return new System.Drawing.Drawing2D.LinearGradientBrush(pointFrom, pointTo, colorFrom, colorTo);
        }

        public static System.Windows.Media.Brush ToLinearBrush(this Color colorFrom, Color colorTo, Point pointFrom, Point pointTo)
        {
            return new System.Windows.Media.LinearGradientBrush(colorFrom, colorTo, pointFrom, pointTo);
        }

        public static Brush ToDrawingLinearBrush(this System.Windows.Media.LinearGradientBrush brush)
        {
            // Coordinates are cast to int, which truncates toward zero, so a StartPoint of (10.7,
            // 3.2) becomes (10, 3). Only the colors of the first and last gradient stops are used,
            // so middle stops and all stop offsets are dropped. First() throws
            // InvalidOperationException when GradientStops is empty.
            return new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Point((int)brush.StartPoint.X, (int)brush.StartPoint.Y), new System.Drawing.Point((int)brush.EndPoint.X, (int)brush.EndPoint.Y), brush.GradientStops.First().Color.ToDrawingColor(), brush.GradientStops.Last().Color.ToDrawingColor());
        }
        #endregion
    }
}
