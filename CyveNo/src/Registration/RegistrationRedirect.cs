/*
 * On first load, forwards a self-service user to a remote registration service by posting a form.
 * The first query value selects the payer type and the second selects new or edit. For edits, the
 * third value is also sent as Utin. The merchant's remote URL, with an endpoint name added to it,
 * is where the form is posted.
 */
using System;
using System.Collections.Specialized;
using System.Web.UI.HtmlControls;
using GalriNo.Extensions;
using GalriNo.Web.Utilities;
using CyveNo.Core;
using CyveNo.Core.Logging;
using CyveNo.Utils;
using static CyveNo.Global.Configs;

namespace CyveNo.Registration
{
    public class RegistrationRedirect : CyveNo.Web.BasePageSelfService
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The redirect runs only on the first request, never on postbacks.
            if (IsPostBack) return;
            ProcessRedirection();
            return;
        }

        private void ProcessRedirection()
        {
            var payerType = GetPayerType;
            // The return URL ends with the payer type as its last path segment, for example
            // ".../I" for a payer. When the type is null, the URL ends in a bare slash.
            var nvc = new System.Collections.Specialized.NameValueCollection
            {
                {"Channelcode", "SE"},
                {"ReturnUrl", MiWebHelper.ResolveServerUrl($"{PageRedirectionUrl.RegistrationConfirmationPage}/{payerType}")},
                {"MerchantCode", GetMerchantCode}
            };

            var remUrl = _entityManager.GetMerchantLocalSettingValue(CyveNo.Core.Domain.MerchantLocalSettingEnum.RegistrationApiRemoteUrl);
            var postUrl = (string)null;
            // remUrl and the endpoint name are joined with no separator, so the stored setting
            // must supply its own trailing one. In either branch an unrecognised payer type leaves
            // postUrl null.
            if (GetTransType == "new")
            {
                if (payerType == "I") postUrl = $"{remUrl}Individual";
                else if (payerType == "O") postUrl = $"{remUrl}Organization";
            }
            else
            {
                nvc.Add("Utin", GetUtin);
                if (payerType == "I") postUrl = $"{remUrl}EditIndReg";
                else if (payerType == "O") postUrl = $"{remUrl}EditOrgReg";
            }


            CyveNoLog.Log.Debug(nvc.ToSafeDictionary());
            // With no postUrl nothing is posted, but the fields have already been logged.
            if (postUrl.IsNotNullOrWhiteSpace())
                MiHttpHelper.PostFormData(this, postUrl, nvc);
        }

        public string GetPayerType
        {
            get
            {
                var p = Request.GetQueryStringValue<string>(1);
                if (p.IsNullOrWhiteSpace()) return null;
                p = p.ToLower();
                // The match ignores case: "payer" maps to I, "agent" maps to O, and anything else,
                // including a missing value, gives null.
                if (p == "payer") return "I";
                if (p == "agent") return "O";
                return null;
            }
        }

        public string GetTransType
        {
            get
            {
                var p = Request.GetQueryStringValue<string>(2);
                // Any value other than "edit", including a missing one, counts as "new".
                if (p.IsNullOrWhiteSpace()) return "new";
                p = p.ToLower();
                if (p == "new") return "new";
                if (p == "edit") return "edit";
                return "new";
            }
        }

        protected string GetUtin => Request.GetQueryStringValue<string>(3);
    }
}
