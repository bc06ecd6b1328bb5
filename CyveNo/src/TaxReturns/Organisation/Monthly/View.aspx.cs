/*
 * Shows a tax agent's monthly returns summary using friendly-URL segments: segment 1 holds the
 * Base64 agent reference number, 2 the month and 3 the year. Page_Load publishes these values to
 * script on every request. On first load it fetches the summary and redirects to the 404 page when
 * the entity manager returns null.
 */
using System;
using System.Web.UI.WebControls;
using CyveNo.Core;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Utils;
using CyveNo.Core.Extensions;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Monthly
{
    public partial class View : BasePage
    {
        private TaxAgentAnnualReturnSummaryViewModel _agentReturnSummary;
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
            if (!IsPostBack)
            {
                var response = LoadAnnualReturns();
                if (!response)
                {
                    Response.Redirect(PageRedirectionUrl.Error404);
                    return;
                }
            }
        }

        /// <summary>
        /// Segment 1 is decoded from Base64 before use, so links to this page must carry the
        /// encoded reference number.
        /// </summary>
        protected string GetTaxAgentReferenceNumber => Request.GetQueryStringValue<string>().FromBase64String();

        protected int GetMonth => Request.GetQueryStringValue<int>(2);

        protected int GetYear => Request.GetQueryStringValue<int>(3);

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("aurl", ResolveUrl(PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("arn", GetTaxAgentReferenceNumber);
            ScriptVars.Add("yr", GetYear);
            ScriptVars.Add("mt", GetMonth);
        }
        protected TaxAgentAnnualReturnSummaryViewModel GetItem => _agentReturnSummary;

        protected bool LoadAnnualReturns()
        {
            _agentReturnSummary = _entityManager.GetTaxAgentMonthlyReturnsSummary(GetTaxAgentReferenceNumber, GetYear, GetMonth);
            return _agentReturnSummary != null;
        }
    }
}
