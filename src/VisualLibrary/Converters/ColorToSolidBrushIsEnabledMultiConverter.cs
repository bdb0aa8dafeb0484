/*
 * Builds a SolidColorBrush from a bound color and greys it out according to a bound enabled flag.
 * values[0] supplies the color, light gray when missing or not a Color, and values[1] supplies the
 * flag, true when missing. A false parameter reverses the rule, so the enabled state is greyed
 * instead.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace VisualLibrary.Converters
{
    public class ColorToSolidBrushIsEnabledMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            Color color = Colors.LightGray;

            Boolean isEnabled = true;
            Boolean reverseCondition = false;

            if (values.Length > 0 && values[0] is Color)
                color = (Color)values[0];

            if (values.Length > 1 && values[1] is Boolean)
                isEnabled = (Boolean)values[1];

            // The test below greys the color when isEnabled equals reverseCondition. With no
            // parameter, disabled means grey; with a false parameter, enabled means grey.
            if (parameter != null)
                if (!System.Convert.ToBoolean(parameter))
                    reverseCondition = true;

            /// TRUE = FALSE && isEnabled == reverseCondition
            /// TRUE = TRUE && isEnabled != reverseCondition
            if (
                ((!isEnabled) && !reverseCondition) ||
                ((isEnabled) && reverseCondition != false)
                )
                color = ToGrayscaleColor(color);

            return new SolidColorBrush(color);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static Color ToGrayscaleColor(Color color)
        {
            // Weighted luminance of 30% red, 59% green and 11% blue, truncated to a byte. For
            // example, pure red (255, 0, 0) gives 76.5, which becomes 76. Alpha is kept.
            Byte gray = (Byte)(color.R * 0.3 + color.G * 0.59 + color.B * 0.11);
            var newColor = Color.FromArgb(color.A, gray, gray, gray);
            return newColor;
        }
    }
}
