/*
 * Sends the browser on to another URL as a form POST. The response becomes a self-submitting HTML
 * page that carries the given fields, and the request ends there.
 */
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;

namespace GalriNo.Web.Utilities
{
    public static class MiHttpHelper
    {
        /// <summary>Replaces the page's response with a form that the browser posts at once to <paramref name="url"/>, carrying <paramref name="data"/> as fields.</summary>
        public static void PostFormData(Page page, string url, NameValueCollection data)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><body onload=\"document.forms[0].submit();\">");
            // Attribute encoding stops quotes and ampersands in the URL or values from breaking
            // the markup.
            html.AppendFormat("<form method=\"post\" action=\"{0}\">", HttpUtility.HtmlAttributeEncode(url));
            foreach (string key in data)
            {
                html.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />",
                    HttpUtility.HtmlAttributeEncode(key), HttpUtility.HtmlAttributeEncode(data[key]));
            }
            html.Append("</form></body></html>");

            page.Response.Clear();
            page.Response.ContentType = "text/html";
            page.Response.Write(html.ToString());
            // Response.End stops page processing, so nothing is written after the form.
            page.Response.End();
        }
    }
}
