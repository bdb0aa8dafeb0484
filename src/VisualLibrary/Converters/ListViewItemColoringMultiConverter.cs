/*
 * Chooses an alternating row color for a ListViewItem from its position in the ListView that holds
 * it. The values must contain exactly one ListView and one ListViewItem, or Single throws. Any
 * Color or SolidColorBrush values, taken in order, supply the odd-row color and then the even-row
 * color.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace VisualLibrary.Converters
{
    public class ListViewItemColoringMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var lv = values.Single(o => o is ListView) as ListView;
            var lvi = values.Single(o => o is ListViewItem) as ListViewItem;

            // A true parameter returns a SolidColorBrush; otherwise a plain Color is returned.
            Boolean isBrushRequired = parameter != null && System.Convert.ToBoolean(parameter);
            var colors = values.Where(v => (v is Color) || (v is SolidColorBrush))
                    .Select(v => (v is Color) ? (Color)v : ((SolidColorBrush)v).Color)
                    .ToArray();

            // Indexes start at zero, so the first row (0) counts as even and gets the second
            // color, transparent by default. Row 1 gets the first color, light gray by default. An
            // item that is not found gives -1, and since -1 % 2 is -1, it counts as odd.
            var evenItemsColor = colors.Length > 1 ? colors[1] : Colors.Transparent;
            var oddItemsColor = colors.Length > 0 ? colors[0] : Colors.LightGray;
            var itemIndex = lv.Items.IndexOf(lvi.Content);
            var itemColor = (itemIndex % 2 != 0) ? oddItemsColor : evenItemsColor;

            if (!isBrushRequired)
                return itemColor;

            return new SolidColorBrush(itemColor);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
