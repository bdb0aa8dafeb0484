/*
 * Gives a ListViewItem extra bottom margin when it is the last entry of the bound ItemCollection,
 * and keeps its other three margins. Every other item gets a bottom margin of 0.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class ListViewLastItemMarginBottomMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double addcount = 31;
            double minimalcount = 0;
            // The parameter must be a string, or the cast throws. Numeric text sets the last-item
            // margin, and text that does not parse falls back to 31.
            if (parameter != null && !double.TryParse((string)parameter, out addcount))
                addcount = 31;
            var items = values.Single(o => o is ItemCollection) as ItemCollection;
            var item = values.Single(o => o is ListViewItem) as ListViewItem;
            // An item is last when its content's index plus one equals the count; for example,
            // content at index 4 of 5 items.
            return new Thickness(item.Margin.Left, item.Margin.Top, item.Margin.Right,
                (items.Count == (items.IndexOf(item.Content) + 1)) ? addcount : minimalcount);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
