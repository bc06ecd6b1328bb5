/*
 * Each call goes through SendAsync in a fixed order. It fills a fresh entry from the request,
 * passes the request to the inner handler, adds the response's status and body, then awaits
 * LogTransactionToDataStore and returns the response unchanged. Only the entry's runtime type is
 * shared across calls, so concurrent calls never write to the same entry.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GalriNo.WebApi.Logging
{
    /// <summary>
    /// A message handler that records each Web API call (request, then response) in a log entry and hands it to
    /// <see cref="LogTransactionToDataStore"/>. The entry given to the constructor sets the entry type:
    /// every call gets a new entry of that type.
    /// </summary>
    public abstract class MiApiLogHandler : DelegatingHandler
    {
        private readonly Type _entryType;

        protected MiApiLogHandler(IApiLogEntry<string> apiLogEntry)
        {
            // Only the type is kept, and the instance passed in is never filled. That type needs a
            // public parameterless constructor, or Activator.CreateInstance in SendAsync throws.
            _entryType = apiLogEntry.GetType();
        }

        protected abstract Task<bool> LogTransactionToDataStore(HttpRequestMessage request, IApiLogEntry<string> apiLogEntry, CancellationToken cancellationToken);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var entry = (IApiLogEntry<string>)Activator.CreateInstance(_entryType);
            entry.Machine = Environment.MachineName;
            // This is null when no ASP.NET request context is present.
            entry.RequestIpAddress = HttpContext.Current?.Request.UserHostAddress;
            entry.RequestMethod = request.Method.Method;
            entry.RequestUri = request.RequestUri?.ToString();
            entry.RequestHeaders = Flatten(request.Headers);
            entry.RequestTimestamp = DateTime.Now;
            if (request.Content != null)
            {
                entry.RequestContentType = request.Content.Headers.ContentType?.ToString();
                // ReadAsStringAsync buffers the content, so the controller can still read the body
                // afterwards.
                entry.RequestContentBody = await request.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            entry.ResponseStatusCode = ((int)response.StatusCode).ToString();
            // The two timestamps bracket the inner handler, so their difference covers the action
            // but not the response body read.
            entry.ResponseTimestamp = DateTime.Now;
            if (response.Content != null)
            {
                entry.ResponseContentType = response.Content.Headers.ContentType?.ToString();
                entry.ResponseContentBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }

            // The store write is awaited before the response is returned, so its time adds to
            // every call.
            await LogTransactionToDataStore(request, entry, cancellationToken).ConfigureAwait(false);
            return response;
        }

        private static string Flatten(HttpHeaders headers)
        {
            // For example, Accept with values a and b plus Host x gives "Accept: a, b; Host: x".
            return string.Join("; ", headers.Select(h => $"{h.Key}: {string.Join(", ", h.Value)}"));
        }
    }
}
