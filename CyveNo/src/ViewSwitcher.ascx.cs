/*
 * Renders a toggle between the mobile and desktop views of friendly-URL pages. It detects the
 * current view, names the other one, and builds a link to the FriendlyUrls switch-view route
 * carrying the current raw URL as ReturnUrl.
 */
using Microsoft.AspNet.FriendlyUrls.Resolvers;
using System.Web;

namespace CyveNo
{
    public partial class ViewSwitcher : System.Web.UI.UserControl
    {
        protected string CurrentView { get; private set; }
        protected string AlternateView { get; private set; }
        protected string SwitchUrl { get; private set; }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            bool isMobileView = WebFormsFriendlyUrlResolver.IsMobileView(new HttpContextWrapper(Context));
            CurrentView = isMobileView ? "Mobile" : "Desktop";
            AlternateView = isMobileView ? "Desktop" : "Mobile";
            var switchRouteName = "AspNet.FriendlyUrls.SwitchView";
            var switchRoute = System.Web.Routing.RouteTable.Routes[switchRouteName];
            // Without that registered route no switch URL can be built, so the control hides
            // itself instead.
            if (switchRoute == null)
            {
                Visible = false;
                return;
            }
            var switchUrl = GetRouteUrl(switchRouteName, new { view = AlternateView, __FriendlyUrls_SwitchViews = true });
            switchUrl += "?ReturnUrl=" + System.Web.HttpUtility.UrlEncode(Request.RawUrl);
            SwitchUrl = switchUrl;
        }
    }
}
