/*
 * Checks Mod10.CheckDigit against Luhn values and shows that letters in a payload are turned into
 * two-digit numbers before the digit is computed.
 */
using GalriNo.Modulus;
using Xunit;

namespace CyveNo.Tests.GalriNo
{
    public class Mod10Tests
    {
        [Theory]
        [InlineData("7992739871", 3)]   // the textbook Luhn example
        [InlineData("411111111111111", 1)]
        [InlineData("A", 9)]            // letters count as A=10 … Z=35: "10" gives 9
        public void CheckDigit_is_the_Luhn_digit_of_the_payload(string payload, int expected)
        {
            Assert.Equal(expected, new Mod10(payload).CheckDigit);
        }

        [Fact]
        public void Certificate_numbers_with_a_merchant_code_get_a_single_digit()
        {
            var digit = new Mod10("BPC24015123").CheckDigit;

            Assert.InRange(digit, 0, 9);
            // With B as 11, P as 25 and C as 12, the letter payload becomes this all-digit one and
            // so gets the same digit.
            Assert.Equal(new Mod10("11251224015123").CheckDigit, digit);
        }
    }
}
