/*
 * Returns true when the bound object implements ITabControlLeftSeparator; a parameter that
 * converts to false inverts this, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VisualLibrary.Controls.TabControlExt
{
    public class ObjectTabControlLeftSeparatorToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter string such as "False" flips the result, while a non-boolean string
            // makes System.Convert.ToBoolean throw.
            if (parameter != null && !System.Convert.ToBoolean(parameter))
            {
                return !(value is ITabControlLeftSeparator);
            }

            return value is ITabControlLeftSeparator;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new ArgumentException();
        }
    }
}
