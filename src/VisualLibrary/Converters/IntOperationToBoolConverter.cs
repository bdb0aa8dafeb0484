/*
 * Turns an int into a bool by comparing it with a number or list in the binding parameter. Each
 * subclass picks the comparison through Operation. A list "a|b|c" supports only membership tests,
 * while a single number supports every comparison. The conversion works one way only.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public abstract class IntOperationToBoolConverter : IValueConverter
    {
        protected enum EOperation { Equals, NotEquals, More, MoreEquals, Less, LessEquals }
        protected abstract EOperation Operation { get; }

        public object Convert(object value, 
                                Type targetType, 
                                object parameter, 
                                System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                if (parameter != null)
                {
                    int num = 0;

                    // A list is any parameter with at least one '|'. Every entry must parse as an
                    // int, or the result is false.
                    if (parameter.ToString().Split('|').Length >= 2)
                    {
                        int[] numArray = new int[parameter.ToString().Split('|').Length];
                        string[] strArray = parameter.ToString().Split('|');

                        for (int i = 0; i < strArray.Length; i++)
                        {
                            if (int.TryParse(strArray[i], out num))
                                numArray[i] = num;
                            else
                                return false;
                        }

                        // Only Equals and NotEquals have a meaning for lists, so More, Less and
                        // the other orderings always give false here. For NotEquals, "1|2" with
                        // value 3 gives true.
                        switch (Operation)
                        {
                            case EOperation.NotEquals: return !numArray.Contains((int)value);
                            case EOperation.Equals: return numArray.Contains((int)value);
                        }

                        return false;
                    }
                    else if (int.TryParse(parameter.ToString(), out num))
                    {
                        // Equals has no case in this switch and falls through to the equality test
                        // after it. With IntMoreEqualsToBoolConverter, parameter "5" and value 5
                        // give true.
                        switch (Operation)
                        {
                            case EOperation.NotEquals: return (int)value != num;
                            case EOperation.More: return (int)value > num;
                            case EOperation.MoreEquals: return (int)value >= num;
                            case EOperation.Less: return (int)value < num;
                            case EOperation.LessEquals: return (int)value <= num;
                        }

                        return (int)value == num;
                    }
                }

                // A null or unparsable parameter gives false for every operation, NotEquals
                // included.
                return false;
            }
            else
                throw new ArgumentException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack always throws, so bindings using these converters must stay one-way.
            throw new ArgumentException();
        }
    }

    public class IntEqualsToBoolConverter : IntOperationToBoolConverter
    {
        protected override EOperation Operation { get { return EOperation.Equals; } }
    }

    public class IntNotEqualsToBoolConverter : IntOperationToBoolConverter
    {
        protected override EOperation Operation { get { return EOperation.NotEquals; } }
    }

    public class IntMoreToBoolConverter : IntOperationToBoolConverter
    {
        protected override EOperation Operation { get { return EOperation.More; } }
    }

    public class IntMoreEqualsToBoolConverter : IntOperationToBoolConverter
    {
        protected override EOperation Operation { get { return EOperation.MoreEquals; } }
    }

    public class IntLessToBoolConverter : IntOperationToBoolConverter
    {
        protected override EOperation Operation { get { return EOperation.Less; } }
    }

    public class IntLessEqualsToBoolConverter : IntOperationToBoolConverter
    {
        protected override EOperation Operation { get { return EOperation.LessEquals; } }
    }
}
