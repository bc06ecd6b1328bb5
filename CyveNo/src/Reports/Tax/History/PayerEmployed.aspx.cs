/*
 * Passes the merchant code, service user info, and the resolved registration and assessment
 * service URLs to page script through ScriptVars on every load. It also passes "sa", which holds
 * the reference number for self-service users and null for all other users.
 */
using System;

namespace CyveNo.Reports.Tax.History
{
    public partial class PayerEmployed : CyveNo.Web.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("rurl", ResolveUrl(Core.PageRedirectionUrl.RegistrationServiceUrl));
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("sa", (GetUserSettings.IsSelfServiceUser) ? GetUserSettings.ReferenceNumber : null);
        }
    }
}
