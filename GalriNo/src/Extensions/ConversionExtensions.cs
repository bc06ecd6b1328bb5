using System;
using System.Globalization;

namespace GalriNo.Extensions
{
    /// <summary>
    /// Conversions of loosely typed values (form and header strings, ViewState/session/DataRow items, settings).
    /// null, DBNull and blank strings give the type's default; strings are read with the invariant culture;
    /// enums are read from their name or number.
    /// </summary>
    public static class ConversionExtensions
    {
        /// <summary>The value converted to <typeparamref name="T"/>; throws when it can't be converted.</summary>
        public static T To<T>(this object value)
        {
            return (T)ConvertTo(value, typeof(T));
        }

        /// <summary>The value converted to <typeparamref name="T"/>, or <paramref name="defaultValue"/> when it is null, blank or can't be converted.</summary>
        public static T ToOrDefault<T>(this object value, T defaultValue = default)
        {
            if (value == null || value is DBNull || value is string s && string.IsNullOrWhiteSpace(s)) return defaultValue;
            try
            {
                return (T)ConvertTo(value, typeof(T));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return defaultValue;
            }
        }

        /// <summary>The value as <typeparamref name="T"/>, or null when it is of another type.</summary>
        public static T As<T>(this object value) where T : class
        {
            return value as T;
        }

        public static string ToStringOrDefault(this object value, string defaultValue = null)
        {
            return value == null || value is DBNull ? defaultValue : value.ToString();
        }

        public static decimal ToDecimalOrDefault(this object value, decimal defaultValue = 0)
        {
            return value.ToOrDefault(defaultValue);
        }

        private static object ConvertTo(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull || value is string blank && string.IsNullOrWhiteSpace(blank) && target != typeof(string))
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (target == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string text)
            {
                text = text.Trim();
                if (target.IsEnum) return Enum.Parse(target, text, true);
                if (target == typeof(Guid)) return Guid.Parse(text);
                return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            }
            if (target.IsEnum) return Enum.ToObject(target, value);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
