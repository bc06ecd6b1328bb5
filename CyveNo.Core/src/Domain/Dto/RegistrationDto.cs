/*
 * Holds one static helper that turns formatted number text into a whole long; the tax computation
 * response uses it to read its string amounts.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
	public class RegistrationDto
	{
		/// <summary>
		/// Commas are removed, text after the first dot is dropped and other non-digits are
		/// stripped, so "1,250,000.75" gives 1250000.
		/// </summary>
		public static long CleanNumberToLong(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return 0;
			}

            // Step 1: Remove commas used as thousands separators
            string cleanedInput = System.Text.RegularExpressions.Regex.Replace(input, @"\.(?=.*\.)|,", m => m.Value == "." ? "." : "");

            // Step 2: Split the input at the value's decimal.
            // If there is a decimal, keep the part before the decimal only, else, keep full input.
            string[] parts = cleanedInput.Split('.');

            // Remove any remaining non-digit characters
            string valuePart = System.Text.RegularExpressions.Regex.Replace(parts[0], @"[^\d]", "");

            // Step 3: Try to parse the value into a long
            if (long.TryParse(valuePart, out long value))
            {
                // A run of more than 19 digits fails TryParse and falls through to 0.
                return value;
            }

            // Step 4: Return 0 if the value cannot be parsed
            return 0;
        }
    }
    
}
