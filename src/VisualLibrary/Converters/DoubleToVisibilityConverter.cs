/*
 * Turns a double into Visibility by testing it against a rule in the binding parameter: ">n",
 * "<n", an inclusive range "a:b", a list "a|b|c", or a single number. A negative number means the
 * element shows unless the value equals its absolute value. SetValue resets the True/False pair on
 * every call, so an inversion made by one call never leaks into the next. The derived class
 * collapses instead of hiding.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class DoubleToVisibilityConverter : IValueConverter
    {
        protected Visibility False { get; set; }
        protected Visibility True { get; set; }

        public object Convert(object value, 
                                Type targetType, 
                                object parameter, 
                                System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                // Reset first, because the negative-number case below inverts the pair, and
                // without the reset later calls would stay inverted.
                SetValue();

                if (parameter != null)
                {
                    double num = 0;

                    // Rules are tried in this order and the first matching separator wins. ">5"
                    // splits into an empty string and "5", and only the right part is read, so any
                    // text before the separator is ignored. Parsing uses the current culture, not
                    // the culture argument.
                    if (parameter.ToString().Split('>').Length == 2)
                    {
                        string[] range = parameter.ToString().Split('>');
                        if (double.TryParse(range[1], out num))
                        {
                            return ((double)value > num) ? True : False;
                        }
                    }
                    else if (parameter.ToString().Split('<').Length == 2)
                    {
                        string[] range = parameter.ToString().Split('<');
                        if (double.TryParse(range[1], out num))
                        {
                            return ((double)value < num) ? True : False;
                        }
                    }
                    else if (parameter.ToString().Split(':').Length == 2)
                    {
                        // Bounds are inclusive and may come in either order: "8:2" and "2:8" both
                        // show 2 through 8. An unreadable left bound falls through to the final
                        // return False.
                        string[] range = parameter.ToString().Split(':');
                        if (double.TryParse(range[0], out num))
                        {
                            double j;
                            if (!double.TryParse(range[1], out j))
                                return False;

                            return ((double)value <= Math.Max(num, j)) && ((double)value >= Math.Min(num, j)) ? True : False;

                        }
                    }
                    else if (parameter.ToString().Split('|').Length >= 2)
                    {
                        // Every entry must parse or the rule yields False. A trailing '|' leaves
                        // an empty entry, so "1|2|" always hides. Matching uses exact double
                        // equality.
                        double[] numArray = new double[parameter.ToString().Split('|').Length];
                        string[] strArray = parameter.ToString().Split('|');

                        for (int i = 0; i < strArray.Length; i++)
                        {
                            if (double.TryParse(strArray[i], out num))
                                numArray[i] = num;
                            else
                                return False;
                        }
                        return numArray.Contains((double)value) ? True : False;
                    }
                    else if (double.TryParse(parameter.ToString(), out num))
                    {
                        // "-3" inverts the pair, so the element shows for every value except 3,
                        // while "3" shows it only for 3.
                        if (num < 0)
                            InvertValue();

                        return (double)value == Math.Abs(num) ? True : False;
                    }
                }

                // Reached with a null parameter or one no rule could read.
                return False;
            }
            else
                throw new ArgumentException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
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

    public class DoubleToCollapsedConverter : DoubleToVisibilityConverter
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
