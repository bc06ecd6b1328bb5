/*
 * Keeps one logger for the class, created once by the static constructor, and writes any passed
 * exception at fatal level under a fixed prefix.
 */
using System;

namespace CyveNo.Core.Logging
{
    public class CyveNoLog
    {
        public static ILog Log { get; private set; }
        static CyveNoLog()
        {
            Log = LogProvider.GetCurrentClassLogger();
        }
        public static void LogException(Exception exception)
        {
            Log.FatalException($"LogException :: ", exception);
        }
    }
}
