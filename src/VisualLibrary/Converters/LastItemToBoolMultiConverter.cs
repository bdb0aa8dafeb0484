/*
 * Reports whether a ListViewItem's content is the last entry of the bound ItemCollection, and a
 * parameter of "true" inverts the result.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class LastItemToBoolMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool invert = false;
            if (parameter != null)
            {
                // The cast needs a string parameter, and text other than a boolean leaves invert
                // false.
                bool.TryParse((string)parameter, out invert);
            }

            var list = values.Single(o => o is ItemCollection) as ItemCollection;

            var listviewItem = values.Single(o => o is ListViewItem) as ListViewItem;

            // Content that is not found gives index -1, which equals Count - 1 only when the list
            // is empty.
            var lastItem = list.IndexOf(listviewItem.Content) == list.Count - 1;
            return invert ? !lastItem : lastItem;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
