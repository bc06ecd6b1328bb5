/*
 * Produces strings of random digits from one shared pseudo-random generator.
 */
using System;
using System.Text;

namespace GalriNo.Utilities
{
    public static class RandomHelper
    {
        private static readonly Random Random = new Random();

        /// <summary>A string of <paramref name="length"/> random decimal digits.</summary>
        public static string GenerateNumber(int length)
        {
            var digits = new StringBuilder(length);
            // System.Random is not thread-safe, so every caller locks the shared instance.
            lock (Random)
            {
                for (var i = 0; i < length; i++)
                    digits.Append((char)('0' + Random.Next(10)));
            }
            // Length zero gives an empty string.
            return digits.ToString();
        }
    }
}
