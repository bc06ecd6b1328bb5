/*
 * Holds one Web API exchange as flat fields: headers and bodies as text and nullable timestamps.
 * ToString gives the whole entry as one JSON object through Json.NET.
 */
using System;
using GalriNo.WebApi.Logging;
using Newtonsoft.Json;

namespace GalriNo.Domain
{
    /// <summary>One Web API call (request and response) as written to the log.</summary>
    public class GalriNoApiLogEntry : IApiLogEntry<string>
    {
        public string Machine { get; set; }
        public string RequestIpAddress { get; set; }
        public string RequestMethod { get; set; }
        public string RequestUri { get; set; }
        public string RequestHeaders { get; set; }
        public string RequestContentType { get; set; }
        public string RequestContentBody { get; set; }
        /// <summary>
        /// Null when no request time was recorded; the JSON then shows null for it.
        /// </summary>
        public DateTime? RequestTimestamp { get; set; }
        public string ResponseStatusCode { get; set; }
        public string ResponseContentType { get; set; }
        public string ResponseContentBody { get; set; }
        public DateTime? ResponseTimestamp { get; set; }

        public override string ToString()
        {
            // With Json.NET's default settings, every public property appears in the output, null
            // ones included.
            return JsonConvert.SerializeObject(this);
        }
    }
}
