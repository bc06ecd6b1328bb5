// Stand-in for Z.EntityFramework.Plus (EF6) query future: Future()/FutureValue() run through EF when first read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Z.EntityFramework.Plus
{
    public class QueryFutureValue<TResult>
    {
        private readonly Lazy<TResult> _value;

        public QueryFutureValue(Func<TResult> execute)
        {
            _value = new Lazy<TResult>(execute);
        }

        public TResult Value => _value.Value;
    }

    public class QueryFutureEnumerable<T> : IEnumerable<T>
    {
        private readonly Lazy<List<T>> _items;

        public QueryFutureEnumerable(IQueryable<T> query)
        {
            _items = new Lazy<List<T>>(query.ToList);
        }

        public IEnumerator<T> GetEnumerator() => _items.Value.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Each future here runs its own query when first read; the library batches pending futures
    /// into one round trip.
    /// </summary>
    public static class QueryFutureExtensions
    {
        public static QueryFutureEnumerable<T> Future<T>(this IQueryable<T> query)
            => new QueryFutureEnumerable<T>(query);

        public static QueryFutureValue<T> FutureValue<T>(this IQueryable<T> query)
            => new QueryFutureValue<T>(() => query.FirstOrDefault());
    }
}
