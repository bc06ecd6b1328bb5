// Stand-in for Z.EntityFramework.Plus (EF6) batch update: loads the matching entities, applies the
// member-init assignments and saves them through the DbContext that owns the query.
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Z.EntityFramework.Plus
{
    public static class BatchUpdateExtensions
    {
        public static int Update<T>(this IQueryable<T> query, Expression<Func<T, T>> updateFactory) where T : class
        {
            if (!(updateFactory.Body is MemberInitExpression init))
                throw new ArgumentException("The update expression must be a member initialisation: x => new T { ... }", nameof(updateFactory));

            var context = GetDbContext(query);
            var assignments = init.Bindings.OfType<MemberAssignment>()
                .Select(b => new
                {
                    Property = (PropertyInfo)b.Member,
                    Value = Expression.Lambda(b.Expression, updateFactory.Parameters).Compile()
                })
                .ToList();

            // Z.EntityFramework.Plus sends one SQL UPDATE without loading entities, but this stub
            // loads every matching row and sets its properties in memory.
            var entities = query.ToList();
            foreach (var entity in entities)
            {
                foreach (var assignment in assignments)
                    assignment.Property.SetValue(entity, assignment.Value.DynamicInvoke(entity));
            }
            // This also saves any other pending changes the same context tracks, which the
            // library's direct UPDATE leaves alone.
            context.SaveChanges();
            return entities.Count;
        }

        // DbQuery<T> (and DbSet<T>) keep their internal query, whose internal context knows the owning DbContext.
        private static DbContext GetDbContext<T>(IQueryable<T> query)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            object internalQuery = null;
            for (var type = query.GetType(); type != null && internalQuery == null; type = type.BaseType)
            {
                var property = type.GetProperty("InternalQuery", flags | BindingFlags.DeclaredOnly);
                if (property != null)
                    internalQuery = property.GetValue(query);
            }
            var internalContext = internalQuery?.GetType().GetProperty("InternalContext", flags)?.GetValue(internalQuery);
            var owner = internalContext?.GetType().GetProperty("Owner", flags)?.GetValue(internalContext) as DbContext;
            if (owner == null)
                throw new NotSupportedException("Update() needs a query built on an Entity Framework DbSet.");
            return owner;
        }
    }
}
