/*
 * Sets the base class's True and False values to Visible and Collapsed, or the reverse in
 * InvertValue.
 */
using System.Windows;

namespace VisualLibrary.Converters
{
    public class ObjectNullToCollapsedConverter : ObjectNullToVisibilityConverter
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
