using System;
using System.Text;

namespace CyveNo.Extensions
{
    public static class AppWebExtension
    {
        /// <summary>
        /// Decodes URL-safe Base64 ('-' and '_' for '+' and '/', padding left out) to UTF-8 text.
        /// </summary>
        public static string Base64UrlDecode(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var base64 = value.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
