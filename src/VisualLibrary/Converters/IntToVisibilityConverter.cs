/*
 * Turns an int into Visibility by testing it against the binding parameter: an inclusive range
 * "a:b", a list "a|b|c", or a single number. A negative number shows the element for every value
 * except its absolute value. It follows the same reset-then-test sequence as the double version
 * but has no '>' or '<' rules. The derived class collapses instead of hiding.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class IntToVisibilityConverter : IValueConverter
    {
        protected Visibility False { get; set; }
        protected Visibility True { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                // Reset on each call so an inversion made for a negative parameter doesn't stick
                // to later calls.
                SetValue();

                if (parameter != null)
                {
                    int num = 0;

                    // "-5:-1" still splits cleanly on ':' and shows -5 through -1. Bounds are
                    // inclusive and may be reversed, and a failed left bound falls through to the
                    // final False.
                    if (parameter.ToString().Split(':').Length == 2)
                    {
                        string[] range = parameter.ToString().Split(':');
                        if (int.TryParse(range[0], out num))
                        {
                            int j;
                            if (!int.TryParse(range[1], out j))
                                return False;

                            return ((int)value <= Math.Max(num, j)) && ((int)value >= Math.Min(num, j)) ? True : False;

                        }
                    }
                    else if (parameter.ToString().Split('|').Length >= 2)
                    {
                        // Any unparsable entry, including the empty one left by a trailing '|',
                        // returns False.
                        int[] numArray = new int[parameter.ToString().Split('|').Length];
                        string[] strArray = parameter.ToString().Split('|');

                        for (int i = 0; i < strArray.Length; i++)
                        {
                            if (int.TryParse(strArray[i], out num))
                                numArray[i] = num;
                            else
                                return False;
                        }
                        return numArray.Contains((int)value) ? True : False;
                    }
                    else if (int.TryParse(parameter.ToString(), out num))
                    {
                        // "-0" parses to 0, so zero can't be written as an inverted rule; "0"
                        // shows the element only for value 0.
                        if (num < 0)
                            InvertValue();

                        return (int)value == Math.Abs(num) ? True : False;
                    }
                }

                return False;
            }
            else
                throw new ArgumentException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true.
            if (value is Visibility)
                return (Visibility)value == Visibility.Visible;
            else
                throw new ArgumentException();
        }

        protected virtual void SetValue()
        {
            False = Visibility.Hidden;
            True = Visibility.Visible;
        }

        protected virtual void InvertValue()
        {
            False = Visibility.Visible;
            True = Visibility.Hidden;
        }
    }

    public class IntToCollapsedConverter : IntToVisibilityConverter
    {
        protected override void SetValue()
        {
            False = Visibility.Collapsed;
            True = Visibility.Visible;
        }

        protected override void InvertValue()
        {
            False = Visibility.Visible;
            True = Visibility.Collapsed;
        }
    }
}
