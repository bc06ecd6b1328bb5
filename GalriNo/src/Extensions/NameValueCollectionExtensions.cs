using System.Collections.Generic;
using System.Collections.Specialized;

namespace GalriNo.Extensions
{
    public static class NameValueCollectionExtensions
    {
        /// <summary>The collection as a dictionary; entries without a key are left out, repeated keys keep their comma-joined values.</summary>
        public static Dictionary<string, string> ToSafeDictionary(this NameValueCollection collection)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var key in collection.AllKeys)
            {
                if (key != null) dictionary[key] = collection[key];
            }
            return dictionary;
        }
    }
}
