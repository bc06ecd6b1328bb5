/*
 * Prepares the individual new-returns page, whose work is done in script. It hands over the
 * merchant, the self-service reference (null for staff), the service user, the assessment, TCC and
 * confirmation URLs, the fiscal years and the income sources.
 */
using System;
using System.Linq;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Individual
{
    public class NewReturns : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sa", GetUserSettings.IsSelfServiceUser ? GetUserSettings.ReferenceNumber : null);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
            ScriptVars.Add("aurl", ResolveUrl(Core.PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("turl", ResolveUrl(Core.PageRedirectionUrl.TaxClearanceServiceUrl));
            ScriptVars.Add("curl", ResolveUrl(Core.PageRedirectionUrl.IncomeTaxReturnsConfirmationPage));
            ScriptVars.Add("yrs", _entityManager.GetFiscalYear());
            ScriptVars.Add("bts", _entityManager.GetIncomeSource().ToList());
        }
    }
}
