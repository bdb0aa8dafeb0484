/*
 * Shows a move-up or move-down control for a list item only while the item is hovered or selected
 * and can still move that way. The parameter "Down", in any case, checks against the last
 * position, and any other parameter checks against the first. The invisible state is Hidden here
 * and Collapsed in the derived class.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VisualLibrary.Converters
{
    public class ItemMoveVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool isDown = parameter != null && string.Equals(parameter.ToString(), "Down", StringComparison.InvariantCultureIgnoreCase);

            // Single throws unless exactly one ItemCollection and exactly one ListViewItem are
            // among the bound values.
            var list = values.Single(o => o is ItemCollection) as ItemCollection;

            var listviewItem = values.Single(o => o is ListViewItem) as ListViewItem;

            Visibility visibility = GetInVisibleState();
            if ((listviewItem.IsMouseOver || listviewItem.IsSelected))
            {
                var itemIndex = list.IndexOf(listviewItem.Content);
                // For example, in a list of 3, index 2 shows the up control but not the down one,
                // because 2 equals Count - 1.
                if ((!isDown && itemIndex != 0) || (isDown && itemIndex != list.Count - 1))
                {
                    visibility = Visibility.Visible;
                }
            }
            return visibility;
        }

        public virtual Visibility GetInVisibleState()
        {
            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ItemMoveCollapsedMultiConverter : ItemMoveVisibilityMultiConverter
    {
        public override Visibility GetInVisibleState()
        {
            return Visibility.Collapsed;
        }
    }
}
