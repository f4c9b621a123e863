using System;
using System.Linq;

namespace SelleLio.Extensions
{
    public static class StringEx
    {
        /// <summary>
        /// Joins the converted values that pass the filter.
        /// Example: StringEx.JoinIf(n => n != 3, n => n.ToString(), ", ", 1, 2, 3, 4, 5);
        /// </summary>
        public static string JoinIf<T>(Func<T, bool> shouldInclude,
                                       Func<T, string> conversion,
                                       string separator,
                                       params T[] values)
        {
            // The doc example yields "1, 2, 4, 5". No values, or none passing the filter, gives an
            // empty string.
            return string.Join(separator,
                                values.Where(shouldInclude).Select(conversion));
        }


    }
}
