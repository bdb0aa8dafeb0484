/*
 * Turns a bool into a Thickness read from the converter parameter. The parameter holds two margins
 * separated by ':', ';', '|' or '&': the first is used for false and the second for true. Each
 * margin uses the usual Thickness shorthand of one, two or four comma-separated numbers. Without a
 * parameter both margins are zero, and a value that is not a bool throws.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Boolean to Thickness converter.
    /// </summary>
    /// <example>
    /// <Setter Property="Margin" Value="{Binding IsComplect,Converter={StaticResource BoolToMarginConverter},ConverterParameter='5|0'}" />
    /// <Setter Property="Margin" Value="{Binding IsComplect,Converter={StaticResource BoolToMarginConverter},ConverterParameter='20,0,0,0|0'}" />
    /// </example>
    public class BoolToMarginConverter : IValueConverter
    {
        public BoolToMarginConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                var trueMargin = new Thickness(0);
                var falseMargin = new Thickness(0);
                if (parameter != null)
                {
                    string[] str = parameter.ToString().Split(new[] { ':', ';', '|', '&' });
                    // "5|0" splits into two parts, while "5" or "5|0|1" throws ArgumentException.
                    if (str.Length != 2)
                        throw new ArgumentException("parameter not correct");
                    falseMargin = ParseMargin(str[0]);
                    trueMargin = ParseMargin(str[1]);
                }
                return (bool)value ? trueMargin : falseMargin;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// One number fills all four sides. Two numbers give left/right, then top/bottom. Four give
        /// left, top, right, bottom. Three numbers, or more than four, leave a zero Thickness.
        /// Numbers are read with double.Parse in the current culture, which throws on bad text.
        /// Example: "20,0" yields (20,0,20,0).
        /// </summary>
        private Thickness ParseMargin(string str)
        {
            string[] arr = str.Split(new[] { ',' });
            double l = 0, t = 0, r = 0, b = 0;
            // Split always returns at least one element, so an empty string passes this check and
            // then fails in double.Parse.
            if (arr.Any() && arr.Length <= 4 && arr.Length != 3)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            l = double.Parse(arr[i]);
                            if (arr.Length <= 2)
                            {
                                r = double.Parse(arr[i]);
                            }
                            if (arr.Length == 1)
                            {
                                t = b = double.Parse(arr[i]);
                            }
                            break;
                        case 1:
                            t = double.Parse(arr[i]);
                            if (arr.Length == 2)
                            {
                                b = double.Parse(arr[i]);
                            }
                            break;
                        case 2:
                            r = double.Parse(arr[i]);
                            break;
                        case 3:
                            b = double.Parse(arr[i]);
                            break;
                    }
                }
            }
            return new Thickness(l, t, r, b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new ArgumentException();
        }
    }
}
