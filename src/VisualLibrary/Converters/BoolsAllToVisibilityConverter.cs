/*
 * Maps a multi-binding of booleans to a Visibility: Visible when every value is true and Hidden
 * otherwise, and a false converter parameter swaps the two. Convert resets the pair through
 * SetValue on each call before InvertValue may flip it, so no setting carries over from one call
 * to the next. Subclasses override both hooks to choose other output values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class BoolsAllToVisibilityConverter : IMultiValueConverter
    {
        protected Visibility False { get; set; }
        protected Visibility True { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            this.SetValue();
            // A string parameter must read as a boolean such as "False"; other text makes
            // Convert.ToBoolean throw.
            if (parameter != null)
                if (!System.Convert.ToBoolean(parameter))
                    this.InvertValue();

            // If any value is not a Boolean, such as an unset binding, the True value is returned
            // without testing. An empty array counts as all true.
            if (values.All(v => v is System.Boolean))
                return values.All(v => (System.Boolean)v) ? True : False;
            return True;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        protected virtual void SetValue()
        {
            this.False = Visibility.Hidden;
            this.True = Visibility.Visible;
        }

        protected virtual void InvertValue()
        {
            this.False = Visibility.Visible;
            this.True = Visibility.Hidden;
        }
    }
}
