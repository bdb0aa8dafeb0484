/*
 * Shows the element when the bound value is non-null and hides it, keeping its space, when the
 * value is null. A parameter converting to false swaps the two, so null shows. Any value type is
 * accepted.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class ObjectNullToVisibilityConverter : IValueConverter
    {
        protected Visibility False { get; set; }
        protected Visibility True { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SetValue();

            if (parameter != null && !System.Convert.ToBoolean(parameter))
            {
                    InvertValue();
            }

            return ((value != null)) ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: ConvertBack always throws.
            throw new ArgumentException();
        }

        protected virtual void SetValue()
        {
            False = Visibility.Hidden;
            True = Visibility.Visible;
        }

        protected virtual void InvertValue()
        {
            False = Visibility.Visible;
            True = Visibility.Hidden;
        }
    }
}
