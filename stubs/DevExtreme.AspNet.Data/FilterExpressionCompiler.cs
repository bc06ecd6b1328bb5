// Stand-in for DevExtreme.AspNet.Data: turns the filter array the DevExtreme client sends into a predicate
// expression: ["field","op",value] (op =, <>, >, >=, <, <=, contains, notcontains, startswith, endswith),
// ["field",value] (=), ["!", filter], and groups [f1,"and"|"or",f2,...] (no operator between items means "and").
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace DevExtreme.AspNet.Data
{
    internal static class FilterExpressionCompiler
    {
        public static Expression<Func<T, bool>> Compile<T>(IList filter)
        {
            var parameter = Expression.Parameter(typeof(T), "x");
            return Expression.Lambda<Func<T, bool>>(Build(filter, parameter), parameter);
        }

        // "Address.City" -> x.Address.City
        public static Expression Member(Expression target, string selector)
        {
            return selector.Split('.').Aggregate(target, Expression.PropertyOrField);
        }

        private static Expression Build(IList filter, ParameterExpression parameter)
        {
            if (filter[0] is string not && not == "!")
                return Expression.Not(Build((IList)filter[1], parameter));
            if (filter[0] is IList)
                return BuildGroup(filter, parameter);
            if (filter.Count == 2)
                return BuildCriterion(Member(parameter, (string)filter[0]), "=", filter[1]);
            return BuildCriterion(Member(parameter, (string)filter[0]), ((string)filter[1]).ToLowerInvariant(), filter[2]);
        }

        private static Expression BuildGroup(IList group, ParameterExpression parameter)
        {
            Expression result = null;
            var isOr = false;
            foreach (var item in group)
            {
                if (item is string op)
                {
                    isOr = op.Equals("or", StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                var operand = Build((IList)item, parameter);
                result = result == null ? operand : isOr ? Expression.OrElse(result, operand) : Expression.AndAlso(result, operand);
            }
            return result ?? Expression.Constant(true);
        }

        private static Expression BuildCriterion(Expression member, string op, object value)
        {
            switch (op)
            {
                case "contains":
                case "notcontains":
                case "startswith":
                case "endswith":
                    return BuildStringCriterion(member, op, value);
            }

            var memberType = member.Type;
            var type = Nullable.GetUnderlyingType(memberType) ?? memberType;
            var converted = ConvertValue(value, type);
            if (type.IsEnum)
            {
                // compare enums as their numbers, so that <, > also work
                var number = Enum.GetUnderlyingType(type);
                memberType = memberType == type ? number : typeof(Nullable<>).MakeGenericType(number);
                member = Expression.Convert(member, memberType);
                converted = converted == null ? null : Convert.ChangeType(converted, number, CultureInfo.InvariantCulture);
            }
            if (converted == null && memberType.IsValueType && Nullable.GetUnderlyingType(memberType) == null)
            {
                memberType = typeof(Nullable<>).MakeGenericType(memberType);
                member = Expression.Convert(member, memberType);
            }
            Expression constant = Expression.Constant(converted, memberType);

            if (memberType == typeof(string) && op != "=" && op != "<>")
            {
                // strings order through string.Compare(a, b) <op> 0
                member = Expression.Call(typeof(string).GetMethod(nameof(string.Compare), new[] { typeof(string), typeof(string) }), member, constant);
                constant = Expression.Constant(0);
            }

            switch (op)
            {
                case "=": return Expression.Equal(member, constant);
                case "<>": return Expression.NotEqual(member, constant);
                case ">": return Expression.GreaterThan(member, constant);
                case ">=": return Expression.GreaterThanOrEqual(member, constant);
                case "<": return Expression.LessThan(member, constant);
                case "<=": return Expression.LessThanOrEqual(member, constant);
                default: throw new ArgumentException("Unknown filter operation: " + op);
            }
        }

        // Case-insensitive text match; non-text members are matched on their text.
        private static Expression BuildStringCriterion(Expression member, string op, object value)
        {
            var text = member.Type == typeof(string) ? member : Expression.Call(member, member.Type.GetMethod(nameof(ToString), Type.EmptyTypes));
            var lowered = Expression.Call(text, typeof(string).GetMethod(nameof(string.ToLower), Type.EmptyTypes));
            var search = Expression.Constant((Convert.ToString(value, CultureInfo.InvariantCulture) ?? "").ToLower());
            var method = op == "startswith" ? nameof(string.StartsWith) : op == "endswith" ? nameof(string.EndsWith) : nameof(string.Contains);
            Expression match = Expression.Call(lowered, typeof(string).GetMethod(method, new[] { typeof(string) }), search);
            var hasValue = member.Type.IsValueType && Nullable.GetUnderlyingType(member.Type) == null
                ? (Expression)Expression.Constant(true)
                : Expression.NotEqual(member, Expression.Constant(null, member.Type));

            return op == "notcontains"
                ? Expression.OrElse(Expression.Not(hasValue), Expression.Not(match))
                : Expression.AndAlso(hasValue, match);
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var text = value as string;
            if (type.IsEnum)
                return text != null ? Enum.Parse(type, text, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (type == typeof(Guid))
                return Guid.Parse(text);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool) && text != null)
                return bool.Parse(text);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
