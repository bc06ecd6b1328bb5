/*
 * Logging contract that takes the message as a Func<string>, so an implementation can put off
 * building the text.
 */
using System;

namespace CyveNo.Core.Logging
{
    public interface ILog
    {
        bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }
}
