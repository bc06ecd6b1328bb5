/*
 * Friendly URL resolver that refuses to switch to a mobile master page when the suffix is Mobile
 * and defers to the base resolver for any other suffix.
 */
using Microsoft.AspNet.FriendlyUrls.Resolvers;
using System.Web;
using System.Web.UI;

namespace CyveNo
{
  public class MyWebFormsFriendlyUrlResolver : WebFormsFriendlyUrlResolver
  {
    protected override bool TrySetMobileMasterPage(HttpContextBase httpContext, Page page, string mobileSuffix)
    {
      if (mobileSuffix == "Mobile")
        return false;
      return base.TrySetMobileMasterPage(httpContext, page, mobileSuffix);
    }
  }
}
