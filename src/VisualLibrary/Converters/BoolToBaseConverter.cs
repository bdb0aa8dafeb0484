/*
 * Maps a bool to one of two values of type T and back for WPF bindings. Subclasses fill True and
 * False in SetValue, and InvertValue swaps them when the binding parameter converts to false. Each
 * call resets the pair first, so an inversion made by one call never carries into the next.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    //
    // Конвертеры значений свойств
    //

    public abstract class BoolToBaseConverter<T> : IValueConverter
    {
        protected abstract void SetValue();
        protected abstract void InvertValue();

        protected T False { get; set; }
        protected T True { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                SetValue();

                // A string parameter such as "False" converts normally, but text that isn't a
                // boolean makes System.Convert.ToBoolean throw.
                if (parameter != null && !System.Convert.ToBoolean(parameter))
                {
                    InvertValue();
                }

                return ((bool)value) ? True : False;
            }
            else
                throw new ArgumentException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is T)
            {
                SetValue();

                if (parameter != null && !System.Convert.ToBoolean(parameter))
                {
                    InvertValue();
                }

                // Only a value equal to True gives true; any other T, including values outside the
                // pair, gives false.
                return value.Equals(True);
            }
            else
                throw new ArgumentException();
        }
    }
}
