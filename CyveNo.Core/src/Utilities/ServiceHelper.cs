/*
 * Creates an HttpClient that holds the given base address, asks for JSON responses, and sends UCC
 * and PCC headers with empty values. The caller owns the client.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace CyveNo.Core.Utilities
{
    public class ServiceHelper
    {
        public HttpClient InitializeClient(string  apiBaseUrls)
        {
            HttpClient client = new HttpClient()
            {
                BaseAddress = new System.Uri(apiBaseUrls)
            };
            // Clearing first leaves only the headers added below.
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("UCC", "");
            client.DefaultRequestHeaders.Add("PCC", "");
            return client;

        }
    }
}
