/*
 * Returns true when every bound value is true, or, with a false Boolean parameter, when every
 * value is false. Any non-Boolean value makes the result false.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class BoolsToBoolMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.All(v => v is System.Boolean))
            {
                // An empty array makes All true in either branch. A parameter that is not a
                // Boolean, such as the text "False", skips both branches and yields false.
                if (parameter == null || (parameter is System.Boolean) && (System.Boolean)parameter)
                    return values.All(v => (System.Boolean)v);
                else if (parameter != null && (parameter is System.Boolean) && ((System.Boolean)parameter) == false)
                    return values.All(v => !((System.Boolean)v));
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
