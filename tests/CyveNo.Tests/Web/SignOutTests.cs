/*
 * Builds an HTTP context with an in-process session and creates a login session for the DEMO
 * merchant. It reads that login back through the cookie helper, then logs out and checks that it
 * can no longer be read.
 */
using System.IO;
using System.Web;
using System.Web.SessionState;
using CyveNo.Web;
using CyveNo.Web.Utilities;
using Xunit;

namespace CyveNo.Tests.Web
{
    public class SignOutTests
    {
        [Fact]
        public void Sign_out_ends_the_login_state_that_sign_in_created()
        {
            // Called for its side effect: the static setup in WebTestContext (data context, app
            // paths, storage) runs before the request is built.
            WebTestContext.Controller<CyveNo.Controllers.AccountController>();
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/Account/LogOut", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // CreateLoginSession and LogOut take no context, so this context must be current
            // before either is called.
            HttpContext.Current = context;

            CookieLoginHelper.CreateLoginSession("admin@demo.example", "Passw0rd!", "DEMO");
            Assert.True(CookieLoginHelper.TryGetLogin(context, out var username, out var merchant));
            Assert.Equal("DEMO", merchant);

            WebHelper.LogOut();
            Assert.False(CookieLoginHelper.TryGetLogin(context, out _, out _));
        }
    }
}
