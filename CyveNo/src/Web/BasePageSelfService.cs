using System;
using System.Web.UI;
using GalriNo.Extensions;
using GalriNo.Web.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Data.Entity;
using CyveNo.Utils;
using CyveNo.Web.Utilities;

namespace CyveNo.Web
{
    /// <summary>
    /// Base of the pages open without login (sign in, password, activation, registration return, notice).
    /// The merchant is the one of the host name, else the one of the signed-in user if any.
    /// </summary>
    public class BasePageSelfService : Page
    {
        protected EntityManager _entityManager;
        protected string _merchantCode;

        protected override void OnInit(EventArgs e)
        {
            _merchantCode = EntityManager.GetMerchantCode(MiWebHelper.GetDomainNameFromRequest(Request));

            if (string.IsNullOrWhiteSpace(_merchantCode) && CookieLoginHelper.TryGetLogin(Context, out _, out var merchantCode))
                _merchantCode = merchantCode;

            if (EntityManager.IsMerchantValid(_merchantCode))
                _entityManager = new EntityManager(_merchantCode);

            base.OnInit(e);
        }

        public string GetMerchantCode => _merchantCode;

        /// <summary>
        /// The site's absolute root URL without the closing slash, so that "~/..." paths resolve against it.
        /// </summary>
        public TssServerDto ServerDto => new TssServerDto { BaseUrl = MiWebHelper.ResolveServerUrl("~/").TrimEnd('/') };

        /// <summary>
        /// The account in the link (segment 2 = its user type) is a self-service payer or agent.
        /// </summary>
        public bool IsSelfServiceAccount => Request.GetQueryStringValue<UserType>(2).IsIn(UserType.SelfServicePayer, UserType.SelfServiceAgent);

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
