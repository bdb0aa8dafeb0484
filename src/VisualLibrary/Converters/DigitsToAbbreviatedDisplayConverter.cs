/*
 * Shortens large numbers by dividing by 1000 and appending a resource suffix, up to the fourth
 * suffix. By default it stops at the first division with a fractional result; the parameter "true"
 * allows fractions. Zero or unparsable input is returned unchanged.
 */
using System;
using System.Windows.Data;
using VisualLibrary.Properties;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Отображение числа в сокращенном виде.
    /// </summary>
    /// <example>
    /// 1000 => 1К
    /// 1500 => 1.5К
    /// 1 500 000 => 1.5М
    /// 10 => 10. (10 - меньше тысячи - не преобразуется)
    /// </example>
    public class DigitsToAbbreviatedDisplayConverter : IValueConverter
    {
        private static string[] _names = new[] { "", ResourcesOverall.K, ResourcesOverall.M, ResourcesOverall.B, ResourcesOverall.T };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var num = 0m;

            if (value is decimal)
                num = (decimal)value;
            else
                decimal.TryParse(value != null ? value.ToString() : "0", out num);

            if (num != 0)
            {
                bool isExceptZero = false;
                if (parameter != null)
                {
                    bool.TryParse(parameter.ToString(), out isExceptZero);
                }
                int i;
                // The check i + 1 < _names.Length caps i at 4. Negative numbers never reach 1000,
                // so they keep the empty suffix.
                for (i = 0; i + 1 < _names.Length && num >= 1000; i++)
                {
                    var n = num / 1000;
                    // Trace: without a parameter, 1500 divides to 1.5, which is not whole, so the
                    // result is "1500". With "true" it becomes "1.5" plus the K suffix. 3,000,000
                    // gives 3000 and then 3, so "3" plus the M suffix.
                    if (!isExceptZero && n - Math.Ceiling(n) != 0m)
                        break;
                    num = n;
                }
                return String.Format("{0}{1}", num, _names[i]);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new ArgumentException();
        }
    }
}
