using System;
using Newtonsoft.Json;

namespace GalriNo.WebApi.ExceptionHandling
{
    /// <summary>An exception that escaped a Web API action, with the request it happened in.</summary>
    public class GlobalExceptionInfo
    {
        [JsonIgnore]
        public Exception Exception { get; set; }

        /// <summary>The messages of the exception and its inner exceptions, outermost first.</summary>
        public string ExceptionMessage { get; set; }

        public string RequestMethod { get; set; }
        public string RequestUri { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
