using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Extensions;
using CyveNo.Data.Entity;
using CyveNo.Web.Utilities;

namespace CyveNo.Web
{
    /// <summary>
    /// Base of the pages for a signed-in user (staff or self-service). The login state written by
    /// CookieLoginHelper is restored before the page loads; without it the user is sent to the login page.
    /// </summary>
    public class BasePage : Page
    {
        protected EntityManager _entityManager;
        protected string _merchantCode;

        private UserSettings _userSettings;
        private ServiceUserInfo _serviceUserInfo;

        /// <summary>
        /// Variables for the page's script, written as one script block ahead of it: var name = JSON of value;
        /// </summary>
        protected Dictionary<string, object> ScriptVars { get; } = new Dictionary<string, object>();

        public UserSettings GetUserSettings => _userSettings;

        public ServiceUserInfo GetServiceUserInfoObject => _serviceUserInfo ??= _userSettings.MapToServiceUserInfo();

        protected override void OnInit(EventArgs e)
        {
            if (!CookieLoginHelper.TryGetLogin(Context, out var username, out var merchantCode)
                || !EntityManager.IsMerchantValid(merchantCode))
            {
                Response.Redirect(PageRedirectionUrl.Login);
                return;
            }

            _merchantCode = merchantCode;
            _entityManager = new EntityManager(_merchantCode);
            _userSettings = _entityManager.GetUserSettings(username);

            if (_userSettings == null)
            {
                Response.Redirect(PageRedirectionUrl.Login);
                return;
            }

            base.OnInit(e);
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);

            if (ScriptVars.Count == 0)
                return;

            var script = new StringBuilder();
            foreach (var scriptVar in ScriptVars)
                script.Append("var ").Append(scriptVar.Key).Append(" = ").Append(WebHelper.ToScriptJson(scriptVar.Value)).Append(";\n");

            ClientScript.RegisterClientScriptBlock(typeof(BasePage), "ScriptVars", script.ToString(), true);
        }

        protected void ShowMessage(string message, bool isSuccess = false)
        {
            WebHelper.ShowMessage(this, null, message, isSuccess);
        }

        protected void ShowMessage(string title, string message, bool isSuccess = false)
        {
            WebHelper.ShowMessage(this, title, message, isSuccess);
        }

        protected override void OnUnload(EventArgs e)
        {
            _entityManager?.Dispose();
            base.OnUnload(e);
        }
    }
}
