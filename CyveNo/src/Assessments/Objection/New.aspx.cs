/*
 * Passes to the page script the merchant code and the service user info. It also passes the
 * registration and assessment service URLs, and under "sa" the user's reference number for
 * self-service users or null for everyone else.
 */
using System;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;
using CyveNo.Utils;
using CyveNo.Web;
using GalriNo.Extensions;

namespace CyveNo.Assessments.Objection
{
    public partial class New : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            string sa = null;

            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sa", GetUserSettings.IsSelfServiceUser ? GetUserSettings.ReferenceNumber : sa);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
            ScriptVars.Add("rurl", ResolveUrl(Core.PageRedirectionUrl.RegistrationServiceUrl));
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
        }
    }
}
