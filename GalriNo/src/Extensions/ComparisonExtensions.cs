/*
 * Small readable predicates: whether a value is in a params list, an inclusive range check and a
 * weekend test.
 */
using System;
using System.Linq;

namespace GalriNo.Extensions
{
    public static class ComparisonExtensions
    {
        public static bool IsIn<T>(this T value, params T[] items)
        {
            // Enumerable.Contains uses default equality, so an empty items list gives false.
            return items.Contains(value);
        }

        public static bool NotIn<T>(this T value, params T[] items)
        {
            return !items.Contains(value);
        }

        /// <summary>Whether the value lies in [from, to], both ends included.</summary>
        public static bool IsBetween<T>(this T value, T from, T to) where T : IComparable<T>
        {
            return value.CompareTo(from) >= 0 && value.CompareTo(to) <= 0;
        }

        public static bool IsWeekendDay(this DateTime date)
        {
            // Only Saturday and Sunday count, whatever the culture's week.
            return date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;
        }
    }
}
