/*
 * Displays a read-only annual return summary for a tax agent and year. On every request, Page_Load
 * publishes the merchant code, service user info, assessment service URL, reference number and
 * year to client script. On first load it also fetches the summary that GetItem exposes,
 * redirecting to the 404 page when none is found.
 */
using System;
using CyveNo.Core;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Annual
{
    public class View : BasePage
    {
        private TaxAgentAnnualReturnSummaryViewModel _agentReturnSummary;
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
            if (!IsPostBack)
            {
                var response = LoadAnnualReturns();
                // Postbacks skip the lookup, so GetItem is null on them.
                if (!response)
                {
                    Response.Redirect(PageRedirectionUrl.Error404);
                    return;
                }
            }
        }

        protected string GetTaxAgentReferenceNumber
        {
            get
            {
                // The reference number arrives base64-encoded in query value 1. It is decoded with
                // FromBase64String before both the script variables and the summary lookup use it.
                return Request.GetQueryStringValue<string>(1).FromBase64String();
            }
        }
        protected int GetYear
        {
            get
            {
                return Request.GetQueryStringValue<int>(2);
            }
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("aurl", ResolveUrl(PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("arn", GetTaxAgentReferenceNumber);
            ScriptVars.Add("yr", GetYear);
        }

        protected bool LoadAnnualReturns()
        {
            _agentReturnSummary = _entityManager.GetTaxAgentAnnualReturnsSummary(GetTaxAgentReferenceNumber, GetYear);
            return _agentReturnSummary != null;
        }

        protected TaxAgentAnnualReturnSummaryViewModel GetItem
        {
            get { return _agentReturnSummary; }
        }
    }
}
