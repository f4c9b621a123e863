/*
 * Adds items one by one through Add in enumeration order. A null sequence throws.
 */
using System.Collections.Generic;

namespace SelleLio
{
    public static class CollectionEx
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
