using System;
using System.Web;
using GalriNo.Web.Configuration;
using GalriNo.Web.StringResources;
using GalriNo.WebApi.ExceptionHandling;
using CyveNo.Core.Configuration;
using CyveNo.Core.Logging;
using CyveNo.Data.StringResources;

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
