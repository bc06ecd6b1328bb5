/*
 * Enables friendly URLs with the custom resolver. AutoRedirectMode Off means requests that include
 * .aspx are served as they are rather than redirected to the extensionless form.
 */
using Microsoft.AspNet.FriendlyUrls;
using System.Web.Http;
using System.Web.Routing;

namespace CyveNo
{
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            var settings = new FriendlyUrlSettings {AutoRedirectMode = RedirectMode.Off};
            routes.EnableFriendlyUrls(settings,new MyWebFormsFriendlyUrlResolver());
        }
    }
}
