// Stand-in for Z.EntityFramework.Plus (EF6) query deferred: DeferredCount/FirstOrDefault/SingleOrDefault, run through EF.
using System;
using System.Linq;

namespace Z.EntityFramework.Plus
{
    public class QueryDeferred<TResult>
    {
        private readonly Func<TResult> _execute;

        public QueryDeferred(Func<TResult> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Here the future runs alone when read; the library batches it with pending futures.
        /// </summary>
        public QueryFutureValue<TResult> FutureValue() => new QueryFutureValue<TResult>(_execute);
    }

    public static class QueryDeferredExtensions
    {
        public static QueryDeferred<int> DeferredCount<T>(this IQueryable<T> query)
            => new QueryDeferred<int>(() => query.Count());

        public static QueryDeferred<T> DeferredFirstOrDefault<T>(this IQueryable<T> query)
            => new QueryDeferred<T>(() => query.FirstOrDefault());

        public static QueryDeferred<T> DeferredSingleOrDefault<T>(this IQueryable<T> query)
            => new QueryDeferred<T>(() => query.SingleOrDefault());
    }
}
