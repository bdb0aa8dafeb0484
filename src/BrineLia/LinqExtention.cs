using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BrineLia
{
    public static class LinqExtention
    {        
        /// <summary>
        /// Возвращает индекс любого перечисляемого объекта
        /// </summary>
        /// <typeparam name="T">Тип коллекции</typeparam>
        /// <param name="arr">Коллекция</param>
        /// <param name="element">Элемент для поиска</param>
        /// <returns> -1 если не найден</returns>
        public static int IndexOf<T>(this IEnumerable<T> arr, T element)
        {
            // A null element always returns -1, even if the collection holds null items. Any()
            // starts an extra pass, so the source must support being enumerated more than once.
            if ((arr != null) && arr.Any() && element != null)
            {
                var idx = 0;
                foreach (var item in arr)
                {
                    // Equality is decided by element's Equals override. The first match wins, so
                    // duplicates return the lowest index.
                    if (element.Equals(item))
                    {
                        return idx;
                    }
                    idx++;
                }
            }

            return -1;
        }

        /// <summary>
        /// Возвращает индекс строки
        /// </summary>
        /// <param name="arr">Коллекция</param>
        /// <param name="element">Строка</param>
        /// <param name="comparisonType">Способ сравнение</param>
        /// <returns> -1 если не найден</returns>
        /// <example>
        ///  <code>
        ///
        ///   var arr = new List&lt;string>()
        ///   {
        ///     "Test1", "test3", "test2"
        ///   };
        ///
        ///    var idx = arr.IndexOf("tEsT2", StringComparison.CurrentCultureIgnoreCase);
        ///    if (idx != -1)
        ///    {
        ///      Console.WriteLine("idx: " + idx);
        ///      Console.WriteLine("item: " + arr[idx]);
        ///    }
        ///
        ///  </code>
        /// </example>
        public static int IndexOf(this IEnumerable<string> arr, string element, StringComparison comparisonType)
        {

            // A null element returns -1. A null item never matches, because string.Equals returns
            // false for null.
            if ((arr != null) && arr.Any() && element != null)
            {
                var idx = 0;
                foreach (string item in arr)
                {
                    if (element.Equals(item,comparisonType))
                    {
                        return idx;
                    }
                    idx++;
                }
            }

            return -1;
        }

        /// <summary>
        /// Проход по всей коллекций с каждым элементом и выполнение действия
        /// </summary>
        /// <typeparam name="T">Тип коллекции</typeparam>
        /// <param name="arr">Любой перечисляемый объект</param>
        /// <param name="action">Действие</param>
        public static void ForEach<T>(this IEnumerable<T> arr, Action<T> action)
        {
            // A null collection or null action is a silent no-op.
            if ((arr != null) && arr.Any() && action!=null)
            {
                foreach (var item in arr)
                {
                    action(item);                    
                }
            }
        }

        /// <summary>
        /// Проход по всей коллекций с каждым элементом и выполнение действия (Параметр действия - индекс)
        /// </summary>
        /// <typeparam name="T">Тип коллекции</typeparam>
        /// <param name="arr">Любой перечисляемый объект</param>
        /// <param name="action">Действие</param>
        public static void ForEach<T>(this IEnumerable<T> arr, Action<T,int> action)
        {
            // idx is the zero-based position in enumeration order.
            if ((arr != null) && arr.Any() && action != null)
            {
                var idx = 0;
                foreach (var item in arr)
                {
                    action(item,idx);
                    idx++;
                }
            }
        }

        /// <summary>
        /// Возвращает Кол-во, минимального и максимального элемента относительно функции result
        /// </summary>
        /// <typeparam name="T">Тип коллекции</typeparam>
        /// <typeparam name="R">Тип значения, который должен возвращать result</typeparam>
        /// <param name="arr">массив</param>
        /// <param name="result">Функция со значением</param>
        /// <param name="min">Минимальный</param>
        /// <param name="max">Максимальный</param>
        /// <returns>Удачно</returns>
        public static bool MinMax<T,R>(this IEnumerable<T> arr, Func<T, R> result, out R min, out R max)
        {
            if ((arr != null) && arr.Any() && (result!=null))
            {
                // Sorts every item by result and keeps only positions 0 and lastIdx. For values 3,
                // 1, 2 the sorted order is 1, 2, 3 and lastIdx is 2, so min is 1 and max is 3.
                // With a single item both positions are 0, so min equals max.
                var lastIdx = arr.Count() - 1;
                // The default comparer for R is used. If R is not comparable, enumerating q throws
                // InvalidOperationException.
                var q = arr.OrderBy(o=> result(o)).Where((o,i) => (i == 0 || i == lastIdx));
                min = result(q.First());
                max = result(q.Last());
                return true;
            }
            // When false is returned, both outputs are default(R).
            min = default(R);
            max = default(R);

            return false;
        }

        /// <summary>
        /// Size the index insert in collection
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="subCollection">The sub collection.</param>
        /// <param name="insertItem">The insert item.</param>
        /// <returns>index</returns>
        public static int FindIndexInsert(this IEnumerable collection, IEnumerable subCollection, object insertItem)
        {
            // Counts the items of collection that come before insertItem and also occur in
            // subCollection. For collection A, B, C, D with subCollection {B, D} and insertItem C,
            // the result is 1. If insertItem is absent, every matching item is counted.
            int IndexInsert = 0;
            foreach (var DragItem in collection)
            {
                // DragItem.Equals is called on each item, so collection must not contain null
                // before insertItem.
                if (DragItem.Equals(insertItem)) break;
                foreach (var itemLVI in subCollection)
                {
                    if (itemLVI.Equals(DragItem))
                    {
                        IndexInsert++;
                        // Stops after the first hit so each collection item adds at most 1, even
                        // if it appears twice in subCollection.
                        break;
                    }
                }
            }

            return IndexInsert;
        }
    }
}
