/*
 * Negates a bool in both directions, so an inverted flag can bind two-way; the parameter is
 * ignored.
 */
using System;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class BoolToReverseConverter : IValueConverter
    {
        // "bool?" - возвращаемый результат: value=false => bool?=true;
        // value=true => bool?=false;  value=null => bool?=null;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that isn't a bool, such as a string, becomes null through the as cast, so
            // the result is null and nothing is thrown.
            bool? flag = value as bool?;
            return flag.HasValue ? !flag.GetValueOrDefault() : (bool?)null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? flag = value as bool?;
            return flag.HasValue ? !flag.GetValueOrDefault() : (bool?)null;
        }
    }
}
