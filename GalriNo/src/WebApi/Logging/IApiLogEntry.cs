using System;

namespace GalriNo.WebApi.Logging
{
    /// <summary>What is logged of one Web API call; <typeparamref name="T"/> is the type of its text fields.</summary>
    public interface IApiLogEntry<T>
    {
        T Machine { get; set; }
        T RequestIpAddress { get; set; }
        T RequestMethod { get; set; }
        T RequestUri { get; set; }
        T RequestHeaders { get; set; }
        T RequestContentType { get; set; }
        T RequestContentBody { get; set; }
        DateTime? RequestTimestamp { get; set; }
        T ResponseStatusCode { get; set; }
        T ResponseContentType { get; set; }
        T ResponseContentBody { get; set; }
        DateTime? ResponseTimestamp { get; set; }
    }
}
