using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace GalriNo.WebApi.Security.Attributes
{
    /// <summary>Lets an action run only for multipart/form-data requests (uploads); others get 415 Unsupported Media Type.</summary>
    public class MiMimeMultipartAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var content = actionContext.Request.Content;
            if (content == null || !content.IsMimeMultipartContent("form-data"))
            {
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.UnsupportedMediaType);
            }
        }
    }
}
