using System;
using System.Web;

namespace GalriNo.Web.Utilities
{
    public static class MiWebHelper
    {
        /// <summary>The absolute URL (scheme, host, port) of an app-relative ("~/…") or root-relative path, from the current request.</summary>
        public static string ResolveServerUrl(string virtualPath)
        {
            var path = virtualPath.StartsWith("~") ? VirtualPathUtility.ToAbsolute(virtualPath) : virtualPath;
            return new Uri(HttpContext.Current.Request.Url, path).AbsoluteUri;
        }

        /// <summary>The host name the request was addressed to.</summary>
        public static string GetDomainNameFromRequest(HttpRequest request)
        {
            return request.Url.Host;
        }
    }
}
