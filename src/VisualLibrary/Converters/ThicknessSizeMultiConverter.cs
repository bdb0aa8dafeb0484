using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Converts one, two or four doubles into a thickness.
    /// </summary>
    public class ThicknessSizeMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts one, two or four doubles into a thickness.
        /// </summary>
        /// <param name="values">One value for all sides, two values for horizontal and vertical sides, or four values for left, top, right and bottom.</param>
        /// <param name="targetType">An object.</param>
        /// <param name="parameter">An object</param>
        /// <param name="culture">An object</param>
        /// <returns>The resulting thickness; zero on every side for any other number of values.</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Double left = 0;
            Double top = 0;
            Double right = 0;
            Double bottom = 0;

            // One value fills all sides, two give horizontal then vertical, and four give left,
            // top, right, bottom. Three or more than four values give a zero thickness.
            if (values != null && values.Any() && values.Count() <= 4 && values.Count() != 3)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            // Each value must be boxed as a Double; an int or a string throws an
                            // invalid cast.
                            left = (Double)values[i];
                            // With four values, the first sets only the left side.
                            if (values.Count() > 2)
                                break;
                            right = (Double)values[i];
                            if (values.Length == 1)
                                top = bottom = (Double)values[i];
                            break;
                        case 1:
                            top = (Double)values[i];
                            if (values.Length == 2)
                                bottom = (Double)values[i];
                            break;
                        case 2:
                            right = (Double)values[i];
                            break;
                        case 3:
                            bottom = (Double)values[i];
                            break;
                    }
                }
            }

            return new Thickness(left, top, right, bottom);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always returns four values, whatever number was bound.
            var thickness = (Thickness)value;
            return new object[] { thickness.Left, thickness.Top, thickness.Right, thickness.Bottom };
        }
    }
}
