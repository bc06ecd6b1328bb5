namespace GalriNo.Domain
{
    /// <summary>
    /// The outcome of an operation: whether it succeeded, a code ("00" success), a message and the result.
    /// </summary>
    public class GalriNoResponseStatus<T>
    {
        public bool Status { get; set; }
        public string StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public T ResponseObject { get; set; }
    }

    /// <summary>A response status whose result is an entity.</summary>
    public class GalriNoResponseStatusEntity<T> : GalriNoResponseStatus<T>
    {
    }
}
