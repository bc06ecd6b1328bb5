using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using Newtonsoft.Json;

namespace CyveNo.Web
{
    public static class WebHelper
    {
        private static readonly JsonSerializerSettings ScriptJsonSettings = new JsonSerializerSettings
        {
            StringEscapeHandling = StringEscapeHandling.EscapeHtml
        };

        /// <summary>
        /// Ends the login state: the forms ticket cookie and the session. The caller redirects.
        /// </summary>
        public static void LogOut()
        {
            var context = HttpContext.Current;
            FormsAuthentication.SignOut();

            if (context.Session != null)
            {
                context.Session.Clear();
                context.Session.Abandon();
            }
        }

        /// <summary>
        /// A value as a JavaScript literal (JSON) that is safe inside a script element.
        /// </summary>
        internal static string ToScriptJson(object value)
        {
            return JsonConvert.SerializeObject(value, ScriptJsonSettings);
        }

        /// <summary>
        /// Shows a message on the page: a message box in the markup (read without script) that the shared
        /// script's showMessage(title, message, isSuccess) takes over in the browser.
        /// </summary>
        internal static void ShowMessage(Page page, string title, string message, bool isSuccess)
        {
            var html = new StringBuilder();
            html.Append("<div class=\"alert ").Append(isSuccess ? "alert-success" : "alert-danger").Append("\" id=\"cyveno-msg\">");
            if (!string.IsNullOrEmpty(title))
                html.Append("<strong>").Append(HttpUtility.HtmlEncode(title)).Append("</strong> ");
            html.Append(HttpUtility.HtmlEncode(message)).Append("</div>");

            html.Append("<script>if (typeof showMessage === 'function') { document.getElementById('cyveno-msg').style.display = 'none'; showMessage(")
                .Append(ToScriptJson(title)).Append(", ")
                .Append(ToScriptJson(message)).Append(", ")
                .Append(isSuccess ? "true" : "false").Append("); }</script>");

            page.ClientScript.RegisterStartupScript(typeof(WebHelper), "cyveno-msg", html.ToString(), false);
        }
    }
}
