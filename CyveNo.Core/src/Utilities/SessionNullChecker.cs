/*
 * Extension that turns any object into its string form but returns null for null, where
 * Convert.ToString would return an empty string.
 */
using System;
using System.Web.UI;

namespace CyveNo.Core.Utilities
{
    public static class SessionNullChecker
    {
        public static string ObjectToString(
    this object value)
        {
            if (value == null)
            {
                return null;
            }
            return Convert.ToString(value);
        }
    }
}
