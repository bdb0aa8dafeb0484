/*
 * Returns the width a FrameworkElement wants when given unlimited space, or 0.0 for anything else;
 * back conversion throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Вычисление необходимой ширины для контретной конфигурации.
    /// </summary>
    public class DesiredWidthFromFrameworkElementConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FrameworkElement elem = value as FrameworkElement;
            if (elem != null)
            {
                // Infinite size lets the element report its natural width. Measure also updates
                // the element's own DesiredSize.
                elem.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                double ret = elem.DesiredSize.Width;
                return ret;
            }
            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new ArgumentException();
        }
    }
}
