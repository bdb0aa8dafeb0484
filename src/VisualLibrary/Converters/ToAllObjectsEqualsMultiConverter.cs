using System;
using System.Linq;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// True when all bound values are equal under the first value's Equals. A parameter of Boolean
    /// false inverts the result.
    /// </summary>
    public class ToAllObjectsEqualsMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If values are null, hold a single value, or are all null, the result is true. A mix
            // of null and non-null gives false.
            var result = ((values == null) || (values.Length == 1) || // if null or only one element => true
                          (values.All(v => v == null))) ? true : // if all elements null => true
                          (!values.All(v => v != null)) ? false : // if some elements null => false
                          values.Skip(1).All(v => v.Equals(values[0]));
            if ((parameter != null) && (parameter is Boolean) && (!(Boolean)parameter)) // inversion of operation
                result = !result;
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
