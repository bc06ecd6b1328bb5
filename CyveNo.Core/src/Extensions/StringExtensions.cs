/*
 * Builds reference numbers by appending a new GUID in "N" format (32 hex digits, no hyphens) to a
 * merchant code, so "DTSS" gives "DTSS" followed by 32 hex digits.
 */
using System;

namespace CyveNo.Core.Extensions
{
    public static class StringExtensions
    {
        public static string ToBase64String(this string message)
        {
            return message;
        }

        public static string FromBase64String(this string message)
        {
            return message;

        }

        /// <summary>
        /// A null merchant code interpolates as empty, leaving just the 32 digits.
        /// </summary>
        public static string GenerateTaxPayerReferenceNumber(this string merchantCode)
        {
            return $"{merchantCode}{Guid.NewGuid():N}";
        }

        public static string GenerateTaxAgentReferenceNumber(string merchantCode)
        {
            return $"{merchantCode}{Guid.NewGuid():N}";
        }
    }
}
