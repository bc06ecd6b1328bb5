using System;
using System.Globalization;
using System.Linq;

namespace GalriNo.Extensions
{
    public static class TextExtensions
    {
        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsNotNullOrWhiteSpace(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>null when the text is null, empty or white space; otherwise the text unchanged.</summary>
        public static string NullIfEmptyOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }

        public static string EnsureEndsWith(this string value, char c)
        {
            return value == null || value.EndsWith(c.ToString(), StringComparison.Ordinal) ? value : value + c;
        }

        public static string EnsureStartsWith(this string value, char c)
        {
            return value == null || value.StartsWith(c.ToString(), StringComparison.Ordinal) ? value : c + value;
        }

        /// <summary>Each word capitalised, the rest lower case ("jOHN doe" gives "John Doe").</summary>
        public static string ToTitleCase(this string value)
        {
            return value == null ? null : CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
        }

        /// <summary>The words (split at spaces and underscores) capitalised and joined ("john doe" gives "JohnDoe").</summary>
        public static string ToPascalCase(this string value)
        {
            if (value == null) return null;
            var words = value.Split(new[] { ' ', '_' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Concat(words.Select(w => char.ToUpper(w[0]) + w.Substring(1).ToLower()));
        }

        /// <summary>Whether the text reads as a whole number (invariant culture, surrounding spaces allowed).</summary>
        public static bool IsInteger(this string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>Whether the text reads as a decimal number (invariant culture, as ToDecimalOrDefault reads it).</summary>
        public static bool IsDecimal(this string value)
        {
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out _);
        }

        /// <summary>The text made safe inside a SQL string literal (single quotes doubled).</summary>
        public static string DbEncodeString(this string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
