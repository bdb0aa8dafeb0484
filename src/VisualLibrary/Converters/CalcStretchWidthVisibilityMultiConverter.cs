/*
 * Shows an element only when enough width is left: the first bound value minus all the others must
 * reach the threshold given as the parameter. Otherwise the element gets the state from
 * GetInVisibleState, which is Hidden here and Collapsed in the derived class.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class CalcStretchWidthVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double threshold = 0;
            if (parameter != null)
            {
                // An unparsable parameter leaves the threshold at 0, since TryParse writes 0 when
                // it fails.
                double.TryParse(parameter.ToString(), out threshold);
            }

            Visibility visibility = GetInVisibleState();

            // With fewer than two values there is nothing to subtract, so the element stays
            // invisible.
            if (values.Length >= 2)
            {
                var doubles = new double[values.Length];
                bool canCalc = true;
                double remainder = 0;
                for (int i = 0; i < values.Length; i++)
                {
                    // Any value whose text is not a number stops the loop and keeps the element
                    // invisible.
                    if (!double.TryParse(values[i].ToString(), out doubles[i]))
                    {
                        canCalc = false;
                        break;
                    }

                    if (i == 0)
                    {
                        remainder = doubles[i];
                    }
                    else
                    {
                        remainder -= doubles[i];
                    }
                }

                // For example, the values 300, 120 and 80 with parameter 50 leave 300 - 120 - 80 =
                // 100, which is at least 50, so the result is Visible.
                if (canCalc && remainder >= threshold)
                {
                    visibility = Visibility.Visible;
                }
            }

            return visibility;
        }

        public virtual Visibility GetInVisibleState()
        {
            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class CalcStretchWidthCollapsedMultiConverter : CalcStretchWidthVisibilityMultiConverter
    {
        public override Visibility GetInVisibleState()
        {
            return Visibility.Collapsed;
        }
    }
}
