using System;
using System.Collections.Generic;
using System.Linq;

namespace GalriNo.Collections.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>The items in consecutive batches of at most <paramref name="size"/>.</summary>
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> source, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in source)
            {
                batch.Add(item);
                if (batch.Count < size) continue;
                yield return batch;
                batch = new List<T>(size);
            }
            if (batch.Count > 0) yield return batch;
        }

        /// <summary>Every item whose key occurs more than once, in the original order.</summary>
        public static IEnumerable<T> Duplicates<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var items = source.ToList();
            var repeated = new HashSet<TKey>(items.GroupBy(keySelector).Where(g => g.Count() > 1).Select(g => g.Key));
            return items.Where(x => repeated.Contains(keySelector(x)));
        }

        public static string JoinAsString(this IEnumerable<string> source, string separator)
        {
            return string.Join(separator, source);
        }

        /// <summary>The selected value of each item, joined by <paramref name="delimiter"/>.</summary>
        public static string ToDelimitedString<T, TValue>(this IEnumerable<T> source, Func<T, TValue> selector, string delimiter = ",")
        {
            return string.Join(delimiter, source.Select(selector));
        }
    }
}
