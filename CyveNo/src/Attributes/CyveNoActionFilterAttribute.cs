/*
 * A Web API action filter that, before each action, stores the merchant code taken from the
 * request header and logs the request host.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using GalriNo.WebApi.Extensions;

using CyveNo.Core.Logging;
using GalriNo.Extensions;

namespace CyveNo.Attributes
{
    public class CyveNoActionFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // The default applies only when the header is absent. A header that is present but
            // blank leaves no merchantCode property.
            var mc = actionContext.Request.GetHeaderValue<string>("Tss-Merchant") ?? "WELBEBEX";
            if (mc.IsNotNullOrWhiteSpace())
            {
                // Properties.Add throws if "merchantCode" is already set on this request.
                actionContext.Request.Properties.Add("merchantCode", mc);
            }

            CyveNoLog.Log.Info(actionContext.Request.RequestUri.Host);
            base.OnActionExecuting(actionContext);
        }
    }
}
