using System.Collections.Generic;
using System.Linq;

namespace GalriNo.Utilities
{
    public static class ListHelper
    {
        /// <summary>The list itself, or a new empty list when it is null (so items can be added).</summary>
        public static List<T> EnsureList<T>(this List<T> list)
        {
            return list ?? new List<T>();
        }

        /// <summary>The items as a list: the same list when it is one, an empty list when null.</summary>
        public static List<T> GetList<T>(this IEnumerable<T> items)
        {
            return items as List<T> ?? items?.ToList() ?? new List<T>();
        }
    }
}
