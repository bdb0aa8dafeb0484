/*
 * Maps whether a bound object implements ITabControlLeftSeparator to Visible, and otherwise to
 * Hidden, or to Collapsed in the derived class. Each call sets the True and False pair through
 * SetValue, then swaps the pair through InvertValue when the parameter converts to false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VisualLibrary.Controls.TabControlExt
{
    public class ObjectTabControlLeftSeparatorToVisibilityConverter : IValueConverter
    {
        protected Visibility False { get; set; }

        protected Visibility True { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Resetting on every call stops an inverted pair left over from an earlier call from
            // leaking into this one, because both properties live on the shared converter
            // instance.
            SetValue();

            if (parameter != null && !System.Convert.ToBoolean(parameter))
            {
                InvertValue();
            }

            return value is ITabControlLeftSeparator ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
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

    /// <summary>
    /// This class changes only the hidden state to Collapsed, so the item gives up its layout
    /// space.
    /// </summary>
    public class ObjectTabControlLeftSeparatorToCollapsedConverter : ObjectTabControlLeftSeparatorToVisibilityConverter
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
