// Stand-in for DevExtreme.AspNet.Data: DataSourceLoader applies filter, total count, sort and skip/take
// to the source as expression trees, so Entity Framework translates them into its query.
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DevExtreme.AspNet.Data.ResponseModel;

namespace DevExtreme.AspNet.Data
{
    public static class DataSourceLoader
    {
        public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options)
        {
            return Load(source.AsQueryable(), options);
        }

        /// <summary>
        /// This stub applies only filter, total count, sort and skip/take; the library's loader
        /// also handles grouping, summaries and select, which are ignored here.
        /// </summary>
        public static LoadResult Load<T>(IQueryable<T> source, DataSourceLoadOptionsBase options)
        {
            var query = source;
            if (options.Filter != null && options.Filter.Count > 0)
                query = query.Where(FilterExpressionCompiler.Compile<T>(options.Filter));

            var result = new LoadResult();
            if (options.RequireTotalCount)
                result.totalCount = query.Count();

            var paging = options.Skip > 0 || options.Take > 0;
            query = ApplySort(query, options, paging);
            if (options.Skip > 0)
                query = query.Skip(options.Skip);
            if (options.Take > 0)
                query = query.Take(options.Take);

            result.data = query.ToList();
            return result;
        }

        private static IQueryable<T> ApplySort<T>(IQueryable<T> query, DataSourceLoadOptionsBase options, bool paging)
        {
            var sort = (options.Sort ?? new SortingInfo[0]).Where(s => !string.IsNullOrEmpty(s.Selector)).ToList();
            if (paging && options.PrimaryKey != null)
            {
                foreach (var key in options.PrimaryKey.Where(k => sort.All(s => s.Selector != k)))
                    sort.Add(new SortingInfo { Selector = key });
            }

            var parameter = Expression.Parameter(typeof(T), "x");
            var first = true;
            foreach (var item in sort)
            {
                var member = FilterExpressionCompiler.Member(parameter, item.Selector);
                var methodName = (first ? "OrderBy" : "ThenBy") + (item.Desc ? "Descending" : "");
                var call = Expression.Call(typeof(Queryable), methodName, new[] { typeof(T), member.Type },
                    query.Expression, Expression.Quote(Expression.Lambda(member, parameter)));
                query = query.Provider.CreateQuery<T>(call);
                first = false;
            }
            return query;
        }
    }
}
