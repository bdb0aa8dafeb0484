using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    /// <summary>
    /// Returns whether the bound ListViewItem's content is at index 0 of the ItemCollection;
    /// parameter "true" inverts the result.
    /// </summary>
    public class FirstItemToBoolMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool invert = false;
            if (parameter != null)
            {
                bool.TryParse((string)parameter, out invert);
            }

            // SingleOrDefault throws if two ItemCollections or two ListViewItems are among the
            // bound values. Before the sources resolve, the values are unset placeholders, and the
            // binding falls back to its default.
            var list = values.SingleOrDefault(o => o is ItemCollection) as ItemCollection;

            var listviewItem = values.SingleOrDefault(o => o is ListViewItem) as ListViewItem;
            if (list == null || listviewItem == null)
                return DependencyProperty.UnsetValue;

            // Content missing from the list gives index -1, so false.
            var firstItem = list.IndexOf(listviewItem.Content) == 0;
            return invert ? !firstItem : firstItem;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
