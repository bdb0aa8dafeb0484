/*
 * Swaps Hidden for Collapsed in the all-true visibility converter, so a failed test removes the
 * element from layout instead of keeping its space.
 */
using System.Windows;

namespace VisualLibrary.Converters
{
    public class BoolsAllToCollapsedConverter : BoolsAllToVisibilityConverter
    {
        protected override void SetValue()
        {
            this.False = Visibility.Collapsed;
            this.True = Visibility.Visible;
        }

        protected override void InvertValue()
        {
            this.False = Visibility.Visible;
            this.True = Visibility.Collapsed;
        }
    }
}
