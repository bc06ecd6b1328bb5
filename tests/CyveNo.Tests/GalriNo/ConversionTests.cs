/*
 * Pins down GalriNo's To, ToOrDefault and ToDecimalOrDefault: conversions from text, nullable
 * values, enums and dates, the defaults for empty input, and the fallbacks for bad input.
 */
using System;
using GalriNo.Extensions;
using Xunit;

namespace CyveNo.Tests.GalriNo
{
    public class ConversionTests
    {
        private enum ReturnKind { Monthly = 1, Annual = 2 }

        [Fact]
        public void To_converts_numbers_dates_and_enums_from_text_and_other_types()
        {
            Assert.Equal(12, "12".To<int>());
            // Spaces around numeric text are tolerated.
            Assert.Equal(1234.5m, " 1234.50 ".To<decimal>());
            Assert.Equal(7, ((long?)7L).To<int>());
            Assert.Equal("250.75", 250.75m.To<string>());
            Assert.Equal(new DateTime(2024, 3, 15), "2024-03-15".To<DateTime>());
            Assert.Equal(new DateTime(2024, 3, 15), ((DateTime?)new DateTime(2024, 3, 15)).To<DateTime>());
            // Enum names match regardless of case, and numeric text maps to the member with that
            // value.
            Assert.Equal(ReturnKind.Annual, "annual".To<ReturnKind>());
            Assert.Equal(ReturnKind.Annual, "2".To<ReturnKind>());
            Assert.Equal(ReturnKind.Monthly, 1.To<ReturnKind>());
        }

        [Fact]
        public void To_gives_the_default_for_null_DBNull_and_blanks_but_throws_on_bad_text()
        {
            // Blank or empty text gives the type's default, null for a nullable type, while
            // non-numeric text throws FormatException instead of falling back.
            Assert.Equal(0, "  ".To<int>());
            Assert.Null("".To<long?>());
            Assert.Null(DBNull.Value.To<string>());
            Assert.Equal(0m, ((object)null).To<decimal>());
            Assert.Throws<FormatException>(() => "12a".To<int>());
        }

        [Fact]
        public void ToOrDefault_and_ToDecimalOrDefault_fall_back_on_bad_input()
        {
            Assert.Equal(0L, "not a number".ToOrDefault<long>());
            // 99999999999 exceeds the int range, so the given fallback -1 comes back instead of an
            // overflow.
            Assert.Equal(-1, "99999999999".ToOrDefault(-1));
            Assert.False(((object)null).ToOrDefault<bool>());
            Assert.True("True".ToOrDefault<bool>());
            // A thousands separator is accepted: 1,250 reads as 1250.
            Assert.Equal(1250m, "1,250".ToDecimalOrDefault());
            Assert.Equal(0m, ((decimal?)null).ToDecimalOrDefault());
            Assert.Equal(5m, "n/a".ToDecimalOrDefault(5));
        }
    }
}
