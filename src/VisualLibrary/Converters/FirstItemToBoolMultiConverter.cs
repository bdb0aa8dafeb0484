using System;
using System.Globalization;
using System.Linq;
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

            // Single throws unless exactly one ItemCollection and exactly one ListViewItem are
            // among the bound values.
            var list = values.Single(o => o is ItemCollection) as ItemCollection;

            var listviewItem = values.Single(o => o is ListViewItem) as ListViewItem;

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
