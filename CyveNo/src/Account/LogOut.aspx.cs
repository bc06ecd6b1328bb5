/*
 * Logs the current session out on any request, then redirects to the login page.
 */
using System;
using System.Web.UI;
using CyveNo.Core;
using CyveNo.Web;

namespace CyveNo.Account
{
    public partial class LogOut : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //logout
            WebHelper.LogOut();
            Response.Redirect(PageRedirectionUrl.Login);
        }
    }
}
