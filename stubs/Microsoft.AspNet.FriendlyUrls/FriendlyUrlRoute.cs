// Stand-in for Microsoft.AspNet.FriendlyUrls: the route EnableFriendlyUrls adds. Requests for real files and
// directories never reach it (RouteCollection.RouteExistingFiles is false); paths with no matching page fall through.
using System.Collections.Generic;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Routing;
using System.Web.UI;
using Microsoft.AspNet.FriendlyUrls.Resolvers;

namespace Microsoft.AspNet.FriendlyUrls
{
    internal class FriendlyUrlRoute : RouteBase
    {
        internal const string SegmentsKey = "Microsoft.AspNet.FriendlyUrls.Segments";

        private readonly IFriendlyUrlResolver[] _resolvers;

        public FriendlyUrlRoute(IFriendlyUrlResolver[] resolvers)
        {
            _resolvers = resolvers;
        }

        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            var path = httpContext.Request.AppRelativeCurrentExecutionFilePath;
            foreach (var resolver in _resolvers)
            {
                if (FriendlyUrlPath.TryResolve(path, resolver.FileExtension, HostingEnvironment.VirtualPathProvider.FileExists,
                        out var virtualPath, out var segments))
                    return new RouteData(this, new FriendlyUrlRouteHandler(virtualPath, segments, resolver));
            }
            return null;
        }

        // This route only maps incoming URLs; it builds none.
        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values) => null;
    }

    internal class FriendlyUrlRouteHandler : IRouteHandler
    {
        private readonly string _virtualPath;
        private readonly IList<string> _segments;
        private readonly IFriendlyUrlResolver _resolver;

        public FriendlyUrlRouteHandler(string virtualPath, IList<string> segments, IFriendlyUrlResolver resolver)
        {
            _virtualPath = virtualPath;
            _segments = segments;
            _resolver = resolver;
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            requestContext.HttpContext.Items[FriendlyUrlRoute.SegmentsKey] = _segments;
            var handler = (IHttpHandler)BuildManager.CreateInstanceFromVirtualPath(_virtualPath, typeof(Page));
            _resolver.PreprocessHandler(requestContext.HttpContext, handler);
            return handler;
        }
    }
}
