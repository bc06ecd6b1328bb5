/*
 * Rounds with Math.Round's midpoint-to-even rule: 2.5m gives 2, 3.5m gives 4.
 */
using System;

namespace CyveNo.Core.Extensions
{
    public static class DecimalExtensions
    {
        public static decimal RoundUp(this decimal amount, int decimals = 0)
        {
            return Math.Round(amount, decimals);
        }
    }
}
