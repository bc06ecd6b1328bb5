using System.Collections.Generic;
using System.Diagnostics;
using System.Web.Http.ExceptionHandling;

namespace GalriNo.WebApi.ExceptionHandling
{
    /// <summary>Web API exception logger: each unhandled exception is described in a <see cref="GlobalExceptionInfo"/> and passed to <see cref="LogException"/>.</summary>
    public abstract class GlobalExceptionLogger : ExceptionLogger
    {
        public override void Log(ExceptionLoggerContext context)
        {
            var messages = new List<string>();
            for (var e = context.Exception; e != null; e = e.InnerException)
                messages.Add(e.Message);

            LogException(new GlobalExceptionInfo
            {
                Exception = context.Exception,
                ExceptionMessage = string.Join(" --> ", messages),
                RequestMethod = context.Request?.Method.Method,
                RequestUri = context.Request?.RequestUri?.ToString()
            });
        }

        /// <summary>Writes the exception; by default to the trace listeners.</summary>
        protected virtual void LogException(GlobalExceptionInfo globalExceptionInfo)
        {
            Trace.TraceError("{0}{1}{2}", globalExceptionInfo, System.Environment.NewLine, globalExceptionInfo.Exception);
        }
    }
}
