/*
 * Formats numbers as text with the current culture's number rules. It uses "N" by default, or "C"
 * without a currency symbol when the parameter is "currency" in any letter case. NaN floats and
 * doubles show "-", ints use default formatting, and other values pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VisualLibrary.Properties;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Отобрыжение числа в локальном формате.
    /// </summary>
    public class DigitsFormatViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The current culture's NumberFormat may be read-only, so a clone is changed instead;
            // the culture argument is not used.
            NumberFormatInfo info = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            info.CurrencySymbol = "";
            string format = "N";
            if (parameter != null && parameter.ToString().ToLowerInvariant() == "currency")
                format = "C";
            if (value is float)
            {
                var number = (float)value;
                if (float.IsNaN(number))
                    return "-";
                return number.ToString(format, info);
            }
            else if (value is double)
            {
                var number = (double)value;
                if (double.IsNaN(number)) 
                    return "-";
                return number.ToString(format, info);
            }
            else if (value is decimal)
            {
                return ((decimal)value).ToString(format, info);
            }
            else if (value is int)
            {
                // No format string is given here, so ints get no group separators, unlike "N".
                return ((int)value).ToString(info);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new ArgumentException();
        }
    }
}
