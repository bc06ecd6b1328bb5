/*
 * Global Web API exception logger that writes a marker line, then the whole exception info, then
 * the exception and its message at error level to the application log.
 */
using System;
using System.Web;
using GalriNo.Web.Configuration;
using GalriNo.WebApi.ExceptionHandling;
using CyveNo.Core.Logging;

namespace CyveNo.Handlers
{
    public class TssGlobalExceptionLogger : GlobalExceptionLogger
    {
        protected override void LogException(GlobalExceptionInfo globalExceptionInfo)
        {
            CyveNoLog.Log.Info("TssGlobalExceptionLogger");
            CyveNoLog.Log.Info(globalExceptionInfo);
            CyveNoLog.Log.ErrorException("TssGlobalExceptionLogger LogException", globalExceptionInfo.Exception, globalExceptionInfo.ExceptionMessage);
        }
    }
}
