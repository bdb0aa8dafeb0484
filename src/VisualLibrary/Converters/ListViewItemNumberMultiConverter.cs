/*
 * Gives the one-based row number of a ListViewItem by looking up the item's content in its
 * ListView's Items. The values must contain exactly one of each.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class ListViewItemNumberMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var lv = values.Single(o => o is ListView) as ListView;
            var lvi = values.Single(o => o is ListViewItem) as ListViewItem;
            // With duplicate content, IndexOf finds the first match, so repeated items share that
            // number. An item that is not found gives 0.
            return lv.Items.IndexOf(lvi.Content) + 1;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
