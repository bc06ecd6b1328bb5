// Stand-in for Microsoft.AspNet.FriendlyUrls: EnableFriendlyUrls, GetFriendlyUrlSegments and FriendlyUrl.Href.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.Routing;
using Microsoft.AspNet.FriendlyUrls.Resolvers;

namespace Microsoft.AspNet.FriendlyUrls
{
    public static class RouteCollectionExtensions
    {
        // AutoRedirectMode Off (the only mode used): requests naming the .aspx file are served as they are, not redirected.
        public static void EnableFriendlyUrls(this RouteCollection routes, FriendlyUrlSettings settings, params IFriendlyUrlResolver[] resolvers)
        {
            routes.Add(new FriendlyUrlRoute(resolvers));
        }
    }

    public static class HttpRequestExtensions
    {
        // The URL segments after the page path, e.g. ["abc"] for /Account/ChangePassword/abc.
        public static IList<string> GetFriendlyUrlSegments(this HttpRequest request)
        {
            return HttpContext.Current?.Items[FriendlyUrlRoute.SegmentsKey] as IList<string> ?? new List<string>();
        }
    }

    public static class FriendlyUrl
    {
        // "~/Registration/Payer/New", "abc" -> "/Registration/Payer/New/abc"
        public static string Href(string virtualPath, params object[] pathSegments)
        {
            var url = VirtualPathUtility.ToAbsolute(virtualPath).TrimEnd('/');
            foreach (var segment in pathSegments)
                url += "/" + Uri.EscapeDataString(Convert.ToString(segment, CultureInfo.InvariantCulture) ?? "");
            return url;
        }
    }
}
