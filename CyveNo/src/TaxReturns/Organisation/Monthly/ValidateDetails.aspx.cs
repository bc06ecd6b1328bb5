/*
 * Shows one tax agent's monthly returns summary for validation or approval. Every input comes from
 * friendly-URL segments: 1 is the agent reference number, 2 the month, 3 the year and 4 the mode.
 * Page_Load sets the title and pushes these values to script. On first load it also fetches the
 * summary and redirects to the 404 page when none comes back.
 */
using GalriNo.Extensions;
using GalriNo.Web.Utilities;
using System;
using System.Web.UI.WebControls;
using CyveNo.Core;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Monthly
{
    public partial class ValidateDetails : BasePage
    {
        private TaxAgentAnnualReturnSummaryViewModel _agentReturnSummary;
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = GetTitle;
            InitialiseServerVariables();
            // The summary is fetched only on the first request, so on a postback
            // _agentReturnSummary stays null and GetItem returns null.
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

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("aurl", ResolveUrl(PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("rurl", ResolveUrl(PageRedirectionUrl.RegistrationServiceUrl));
            ScriptVars.Add("arn", GetTaxAgentReferenceNumber);
            ScriptVars.Add("yr", GetYear);
            ScriptVars.Add("mt", GetMonth);
            ScriptVars.Add("ty", IsApproval);
            // The return URL points at the approval list or the validation list to match the mode,
            // and is resolved as a full server URL.
            ScriptVars.Add("rturl", MiWebHelper.ResolveServerUrl(IsApproval ? PageRedirectionUrl.ViewMonthlyReturnsApproval : PageRedirectionUrl.ViewMonthlyReturnsValidation));
        }

        protected bool IsApproval
        {
            get
            {
                // Here the mode comes from segment 4, after reference, month and year; for
                // example, segments AG1/6/2023/approve make this true.
                var urlExtensions = Request.GetQueryStringValue<string>(4);
                if (urlExtensions.IsNullOrWhiteSpace())
                {
                    return false;
                }
                return urlExtensions.ToUpper() == "APPROVE";
            }
        }

        protected string GetTitle
        {
            get
            {
                var type = IsApproval ? "Approval" : "Validation";
                var title = $"View Monthly Returns {type} Details";
                return title;
            }
        }

        protected bool LoadAnnualReturns()
        {
            _agentReturnSummary = _entityManager.GetTaxAgentMonthlyReturnsSummary(GetTaxAgentReferenceNumber, GetYear, GetMonth);
            return _agentReturnSummary != null;
        }

        protected TaxAgentAnnualReturnSummaryViewModel GetItem => _agentReturnSummary;

        protected string GetTaxAgentReferenceNumber => Request.GetQueryStringValue<string>();

        /// <summary>
        /// A missing or blank segment yields 0 for both year and month.
        /// </summary>
        protected int GetYear => Request.GetQueryStringValue<int>(3);

        protected int GetMonth => Request.GetQueryStringValue<int>(2);

    }
}
