using System.Web;
using GalriNo.Extensions;

namespace GalriNo.Web.Configuration
{
    /// <summary>The current ASP.NET session's values by key.</summary>
    public static class SessionManager
    {
        public static void Save(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        public static T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        /// <summary>The stored value as <typeparamref name="T"/>, or <paramref name="defaultValue"/> when there is none.</summary>
        public static T Get<T>(string key, T defaultValue)
        {
            var value = HttpContext.Current.Session[key];
            return value is T typed ? typed : value.ToOrDefault(defaultValue);
        }

        public static void Remove(string key)
        {
            HttpContext.Current.Session.Remove(key);
        }
    }
}
