using System.Linq;
using System.Net.Http;
using GalriNo.Extensions;
using Newtonsoft.Json;

namespace GalriNo.WebApi.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        /// <summary>The first value of the request header converted to <typeparamref name="T"/>; the default when the header is absent or blank.</summary>
        public static T GetHeaderValue<T>(this HttpRequestMessage request, string name)
        {
            return request.Headers.TryGetValues(name, out var values) ? values.FirstOrDefault().To<T>() : default;
        }

        /// <summary>The request header's JSON value deserialised as <typeparamref name="T"/>; the default when absent or blank.</summary>
        public static T GetCustomType<T>(this HttpRequestMessage request, string name)
        {
            var json = request.GetHeaderValue<string>(name);
            return string.IsNullOrWhiteSpace(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
