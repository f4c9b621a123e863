/*
 * Helpers that wrap loose values into sequences and copy sequences into observable collections.
 * Each multi-argument Yield overload builds on the one with one fewer argument, joining
 * single-item sequences with Union.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelleLio.Extensions
{
    public static class EnumerableEx
    {
        public static IEnumerable<T> Yield<T>(this T item)
        {
            // As an iterator, the item is only handed out when the sequence is enumerated.
            yield return item;
        }

        public static IEnumerable<T> Yield<T>(T item1, T item2)
        {
            // Union drops duplicates under default equality, so Yield(1, 1) gives one element, not
            // two, and the same holds for every longer overload.
            return item1.Yield()
                        .Union(item2.Yield());
        }

        public static IEnumerable<T> Yield<T>(T item1, T item2, T item3)
        {
            return Yield(item1, item2)
                        .Union(item3.Yield());
        }

        public static IEnumerable<T> Yield<T>(T item1, T item2, T item3, T item4)
        {
            return Yield(item1, item2, item3)
                        .Union(item4.Yield());
        }

        public static IEnumerable<T> Yield<T>(T item1, T item2, T item3, T item4, T item5)
        {
            return Yield(item1, item2, item3, item4)
                        .Union(item5.Yield());
        }

        public static IEnumerable<T> Yield<T>(T item1, T item2, T item3, T item4, T item5, T item6)
        {
            return Yield(item1, item2, item3, item4, item5)
                        .Union(item6.Yield());
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> @this)
        {
            // A null source fails here with an exception naming the receiver.
            if (@this == null)
                throw new System.ArgumentNullException("this");

            return new ObservableCollection<T>(@this);
        }
    }
}
