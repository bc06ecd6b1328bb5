/*
 * Turns objects into JSON strings with Newtonsoft.Json and parses JSON strings back into objects.
 * Both ToJsonString overloads build a fresh JsonSerializerSettings on each call from their flags.
 * Both put MiDateTimeConverter first, so DateTime values pass through Clock.Normalize when
 * written. The non-generic form forwards to the generic one with T as object. FromJsonString
 * deserializes with Newtonsoft's default settings and adds no converter.
 */
using GalriNo.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GalriNo.Json.Extensions
{
    /// <summary>
    /// 对Newtonsoft.Json的扩展
    /// </summary>
    public static class JsonExtensions
    {
        static JsonExtensions()
        {
        }

        /// <summary>
        /// 序列化为json字符串
        /// </summary>
        /// <param name="obj">object instance</param>
        /// <param name="camelCase">驼峰</param>
        /// <param name="indented">是否以json格式缩进和添加换行</param>
        public static string ToJsonString(this object obj, bool camelCase = true, bool indented = true, bool? ignoreNullValues = null)
        {
            // The explicit <object> argument and the bool? parameter bind this call to the
            // four-parameter generic overload, not to the (preserveReferences, camelCase,
            // indented) one.
            return ToJsonString<object>(obj, camelCase, indented, ignoreNullValues);
        }

        /// <summary>
        /// <see cref="ToJsonString(object,bool,bool)"/>的泛型重载
        /// </summary>
        /// <typeparam name="T">指定泛型</typeparam>
        /// <param name="obj">object instance</param>
        /// <param name="camelCase">驼峰</param>
        /// <param name="indented">是否以json格式缩进和添加换行</param>
        /// <param name="ignoreNullValues">leave out null members (bool? keeps this apart from the (preserveReferences, camelCase, indented) overload)</param>
        public static string ToJsonString<T>(this T obj, bool camelCase = true, bool indented = true, bool? ignoreNullValues = null)
        {
            var jsonSerializerSetting = new JsonSerializerSettings();
            // Only an explicit true drops null members; null and false both keep them in the
            // output.
            if (ignoreNullValues == true) jsonSerializerSetting.NullValueHandling = NullValueHandling.Ignore;
            if (camelCase)
            {
                jsonSerializerSetting.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }
            if (indented)
            {
                jsonSerializerSetting.Formatting = Formatting.Indented;
            }
            //处理循环引用
            jsonSerializerSetting.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            // With Objects, each object is written with an $id, and a later occurrence of the same
            // instance is written as a $ref instead of being serialized again.
            jsonSerializerSetting.PreserveReferencesHandling = PreserveReferencesHandling.Objects;
            // Inserting at index 0 puts this converter ahead of any other converter in the list.
            jsonSerializerSetting.Converters.Insert(0, new MiDateTimeConverter());
            return JsonConvert.SerializeObject(obj, jsonSerializerSetting);
        }

        /// <summary>
        /// Unlike the overload above, this one has no null-skipping option. Reference handling is
        /// switched on only when preserveReferences is true; otherwise Newtonsoft's default loop
        /// and reference settings apply.
        /// </summary>
        public static string ToJsonString<T>(this T obj, bool preserveReferences, bool camelCase, bool indented)
        {
            var jsonSerializerSetting = new JsonSerializerSettings();

            if (camelCase)
            {
                jsonSerializerSetting.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }

            if (indented)
            {
                jsonSerializerSetting.Formatting = Formatting.Indented;
            }

            if (preserveReferences)
            {
                //处理循环引用
                jsonSerializerSetting.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                jsonSerializerSetting.PreserveReferencesHandling = PreserveReferencesHandling.Objects;
            }
            jsonSerializerSetting.Converters.Insert(0, new MiDateTimeConverter());
            return JsonConvert.SerializeObject(obj, jsonSerializerSetting);
        }

        /// <summary>
        /// json字符串序列化为指定类
        /// </summary>
        /// <param name="obj">json string</param>
        public static T FromJsonString<T>(this string obj)
        {
            return JsonConvert.DeserializeObject<T>(obj);
        }
    }
}
