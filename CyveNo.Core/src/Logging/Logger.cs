/*
 * Delegate form of ILog.Log with the same parameters; ILogProvider.GetLogger returns one.
 */
using System;

namespace CyveNo.Core.Logging
{
    public delegate bool Logger(LogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
}
