using System;
using System.Web;
using System.Web.Security;

namespace CyveNo.Web.Utilities
{
    /// <summary>
    /// The login state after a checked sign-in: a forms authentication ticket (Name = username,
    /// UserData = merchant code) in the forms cookie, and the same two values in the session.
    /// The password is checked before and kept nowhere.
    /// </summary>
    public static class CookieLoginHelper
    {
        public const string UsernameSessionKey = "tss_un";
        public const string MerchantCodeSessionKey = "tss_mc";

        /// <summary>
        /// Remembered login: the ticket cookie lasts <paramref name="days"/> days.
        /// </summary>
        public static void CreateLoginCookie(string username, string password, string merchant, int days)
        {
            SignIn(username, merchant, true, DateTime.Now.AddDays(days));
        }

        /// <summary>
        /// Login for the browser session: the ticket cookie ends with the browser, the ticket after the forms timeout.
        /// </summary>
        public static void CreateLoginSession(string username, string password, string merchant)
        {
            // reads the forms settings (under Mono Timeout stays zero until this is done)
            FormsAuthentication.Initialize();
            SignIn(username, merchant, false, DateTime.Now.Add(FormsAuthentication.Timeout));
        }

        /// <summary>
        /// The signed-in username and merchant code: from the session, else from the forms ticket.
        /// </summary>
        public static bool TryGetLogin(HttpContext context, out string username, out string merchantCode)
        {
            username = context.Session?[UsernameSessionKey] as string;
            merchantCode = context.Session?[MerchantCodeSessionKey] as string;
            if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(merchantCode))
                return true;

            // IsAuthenticated through IIdentity: Mono's FormsIdentity is no ClaimsIdentity
            var user = context.User;
            if (user != null && user.Identity.IsAuthenticated && user.Identity is FormsIdentity identity)
            {
                username = identity.Ticket.Name;
                merchantCode = identity.Ticket.UserData;
                return !string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(merchantCode);
            }

            username = merchantCode = null;
            return false;
        }

        private static void SignIn(string username, string merchant, bool isPersistent, DateTime expiration)
        {
            var context = HttpContext.Current;

            var ticket = new FormsAuthenticationTicket(1, username, DateTime.Now, expiration, isPersistent, merchant,
                FormsAuthentication.FormsCookiePath);

            var cookie = new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket))
            {
                HttpOnly = true,
                Secure = FormsAuthentication.RequireSSL,
                Path = FormsAuthentication.FormsCookiePath
            };
            if (!string.IsNullOrEmpty(FormsAuthentication.CookieDomain))
                cookie.Domain = FormsAuthentication.CookieDomain;
            if (isPersistent)
                cookie.Expires = ticket.Expiration;

            context.Response.Cookies.Set(cookie);

            // a new login starts with a clean session (no menu or page values of a previous user)
            context.Session.Clear();
            context.Session[UsernameSessionKey] = username;
            context.Session[MerchantCodeSessionKey] = merchant;
        }
    }
}
