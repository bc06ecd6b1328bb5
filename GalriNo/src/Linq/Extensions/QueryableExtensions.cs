using System;
using System.Linq;
using System.Linq.Expressions;

namespace GalriNo.Linq.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>The query filtered by <paramref name="predicate"/> only when <paramref name="condition"/> holds (stays translatable by EF).</summary>
        public static IQueryable<T> WhereIf<T>(this IQueryable<T> query, bool condition, Expression<Func<T, bool>> predicate)
        {
            return condition ? query.Where(predicate) : query;
        }
    }
}
