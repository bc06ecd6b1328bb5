/*
 * Entry point from the reset email: on first load it saves the reset flag ("et" = 1) and the
 * decoded query-string code ("actCode") in session, then redirects to ChangePassword, which reads
 * and removes both.
 */
using System;
using System.Web.UI;
using GalriNo.Web.Configuration;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Extensions;
using CyveNo.Utils;

namespace CyveNo.Account
{
    public partial class PasswordReset : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                //assign session
                SessionManager.Save("et", 1);
                SessionManager.Save("actCode", GetPayerReferenceNumber);
                //redirect
                Response.Redirect(PageRedirectionUrl.ChangePassword);
            }
        }

         protected string GetPayerReferenceNumber => Request.GetQueryStringValue<string>(1).FromBase64String();
    }
}
