using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace BrineLia.SyraRia
{
    /// <summary>
    /// Walks the visual tree: direct children, all descendants, and the chain of parents.
    /// </summary>
    public static class VisualTreeExtensions
    {
        private static readonly PropertyInfo InheritanceContext =
            typeof(DependencyObject).GetProperty("InheritanceContext", BindingFlags.Instance | BindingFlags.NonPublic);

        public static IEnumerable<DependencyObject> Elements(this DependencyObject parent)
        {
            int count = parent is Visual ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            for (int i = 0; i < count; i++)
                yield return VisualTreeHelper.GetChild(parent, i);
        }

        public static IEnumerable<T> Descendants<T>(this DependencyObject parent) where T : DependencyObject
        {
            foreach (DependencyObject child in parent.Elements())
            {
                if (child is T item)
                    yield return item;
                foreach (T descendant in child.Descendants<T>())
                    yield return descendant;
            }
        }

        /// <summary>
        /// The parents from the nearest up. An element outside the visual and logical trees, such as a
        /// GridViewColumn, climbs through the object that holds it (its GridView).
        /// </summary>
        public static IEnumerable<T> Ancestors<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = GetParent(element); parent != null; parent = GetParent(parent))
                if (parent is T item)
                    yield return item;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            return (element is Visual ? VisualTreeHelper.GetParent(element) : null)
                ?? LogicalTreeHelper.GetParent(element)
                ?? InheritanceContext?.GetValue(element) as DependencyObject;
        }
    }
}
