/*
 * Shows one tax agent's annual return summary for a year, together with its approval or validation
 * comments. Query values give the agent reference (1) and the year (2). Depending on the mode,
 * they then give either the batch id at 3, or "approve" at 3 and the batch id at 4. On first load
 * the summary is fetched into a field that GetItem exposes to the markup. A missing summary
 * redirects to the 404 page; otherwise the comment repeater is bound. Script variables are
 * published on every request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using GalriNo.Extensions;
using GalriNo.Web.Utilities;
using CyveNo.Core;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.TaxReturns.Organisation.Annual
{
    public class ValidateDetails : BasePage
    {
        private TaxAgentAnnualReturnSummaryViewModel _agentReturnSummary;
        protected Repeater rptComments;
        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = GetTitle;
            // This runs before the IsPostBack check, so postbacks republish the script variables
            // but do not reload the summary, which leaves GetItem null on them.
            InitialiseServerVariables();
            if (!IsPostBack)
            {
                var response = LoadAnnualReturns();
                if (!response)
                {
                    Response.Redirect(PageRedirectionUrl.Error404);
                    return;
                }

                LoadApprovalDetails(GetTaxAgentReferenceNumber, GetYear, IsApprovedStatus());
            }
        }
        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            ScriptVars.Add("aurl", ResolveUrl(PageRedirectionUrl.AssessmentServiceUrl));
            ScriptVars.Add("rurl", ResolveUrl(PageRedirectionUrl.RegistrationServiceUrl));
            ScriptVars.Add("arn", GetTaxAgentReferenceNumber);
            ScriptVars.Add("bat", IsApprovedStatus());
            ScriptVars.Add("yr", GetYear);
            ScriptVars.Add("ty", IsApproval);
            // Gives the client a return URL back to the list page that matches the current mode.
            ScriptVars.Add("rturl", MiWebHelper.ResolveServerUrl(IsApproval
                ? PageRedirectionUrl.ViewAnnualReturnsApproval
                : PageRedirectionUrl.ViewAnnualReturnsValidation));
        }

        protected bool IsApproval
        {
            get
            {
                // Position 3 is the mode flag only in approval mode. In validation mode it carries
                // the batch id, so a batch id that reads as approve would switch the page into
                // approval mode.
                var flag = Request.GetQueryStringValue<string>(3);
                if (flag.IsNullOrWhiteSpace())
                {
                    return false;
                }
                return flag.ToUpper() == "APPROVE";
            }
        }

        protected string GetTitle
        {
            get
            {
                string title = $"View Annual Returns {(IsApproval ? "Approval" : "Validation")} Details";
                return title;
            }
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

        protected string GetTaxAgentReferenceNumber
        {
            get
            {
                return Request.GetQueryStringValue<string>(1);
            }
        }
        protected int GetYear
        {
            get
            {
                return Request.GetQueryStringValue<int>(2);
            }
        }

        /// <summary>
        /// Example: .../A/Y/approve/B yields B from position 4, while .../A/Y/B yields B from
        /// position 3.
        /// </summary>
        protected string IsApprovedStatus()
        {
            string val = string.Empty;
            if (IsApproval)
            {
                val = Request.GetQueryStringValue<string>(4);
                return val;
            }
            val = Request.GetQueryStringValue<string>(3);
            return val;
        }

        private void LoadApprovalDetails(string taxAgentReferenceNumber, int year, string batchId)
        {
            List<AgentReturnsApprovalDetails> dataSource = _entityManager.GetTaxAgentReturnsApprovalDetails(taxAgentReferenceNumber, year, IsApproval, batchId);
            // With no rows the repeater is left unbound, so it renders no items.
            if (dataSource == null || !dataSource.Any())
            {
                return;
            }
            rptComments.DataSource = dataSource;
            rptComments.DataBind();
        }
    }
}
