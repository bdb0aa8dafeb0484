/*
 * Maps a number to one of two values of type T by its sign, with subclasses supplying Positive and
 * Negative. The value is read as text and parsed as decimal. A parameter that converts to false
 * swaps the two results.
 */
using System;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Отображение числа в зависимости от знака.
    /// </summary>
    public abstract class DigitsSignToTConverter<T> : IValueConverter
    {
        public abstract T Positive { get; set; }

        public abstract T Negative { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isInvert = false;
            if (parameter != null)
            {
                // System.Convert.ToBoolean accepts bools, numbers and "True"/"False" text, and
                // other text throws FormatException. So "False" or 0 inverts the result.
                if (!System.Convert.ToBoolean(parameter))
                {
                    isInvert = true;
                }
            }
            decimal number = 0;
            // A null value or unparsable text leaves 0. Zero, like any non-negative value, counts
            // as Positive.
            decimal.TryParse(value?.ToString(), out number);
            if (isInvert)
            {
                return number >= 0 ? Negative : Positive;
            }
            return number >= 0 ? Positive : Negative;
       }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new ArgumentException();
        }
    }
}
