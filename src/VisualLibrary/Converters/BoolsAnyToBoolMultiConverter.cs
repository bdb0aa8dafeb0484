/*
 * Returns true when at least one bound value is true, or, with a false Boolean parameter, when at
 * least one is false. Any non-Boolean value makes the result false.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class BoolsAnyToBoolMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.All(v => v is System.Boolean))
            {
                // A parameter that is neither null nor a Boolean, such as the string "False",
                // matches neither branch and falls through to false. An empty array also gives
                // false, since Any finds nothing.
                if (parameter == null || (parameter is System.Boolean) && (System.Boolean)parameter)
                    return values.Any(v => (System.Boolean)v);
                else if (parameter != null && (parameter is System.Boolean) && ((System.Boolean)parameter) == false)
                    return values.Any(v => !((System.Boolean)v));
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
