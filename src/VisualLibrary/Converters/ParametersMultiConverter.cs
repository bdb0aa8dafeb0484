/*
 * Hands all bound values on as a single object array, so several bindings can travel as one
 * parameter. Clone returns a shallow copy of the array, so later changes to the array passed in do
 * not alter the result.
 */
using System;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class ParametersMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
