/*
 * Writes an object as its runtime type's assembly-qualified name, then a '|', then its JSON from
 * ToJsonString. Reading reverses this: it resolves that type with Type.GetType and deserializes
 * the JSON body into it with MiDateTimeConverter.
 */
using System;
using GalriNo.Json.Extensions;
using Newtonsoft.Json;

namespace GalriNo.Json
{
    public static class JsonSerializationHelper
    {
        private const char TypeSeperator = '|';

        public static string SerializeWithType(object obj)
        {
            return SerializeWithType(obj, obj.GetType());
        }

        public static string SerializeWithType(object obj, Type type)
        {
            var serializedBody = obj.ToJsonString();
            return $"{type.AssemblyQualifiedName}{TypeSeperator}{serializedBody}";
        }

        public static T DeserializeWithType<T>(string serializedObj)
        {
            return (T) DeserializeWithType(serializedObj);
        }

        public static object DeserializeWithType(string serializedObj)
        {
            // IndexOf takes the first '|', so the JSON body may itself contain '|'; a string with
            // no '|' gives -1, and Substring(0, -1) then throws.
            var typeSeparatorIndex = serializedObj.IndexOf(TypeSeperator);
            var type = Type.GetType(serializedObj.Substring(0, typeSeparatorIndex));
            var serializedBody = serializedObj.Substring(typeSeparatorIndex + 1);
            var setting = new JsonSerializerSettings();
            setting.Converters.Insert(0, new MiDateTimeConverter());
            return JsonConvert.DeserializeObject(serializedBody, type, setting);
        }
    }
}
