/*
 * The project's own overloads beside LibLog's LogExtensions (generated from the LibLog package into
 * obj/): objects handed to Debug, Info or Warn are written as JSON, and Information is the name the
 * general and mail loggers of CyveNoLog are called with.
 */
using GalriNo.Json.Extensions;

namespace CyveNo.Core.Logging
{
    public static partial class LogExtensions
    {
        public static void Debug(this ILog logger, object message)
        {
            logger.Log(LogLevel.Debug, () => message.ToJsonString());
        }

        public static void Info(this ILog logger, object message)
        {
            logger.Log(LogLevel.Info, () => message.ToJsonString());
        }

        public static void Warn(this ILog logger, object message)
        {
            logger.Log(LogLevel.Warn, () => message.ToJsonString());
        }

        public static void Information(this ILog logger, string message)
        {
            logger.Info(message);
        }
    }
}
