// Stand-in for Microsoft.AspNet.FriendlyUrls.Resolvers: the resolver that maps friendly URLs to .aspx pages
// and switches a page to its mobile master page for mobile browsers.
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;

namespace Microsoft.AspNet.FriendlyUrls.Resolvers
{
    public interface IFriendlyUrlResolver
    {
        // Extension of the files that friendly URLs point at, e.g. ".aspx".
        string FileExtension { get; }

        // Called with the handler created for a friendly URL, before it runs.
        void PreprocessHandler(HttpContextBase httpContext, IHttpHandler handler);
    }

    public class WebFormsFriendlyUrlResolver : IFriendlyUrlResolver
    {
        public virtual string FileExtension => ".aspx";

        public virtual void PreprocessHandler(HttpContextBase httpContext, IHttpHandler handler)
        {
            if (handler is Page page && IsMobileView(httpContext))
                page.PreInit += (sender, e) => TrySetMobileMasterPage(httpContext, page, "Mobile");
        }

        public static bool IsMobileView(HttpContextBase httpContext)
        {
            return httpContext.Request.Browser != null && httpContext.Request.Browser.IsMobileDevice;
        }

        // Site.Master -> Site.Mobile.Master when that file exists.
        protected virtual bool TrySetMobileMasterPage(HttpContextBase httpContext, Page page, string mobileSuffix)
        {
            var master = page.MasterPageFile;
            if (string.IsNullOrEmpty(master))
                return false;
            var mobileMaster = VirtualPathUtility.Combine(master, Path.GetFileNameWithoutExtension(master) + "." + mobileSuffix + Path.GetExtension(master));
            if (!HostingEnvironment.VirtualPathProvider.FileExists(mobileMaster))
                return false;
            page.MasterPageFile = mobileMaster;
            return true;
        }
    }
}
