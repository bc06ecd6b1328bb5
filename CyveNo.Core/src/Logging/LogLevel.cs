namespace CyveNo.Core.Logging
{
    /// <summary>
    /// Identifies the type of a log event
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
