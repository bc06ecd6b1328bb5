/*
 * Keeps one logger for the class and two named ones (general, cloud-storage mail), created once by
 * the static constructor, and writes any passed exception at fatal level under a fixed prefix.
 */
using System;

namespace CyveNo.Core.Logging
{
    public static class CyveNoLog
    {
        public static ILog Log { get; private set; }
        public static ILog GenericLog { get; private set; }
        public static ILog CloudStorageMailLog { get; private set; }
        static CyveNoLog()
        {
            Log = LogProvider.GetCurrentClassLogger();
            GenericLog = LogProvider.GetLogger("GenericLog");
            CloudStorageMailLog = LogProvider.GetLogger("CloudStorageMailLog");
        }
        public static void LogException(this Exception exception)
        {
            Log.FatalException($"LogException :: ", exception);
        }
    }
}
