using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using GalriNo.Extensions;

namespace GalriNo.WebApi.Clients
{
    /// <summary>A JSON client for a remote service: relative URLs are resolved against the base URL.</summary>
    public class MiHttpServiceWrapper
    {
        private MiToken _token;

        public MiHttpServiceWrapper(string baseUrl) : this(baseUrl, null, null)
        {
        }

        /// <param name="baseUrl">the service's root (a missing trailing '/' is added, so that relative URLs keep its path)</param>
        /// <param name="token">the bearer token to send, or null</param>
        /// <param name="handler">the message handler to send through, or null for the default one</param>
        public MiHttpServiceWrapper(string baseUrl, MiToken token, HttpMessageHandler handler)
        {
            HttpClient = handler == null ? new HttpClient() : new HttpClient(handler);
            HttpClient.BaseAddress = new Uri(baseUrl.EnsureEndsWith('/'));
            HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            Token = token;
        }

        public HttpClient HttpClient { get; }

        public MiToken Token
        {
            get => _token;
            set
            {
                _token = value;
                HttpClient.DefaultRequestHeaders.Authorization = string.IsNullOrEmpty(value?.AccessToken)
                    ? null
                    : new AuthenticationHeaderValue("Bearer", value.AccessToken);
            }
        }

        /// <summary>POSTs <paramref name="model"/> as JSON and returns the response as it is.</summary>
        public HttpResponseMessage PostToRemoteService<TModel>(string apiUri, TModel model)
        {
            return HttpClient.PostAsJsonAsync(apiUri, model).Result;
        }

        /// <summary>POSTs <paramref name="model"/> as JSON and reads the JSON answer; throws when the status isn't a success.</summary>
        public TResponse PostToRemoteService<TModel, TResponse>(string apiUri, TModel model)
        {
            var response = PostToRemoteService(apiUri, model);
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsAsync<TResponse>().Result;
        }

        /// <summary>GETs <paramref name="apiUri"/> with <paramref name="parameters"/> as query string and reads the JSON answer.</summary>
        public T GetRemoteService<T>(string apiUri, Dictionary<string, string> parameters)
        {
            return GetRemoteServiceAsync<T>(apiUri, parameters).Result;
        }

        public async Task<T> GetRemoteServiceAsync<T>(string apiUri, Dictionary<string, string> parameters)
        {
            var query = parameters == null || parameters.Count == 0
                ? string.Empty
                : (apiUri.Contains("?") ? "&" : "?") + string.Join("&", parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
            var response = await HttpClient.GetAsync(apiUri + query).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsAsync<T>().ConfigureAwait(false);
        }
    }
}
