/*
 * Maps a bool to Visibility through the base converter's reset-then-invert sequence. By default
 * true shows the element and false hides it while keeping its layout space.
 */
using System.Windows;

namespace VisualLibrary.Converters
{
    public class BoolToVisibilityConverter : BoolToBaseConverter<Visibility>
    {
        protected override void SetValue()
        {
            False = Visibility.Hidden;
            True = Visibility.Visible;
        }
        protected override void InvertValue()
        {
            False = Visibility.Visible;
            True = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Same mapping, but Collapsed gives up the element's layout space instead of keeping it.
    /// </summary>
    public class BoolToCollapsedConverter : BoolToVisibilityConverter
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
