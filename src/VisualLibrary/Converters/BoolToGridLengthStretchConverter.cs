/*
 * Sizes a grid row or column from a bool: true gives one star, which takes the leftover space, and
 * false gives Auto. A false parameter swaps the two.
 */
using System.Windows;

namespace VisualLibrary.Converters
{
    public class BoolToGridLengthStretchConverter : BoolToBaseConverter<GridLength>
    {
        protected override void SetValue()
        {
            False = GridLength.Auto;
            True = new GridLength(1.0, GridUnitType.Star);
        }

        protected override void InvertValue()
        {
            False = new GridLength(1.0, GridUnitType.Star);
            True = GridLength.Auto;
        }
    }
}
