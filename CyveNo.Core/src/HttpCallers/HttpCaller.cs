/*
 * Serialises an object to UTF-8 JSON, posts it to a URL and deserialises the reply with
 * System.Text.Json's default case-sensitive property matching. Each call creates and disposes its
 * own HttpClient.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using CyveNo.Core.Domain;

namespace CyveNo.Core.HttpCallers
{
    public static class HttpCaller
    {
         /// <summary>
         /// Reads the body whatever the status code, so an error reply is still parsed into
         /// Response&lt;T&gt;, or throws JsonException if the body is not JSON.
         /// </summary>
         public static async Task<Response<T>> PostAsync<T>(string url,object data)
         {
            using HttpClient httpClient = new();
            var jsonData = JsonSerializer.Serialize(data);
            using var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
            using var response = await httpClient.PostAsync(url,content);
            string responseString = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response<T>>(responseString);
            
         }
         
        public static async Task<TResponse> SendPostRequestAsync<TResponse>(string url, object data)
        {
            using HttpClient httpClient = new();
            var jsonData = JsonSerializer.Serialize(data);
            var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(url, content);
            // Because of this check, only 2xx replies are ever deserialised.
            response.EnsureSuccessStatusCode(); // Throws if status code is not successful
            var responseString = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<TResponse>(responseString);
        }
        
    }
}
