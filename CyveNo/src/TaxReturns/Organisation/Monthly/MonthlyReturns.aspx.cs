/*
 * Gives client script, on every request including postbacks, the merchant code, the service user
 * info, the assessment years from the entity manager (called with false) and the resolved
 * assessment service URL, each under a short key.
 */
using System;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Service;
using CyveNo.Service.Organisation;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Monthly
{
    public partial class MonthlyReturns : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("yrSr", _entityManager.GetAssessmentYears(false));
            ScriptVars.Add("aurl", ResolveUrl(PageRedirectionUrl.AssessmentServiceUrl));
        }

    }
}
