using System;

namespace GalriNo.Exceptions
{
    /// <summary>A business error whose message can be shown to the user.</summary>
    public class KnownException : Exception
    {
        public KnownException(string message) : base(message)
        {
        }
    }
}
